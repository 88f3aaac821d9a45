/*
 * Drives the map page with the main points loaded: the AR view of the points, the point panel, the
 * compass, the overhead map, location fixes, the app bar pages, the download prompt for a set not
 * stored, and bad geo links.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace DP.Tests
{
    public class MapTests
    {
        /// <summary>
        /// Saving the settings opens the map; since hlavni.gpx is stored first, no download prompt
        /// comes and the phone ends on the map with the aerial map chosen.
        /// </summary>
        private static TestPhone MapWithMainPoints()
        {
            var phone = new TestPhone();
            TestPhone.Store("hlavni.gpx");
            phone.Do("tap Nastavení", "tap Hlavní body", "tap Letecká mapa", "tap Uložit");
            return phone;
        }

        [Fact]
        public void TheMapShowsThePointsTheirPanelTheCompassTheOverheadMapAndTheLocation()
        {
            var phone = MapWithMainPoints();
            var screen = phone.Screen;
            Assert.Contains("AR display Default, services on, 6 items", screen);
            // Carriage returns are dropped so the check holds for either line ending; each point
            // prints its icon line before its name.
            Assert.Contains("  image /icon/gps.png\n  Pavilon goril", screen.Replace("\r", ""));

            screen = phone.Do("tap Pavilon goril");
            Assert.Contains("TxtNadpis: Pavilon goril", screen);
            Assert.Contains("TxtPopis: \"Rodinná skupina goril nížinných.\"", screen);
            Assert.DoesNotContain("TxtNadpis", phone.Do("tap Zavřít"));

            Assert.Contains("headingIndicator: heading indicator", phone.Do("tap Kompas"));
            // The compass button toggles the indicator on and off.
            Assert.DoesNotContain("headingIndicator", phone.Do("tap Kompas"));

            screen = phone.Do("tap Mapa");
            // Before any fix, the map is centred on the same place that a bad geo link leaves it
            // at.
            Assert.Contains("overheadMap: map Aerial, centre 50.1166569, 14.4112836, zoom 17, overlays: 20x20 dot #FF0000FF at 50.1166569, 14.4112836", screen);
            Assert.Contains("[Kamera]", screen);
            // A fix moves the dot only; the centre follows after Vycentrovat.
            Assert.Contains("overlays: 20x20 dot #FF0000FF at 50.07, 14.43", phone.Do("gps 50.0700 14.4300"));
            Assert.Contains("centre 50.07, 14.43", phone.Do("tap Vycentrovat"));
            // gps with no coordinates is a lost fix, which brings up the wait message.
            Assert.Contains("MessageBox: Prosím vyčkejte zjištění Vašich souřadnic...", phone.Do("gps"));
            screen = phone.Do("tap Kamera");
            Assert.DoesNotContain("overheadMap", screen);
            Assert.Contains("[Mapa]", screen);

            Assert.Contains("AR display Clockwise270Degrees", phone.Do("rotate LandscapeLeft"));
        }

        [Theory]
        [InlineData("Nastavení", "=== Settings")]
        [InlineData("QR kód", "=== ScanQR")]
        [InlineData("NFC tag", "=== ScanNFC")]
        public void TheAppBarOpensItsPagesAndBackShowsEachPointOnceAndFollowsTheLocation(string item, string shown)
        {
            var phone = MapWithMainPoints();
            Assert.Contains(shown, phone.Do("tap " + item));
            var screen = phone.Do("back");
            Assert.Contains("6 items", screen);
            // Coming back must not add the points again: six items, and each name once.
            Assert.Single(Regex.Matches(screen, "Pavilon goril"));
            phone.Do("tap Mapa");
            // The pattern requires the line to end right after this one dot.
            Assert.Matches("overlays: 20x20 dot #FF0000FF at 50.07, 14.43\r?\n", phone.Do("gps 50.0700 14.4300"));
        }

        [Theory]
        [InlineData("Ano", "=== DownloadFile")]
        [InlineData("Ne", "=== Settings")]
        [InlineData("back", "=== MainPage")]
        public void AnEnabledSetNotStoredAsksToDownload(string answer, string shown)
        {
            var phone = MapWithMainPoints();
            phone.Do("tap Nastavení", "tap Vedlejší body");
            Assert.Contains("message box \"Stáhnout požadované body?\"", phone.Do("tap Uložit"));
            Assert.Contains(shown, phone.Do(answer == "back" ? "back" : "tap " + answer));
        }

        [Theory]
        [InlineData("geo:91,14")]
        [InlineData("geo:abc")]
        public void ABadGeoParameterSaysTheCodeIsWrongAndKeepsTheLocation(string link)
        {
            // 91 is past the latitude range and abc is no number; either way the error shows and
            // the map keeps its starting centre.
            var phone = new TestPhone(link);
            Assert.Contains("MessageBox: Chybný kód", phone.Screen);
            Assert.Contains("centre 50.1166569, 14.4112836", phone.Do("tap Mapa"));
        }
    }
}
