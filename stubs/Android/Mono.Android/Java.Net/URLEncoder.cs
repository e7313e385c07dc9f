// Stand-in of Mono.Android: Java.Net.URLEncoder and URLDecoder (form encoding of text).
namespace Java.Net
{
    public partial class URLEncoder : Java.Lang.Object
    {
        public static string Encode(string s, string enc) => System.Net.WebUtility.UrlEncode(s);
    }

    public partial class URLDecoder : Java.Lang.Object
    {
        public static string Decode(string s, string enc) => System.Net.WebUtility.UrlDecode(s);
    }
}
