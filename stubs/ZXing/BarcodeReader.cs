// Stand-in for the Unity flavour of ZXing.Net's BarcodeReader (not its code): a thin adapter that
// turns Color32 pixels into an RGB luminance source and hands decoding on to the real ZXing.Net
// package's reader.
using UnityEngine;

namespace ZXing
{
    public class BarcodeReader : BarcodeReaderGeneric
    {
        public Result Decode(Color32[] colors, int width, int height)
        {
            var rgb = new byte[width * height * 3];
            for (int i = 0; i < width * height; i++)
            {
                rgb[i * 3] = colors[i].r;
                rgb[i * 3 + 1] = colors[i].g;
                rgb[i * 3 + 2] = colors[i].b;
            }
            return Decode(new RGBLuminanceSource(rgb, width, height, RGBLuminanceSource.BitmapFormat.RGB24));
        }
    }
}
