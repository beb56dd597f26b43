// Stand-in for ZXing.Net.Mobile: the app only initialises the scanner with its Android application, and
// no part of this app scans barcodes (the barcode flow stays off), so the scanner keeps that context.
namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        public static Android.App.Application Application { get; private set; }

        public static void Initialize(Android.App.Application application)
        {
            Application = application;
        }
    }
}

namespace ZXing.Common
{
    internal static class NamespaceMarker
    {
    }
}
