/*
 * Checks the NFC and QR scanners: a tag or picture carrying a geo link opens the map there, other
 * content is refused or ignored, and a scanner page left behind stops reading. NdefLibrary's
 * parser is also tested on its own.
 */
using System.IO;
using Xunit;

namespace DP.Tests
{
    public class ScanTests
    {
        /// <summary>
        /// Raw tag bytes for the nfc command; the map opening at 50.0833, 14.4167 shows what they
        /// carry.
        /// </summary>
        private const string GeoTag = "D1 01 14 55 00 67 65 6F 3A 35 30 2E 30 38 33 33 2C 31 34 2E 34 31 36 37";

        [Fact]
        public void AnNfcTagWithAGeoUriOpensTheMapThereAndAnotherRecordIsRefused()
        {
            var phone = new TestPhone();
            // Do runs both commands and returns only the scanner page's output.
            Assert.Contains("=== ScanNFC", phone.Do("tap Skenovat kód", "tap NFC"));
            Assert.Contains("=== Map  /Map.xaml?geo=50.0833%2C14.4167", phone.Do("nfc " + GeoTag));
            Assert.Contains("centre 50.0833, 14.4167", phone.Do("tap Mapa"));

            phone.Do("tap NFC tag");
            var screen = phone.Do("nfc D1 01 07 54 02 65 6E 61 68 6F 6A");
            // A tag with another kind of record gives two message boxes in turn.
            Assert.Contains("MessageBox: Neznámý typ/formát NFC tagu\nMessageBox: Chybný kód", screen.Replace("\r", ""));
            phone.Do("tap NFC tag");
            Assert.Contains("=== Map  /Map.xaml", phone.Do("tap Zpět"));
            // Pages left behind read no more tags; shown again, the page reads them again.
            Assert.DoesNotContain("geo=", phone.Do("nfc " + GeoTag));
            phone.Do("tap NFC tag");
            Assert.Contains("=== Settings", phone.Do("tap Nastavení"));
            // back returns to the scanner page, which then reads the tag again.
            Assert.Contains("=== Map  /Map.xaml?geo=50.0833%2C14.4167", phone.Do("back", "nfc " + GeoTag));
        }

        [Fact]
        public void TheNdefParserReadsLongRecordsIdsAndUriPrefixCodes()
        {
            // A long record (4-byte payload length) with an ID, then a short URI record with the code for "https://".
            var bytes = System.Convert.FromHexString("89" + "01" + "00000005" + "02" + "54" + "4944" + "02656E6869"
                + "51" + "01" + "0C" + "55" + "04" + "6578616D706C652E6F7267");
            var message = NdefLibrary.Ndef.NdefMessage.FromByteArray(bytes);
            Assert.Equal(2, message.Count);
            Assert.Equal("ID", System.Text.Encoding.ASCII.GetString(message[0].Id));
            Assert.Equal(5, message[0].Payload.Length);
            // The first record has no specialized type, so the check gives null.
            Assert.Null(message[0].CheckSpecializedType(false));
            Assert.Equal(typeof(NdefLibrary.Ndef.NdefUriRecord), message[1].CheckSpecializedType(false));
            Assert.Equal("https://example.org", new NdefLibrary.Ndef.NdefUriRecord(message[1]).Uri);
            // Dropping the last three bytes cuts the message short, and parsing must fail with an
            // ArgumentException or a subclass.
            Assert.ThrowsAny<System.ArgumentException>(() => NdefLibrary.Ndef.NdefMessage.FromByteArray(bytes[..^3]));
        }

        [Fact]
        public void AQrCodeInViewVibratesShowsItsTextAndOpensTheMapThere()
        {
            var phone = new TestPhone();
            Assert.Contains("Camera: on", phone.Do("tap Skenovat kód", "tap QR"));
            // The camera command puts the picture in front of the camera; wait lets the scanner's
            // timed work run.
            var screen = phone.Do("camera " + Path.Combine(ProjectRoot(), "stubs", "Phone", "qr-geo.pgm"), "wait 400");
            Assert.Contains("Vibrates 100 ms", screen);
            Assert.Contains("Camera: off", screen);
            // A found code vibrates, turns the camera off and opens the map at the decoded place.
            Assert.Contains("=== Map  /Map.xaml?geo=50.0833%2C14.4167", screen);
            Assert.Contains("centre 50.0833, 14.4167", phone.Do("tap Mapa"));
        }

        [Fact]
        public void APictureWithNoCodeChangesNothingAndACodeThatIsNoPlaceIsRefused()
        {
            var phone = new TestPhone();
            phone.Do("tap Skenovat kód", "tap QR");
            var blank = Path.GetTempFileName();
            File.WriteAllBytes(blank, Picture("", 100));
            Assert.DoesNotContain("Vibrates", phone.Do("camera " + blank, "wait 400"));
            // A picture with no code leaves the scanner page as it was, and the shutter still
            // focuses.
            Assert.Contains("=== ScanQR", phone.Screen);
            Assert.Contains("Camera: focusing", phone.Do("shutter"));

            File.WriteAllBytes(blank, Picture("hello", 200));
            var screen = phone.Do("camera " + blank, "wait 400");
            Assert.Contains("MessageBox: Chybný kód", screen);
            // Text that is no place still reaches the map as its geo parameter, where it is
            // refused.
            Assert.Contains("=== Map  /Map.xaml?geo=hello", screen);
        }

        private static string ProjectRoot()
        {
            // Walks up from the test output folder to the first folder above it that holds stubs.
            var directory = new DirectoryInfo(System.AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(directory.FullName, "stubs"))) directory = directory.Parent;
            return directory.FullName;
        }

        // A P5 picture: white, with a QR code of the text when there is one.
        private static byte[] Picture(string text, int size)
        {
            // One grey byte per pixel, all white to start; size 100 gives 10,000 bytes.
            var pixels = new byte[size * size];
            System.Array.Fill(pixels, (byte)255);
            if (text != "")
            {
                // The code is asked for at size by size so that it matches the picture.
                var writer = new ZXing.BarcodeWriterPixelData { Format = ZXing.BarcodeFormat.QR_CODE, Options = new ZXing.Common.EncodingOptions { Width = size, Height = size } };
                var code = writer.Write(text);
                // The writer gives four bytes per pixel, and the first of each is taken as the
                // grey value.
                for (int i = 0; i < pixels.Length; i++) pixels[i] = code.Pixels[i * 4];
            }
            // The P5 header gives the width, the height and the largest grey value, followed by
            // the raw pixels.
            var head = System.Text.Encoding.ASCII.GetBytes($"P5 {size} {size} 255\n");
            return [.. head, .. pixels];
        }
    }
}
