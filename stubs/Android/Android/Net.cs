// Stand-in for Mono.Android's Android.Net.Uri: an address (file: or content:) handed between activities and
// providers.
namespace Android.Net
{
    /// <summary>
    /// Wraps an absolute System.Uri, so Parse throws on relative strings, unlike Android's
    /// Uri.parse.
    /// </summary>
    public class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        private readonly System.Uri _uri;

        private Uri(string uriString)
        {
            _uri = new System.Uri(uriString, System.UriKind.Absolute);
        }

        public string Path => System.Uri.UnescapeDataString(_uri.AbsolutePath);

        internal string Scheme => _uri.Scheme;

        internal string Authority => _uri.Authority;

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public override string ToString()
        {
            return _uri.ToString();
        }
    }
}
