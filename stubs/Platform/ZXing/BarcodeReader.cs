// Stand-in for ZXing.Net's Windows Phone binding, which can't be had here (ZXing.Net's .NET build reads
// no WriteableBitmap): a BarcodeReader and the decoding of a WriteableBitmap, handed on to ZXing.Net's
// own decoder.
using System.Windows.Media.Imaging;

namespace ZXing
{
    public class BarcodeReader : BarcodeReaderGeneric, IBarcodeReader { }

    public static class WriteableBitmapDecoding
    {
        /// <summary>Decodes the bitmap's ARGB pixels; a code found raises the reader's ResultFound.</summary>
        public static Result Decode(this IBarcodeReader reader, WriteableBitmap bitmap)
        {
            var bytes = new byte[bitmap.Pixels.Length * 4];
            System.Buffer.BlockCopy(bitmap.Pixels, 0, bytes, 0, bytes.Length);
            return reader.Decode(bytes, bitmap.PixelWidth, bitmap.PixelHeight, RGBLuminanceSource.BitmapFormat.BGRA32);
        }
    }
}
