// Stand-in of Mono.Android: Java.Security.Cert.Certificate.
namespace Java.Security.Cert
{
    public abstract partial class Certificate : Java.Lang.Object
    {
        protected Certificate(string type)
        {
            Type = type;
        }

        public string Type { get; }
    }
}
