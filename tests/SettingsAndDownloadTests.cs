/*
 * Checks that the settings page's stored choices survive a restart, and tests the download page
 * with and without the local GPX server running.
 */
using System.IO;
using System.IO.IsolatedStorage;
using Xunit;

namespace DP.Tests
{
    public class SettingsAndDownloadTests
    {
        [Fact]
        public void SettingsAreStoredShownAgainAndKeptAfterARestart()
        {
            var phone = new TestPhone();
            var screen = phone.Do("tap Nastavení");
            // Fresh storage shows no set checked and Klasická mapa chosen.
            Assert.Contains("[ ] Hlavní body", screen);
            Assert.Contains("[ ] Vedlejší body", screen);
            Assert.Contains("[ ] Technické body", screen);
            Assert.Contains("(o) Klasická mapa", screen);

            phone.Do("tap Hlavní body", "tap Letecká mapa");
            // The map opens and, with the set not downloaded yet, asks; Ne opens the settings again.
            Assert.Contains("=== Map", phone.Do("tap Uložit"));
            screen = phone.Do("tap Ne");
            Assert.Contains("[x] Hlavní body", screen);
            Assert.Contains("(o) Letecká mapa", screen);
            Assert.Contains("( ) Klasická mapa", screen);

            // Backing out ends the app, so the next TestPhone boots again over the kept storage.
            phone.Do("back", "back", "back");
            Assert.True(phone.Ended);
            screen = new TestPhone(keepStorage: true).Do("tap Nastavení");
            Assert.Contains("[x] Hlavní body", screen);
            Assert.Contains("[ ] Vedlejší body", screen);
            Assert.Contains("(o) Letecká mapa", screen);
        }

        [Fact]
        public void TheDownloadStoresTheCheckedFilesAndBackOpensTheMap()
        {
            // The server listens on the port set as http_proxy, so the app's zoo URLs reach it,
            // and it serves the same zoo folder that Sample reads.
            using var server = new ZooServer.Server(TestPhone.ServerPort);
            var phone = new TestPhone();
            Assert.Contains("=== DownloadFile", phone.Do("tap Nastavení", "tap Stáhnout body"));
            phone.Do("tap Hlavní body", "tap Vedlejší body", "tap Technické body", "tap Stáhnout");
            // wait gives the checked downloads time to finish.
            var screen = phone.Do("wait 3000");
            Assert.Contains("MessageBox: Staženy soubory:", screen);
            Assert.Contains("textVypis: Staženo!", screen);
            using var store = IsolatedStorageFile.GetUserStoreForApplication();
            foreach (var name in new[] { "hlavni.gpx", "vedlejsi.gpx", "technicke.gpx" })
            {
                Assert.Contains(name, screen);
                using var reader = new StreamReader(store.OpenFile(name, FileMode.Open));
                // Each stored file must match its sample text exactly.
                Assert.Equal(File.ReadAllText(TestPhone.Sample(name)), reader.ReadToEnd());
            }
            Assert.Contains("=== Map", phone.Do("back"));
        }

        [Fact]
        public void ADownloadWithNoServerSaysItFailed()
        {
            var phone = new TestPhone();
            // No server is started, so nothing listens on the proxy port that TestPhone freed, and
            // the download fails.
            phone.Do("tap Nastavení", "tap Stáhnout body", "tap Hlavní body", "tap Stáhnout");
            var screen = phone.Do("wait 3000");
            Assert.Contains("textVypis: Nastala chyba běham stahování.", screen);
            // The failure is reported only in textVypis, with no message box.
            Assert.DoesNotContain("MessageBox", screen);
        }
    }
}
