// Stand-in of Mono.Android: Java.Net.URL. OpenStream reads file: URLs and http(s) URLs of this machine
// (127.0.0.1 / localhost, where the stand-in servers run); other hosts are unreachable from the stand-in.
using System;
using System.IO;
using System.Net.Http;

namespace Java.Net
{
    public sealed partial class URL : Java.Lang.Object
    {
        static readonly HttpClient client = new HttpClient();
        readonly Uri uri;

        public URL(string spec)
        {
            if (!Uri.TryCreate(spec, UriKind.Absolute, out uri))
                throw new MalformedURLException("no protocol: " + spec);
        }

        public string Host => uri.Host;

        public string Path => uri.AbsolutePath;

        public Stream OpenStream()
        {
            if (uri.IsFile)
                return File.OpenRead(uri.LocalPath);
            if (!uri.IsLoopback)
                throw new UnknownHostException("Unable to resolve host \"" + uri.Host + "\": the stand-in device has no internet");
            // The whole response is read into memory before returning here, whereas Java's
            // OpenStream returns a stream over the open connection.
            var response = client.GetAsync(uri).GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
                throw new Java.IO.FileNotFoundException(uri.ToString());
            var memory = new MemoryStream();
            response.Content.ReadAsStream().CopyTo(memory);
            memory.Position = 0;
            return memory;
        }

        public override string ToString() => uri.ToString();
    }

    public partial class MalformedURLException : Java.IO.IOException
    {
        public MalformedURLException(string message) : base(message)
        {
        }
    }

    public partial class UnknownHostException : Java.IO.IOException
    {
        public UnknownHostException(string message) : base(message)
        {
        }
    }
}
