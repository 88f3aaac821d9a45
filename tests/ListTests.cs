/*
 * Checks the point list page and the Gpx helpers behind it: grouping by first letter under one
 * header per file, a tap showing one point on the map, the download prompt when a file is not
 * stored, and LoadGpx and CreateGroups called directly.
 */
using System;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using Xunit;

namespace DP.Tests
{
    public class ListTests
    {
        [Fact]
        public void TheListGroupsThePointsByFirstLetterAndATapShowsThePointAloneOnTheMap()
        {
            var phone = new TestPhone();
            // Files are stored after the constructor, because it empties the storage.
            TestPhone.Store("hlavni.gpx", "vedlejsi.gpx", "technicke.gpx");
            // With cs-CZ, č gets its own letter group after c, unlike the invariant culture used
            // further down.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("cs-CZ");
            var screen = phone.Do("tap Seznam bodů");
            // Fourteen trimmed lines from the first header cover that whole section and the start
            // of the next; letters with no points, such as b, are not printed.
            var lines = screen.Split('\n').Select(l => l.Trim()).SkipWhile(l => l != "-- Hlavní --").Take(14).ToArray();
            Assert.Equal(new[]
            {
                "-- Hlavní --", "a", "Africký dům", "c", "Cesta tygrů", "č", "Čapí hnízdo",
                "i", "Indonéská džungle", "p", "Pavilon goril", "Pavilon slonů", "-- Vedlejší --", "d"
            }, lines);
            Assert.Contains("-- Technické --", screen);

            screen = phone.Do("tap Sovy");
            Assert.Contains("=== Map  /Map.xaml?poi=ari", screen);
            // The map then holds only the tapped point.
            Assert.Contains("1 items", screen);
            Assert.Contains("  Sovy", screen);
        }

        [Theory]
        [InlineData("Ano", "=== DownloadFile")]
        [InlineData("Ne", "=== MainPage")]
        public void AMissingFileAsksToDownload(string answer, string shown)
        {
            var phone = new TestPhone();
            TestPhone.Store("hlavni.gpx", "technicke.gpx");
            // vedlejsi.gpx is left out, so opening the list asks.
            Assert.Contains("message box \"Stáhnout požadované body?\"", phone.Do("tap Seznam bodů"));
            Assert.Contains(shown, phone.Do("tap " + answer));
        }

        [Fact]
        public void LoadGpxGivesNullForAMissingFileOrAMalformedWaypoint()
        {
            // The TestPhone is built only so that storage starts empty.
            new TestPhone();
            Assert.Null(Gpx.LoadGpx(2));
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var writer = new System.IO.StreamWriter(store.OpenFile("vedlejsi.gpx", System.IO.FileMode.Create)))
                writer.Write("<gpx><wpt lat=\"50.1\" lon=\"14.4\"><name>Sovy</name><desc>x</desc><image>/icon/gps.png</image></wpt></gpx>");
            // The hand-written waypoint is refused with null rather than an exception.
            Assert.Null(Gpx.LoadGpx(2));
        }

        [Fact]
        public void CreateGroupsPutsEachPointUnderItsLetterSortedAndKeepsEmptyGroups()
        {
            new TestPhone();
            TestPhone.Store("hlavni.gpx");
            // Index 1 reads hlavni.gpx, the only file stored; the selector gives each item's text
            // for sorting and grouping.
            var groups = Gpx.CreateGroups(1, CultureInfo.InvariantCulture, item => (string)item.Content, true);
            // Without a letter of its own in this culture, Č goes to c's group, sorted with the culture's rules.
            Assert.Equal(new[] { "Čapí hnízdo", "Cesta tygrů" }, groups.Single(g => g.Key == "c").Select(i => (string)i.Content));
            Assert.Equal(new[] { "Pavilon goril", "Pavilon slonů" }, groups.Single(g => g.Key == "p").Select(i => (string)i.Content));
            Assert.Empty(groups.Single(g => g.Key == "b"));
            // The first group is keyed "#", and the six points match the six items the map shows
            // for this file.
            Assert.Equal("#", groups.First().Key);
            Assert.Equal(6, groups.Sum(g => g.Count));
        }
    }
}
