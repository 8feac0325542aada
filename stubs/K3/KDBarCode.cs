// Stand-in for the host's barcode library KDBarCode (CodeBar128): draws a Code 128 (code set A, B or C) or QR code image
// into the given folder and answers the file's path. ZXing.Net does the encoding and drawing.
using System;
using System.Drawing.Imaging;
using System.IO;
using ZXing;
using ZXing.Common;

namespace KDBarCode
{
    public class CodeBar128
    {
        /// <summary>Code 128 image; iType 1/2/3 = code set A/B/C; bShowCode: print the code under the bars.</summary>
        public string GetBitmpPath(string sCode, int iType, string sPath, bool bShowCode)
        {
            var options = new EncodingOptions { Width = 300, Height = 80, Margin = 10, PureBarcode = !bShowCode };
            options.Hints[EncodeHintType.FORCE_CODE_SET] = iType == 1 ? "A" : iType == 3 ? "C" : "B";
            return Draw(BarcodeFormat.CODE_128, options, sCode, sPath);
        }

        /// <summary>QR code image (the other arguments the host passes are "" and false: no caption).</summary>
        public string GetQRCODEBitmpPath(string sCode, string sPath, string sCaption, bool bShowCode)
        {
            return Draw(BarcodeFormat.QR_CODE, new EncodingOptions { Width = 200, Height = 200, Margin = 1 }, sCode, sPath);
        }

        static string Draw(BarcodeFormat format, EncodingOptions options, string sCode, string sPath)
        {
            Directory.CreateDirectory(sPath);
            string file = Path.Combine(sPath, Guid.NewGuid().ToString("N") + ".bmp");
            using (var bmp = new BarcodeWriter { Format = format, Options = options }.Write(sCode))
                bmp.Save(file, ImageFormat.Bmp);
            return file;
        }
    }
}
