/*
 * Boots the app through TestPhone and checks the printed screen after each text command: the main
 * page and its buttons, each menu button's page and back, the scan chooser box, back ending the
 * app, geo launch links and the URI mapper.
 */
using System.Linq;
using Xunit;

namespace DP.Tests
{
    public class AppTests
    {
        [Fact]
        public void StartShowsTheMainPageWithItsButtons()
        {
            // A new TestPhone empties isolated storage and boots, so Screen holds what the boot
            // alone printed.
            var phone = new TestPhone();
            Assert.Contains("=== MainPage  /MainPage.xaml", phone.Screen);
            foreach (var button in new[] { "<Mapa>", "<Seznam bodů>", "<Skenovat kód>", "<Nastavení>", "<O aplikaci>" })
                Assert.Contains(button, phone.Screen);
        }

        [Theory]
        [InlineData("Mapa", "=== Map  /Map.xaml")]
        [InlineData("Seznam bodů", "=== Seznam  /Seznam.xaml")]
        [InlineData("Nastavení", "=== Settings  /Settings.xaml")]
        [InlineData("O aplikaci", "Průvodce zoologickou zahradou")]
        public void AMainMenuButtonOpensItsPageAndBackReturns(string button, string shown)
        {
            var phone = new TestPhone();
            // Do returns only the last command's output, so back's screen is checked apart from
            // the tap's.
            Assert.Contains(shown, phone.Do("tap " + button));
            Assert.Contains("=== MainPage", phone.Do("back"));
        }

        [Theory]
        [InlineData("tap NFC", "=== ScanNFC  /ScanNFC.xaml")]
        [InlineData("tap QR", "=== ScanQR  /ScanQR.xaml")]
        [InlineData("back", "=== MainPage  /MainPage.xaml")]
        public void TheScanBoxOpensTheChosenScanner(string answer, string shown)
        {
            var phone = new TestPhone();
            Assert.Contains("message box \"Jaký kód chcete skenovat?\"", phone.Do("tap Skenovat kód"));
            // Tapping one of the box's buttons or pressing back dismisses it; the box must then no
            // longer be printed.
            var screen = phone.Do(answer);
            Assert.Contains(shown, screen);
            Assert.DoesNotContain("message box", screen);
        }

        [Fact]
        public void BackOnTheMainPageEndsTheApp()
        {
            var phone = new TestPhone();
            Assert.Contains("The app has ended (terminated)", phone.Do("back"));
            Assert.True(phone.Ended);
        }

        [Fact]
        public void AGeoLinkOpensTheMapAtThatPlace()
        {
            var phone = new TestPhone("geo:50.0833,14.4167");
            // The comma of the launch link comes back percent-encoded as %2C in the map page's
            // query.
            Assert.Contains("=== Map  /Map.xaml?geo=50.0833%2C14.4167", phone.Screen);
            Assert.Contains("centre 50.0833, 14.4167, zoom 17, overlays: 20x20 dot #FF0000FF at 50.0833, 14.4167", phone.Do("tap Mapa"));
        }

        [Theory]
        [InlineData("/Protocol?encodedLaunchUri=geo%3A50.1%2C14.4", "/Map.xaml?geo=50.1%2C14.4")]
        [InlineData("/Seznam.xaml", "/Seznam.xaml")]
        public void TheUriMapperSendsGeoLinksToTheMapAndLeavesOthers(string uri, string mapped)
        {
            // OriginalString is compared because the mapped URI is relative; a /Protocol URI's
            // encodedLaunchUri becomes a map query, and any other URI passes through unchanged.
            Assert.Equal(mapped, new AssociationUriMapper().MapUri(new System.Uri(uri, System.UriKind.Relative)).OriginalString);
        }
    }
}
