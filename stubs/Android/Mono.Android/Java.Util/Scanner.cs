// Stand-in of Mono.Android: Java.Util.Scanner, reading a real file line by line.
namespace Java.Util
{
    public sealed partial class Scanner : Java.Lang.Object
    {
        readonly System.IO.StreamReader reader;

        public Scanner(Java.IO.File source)
        {
            if (!source.IsFile)
                throw new Java.IO.FileNotFoundException(source.Path);
            reader = new System.IO.StreamReader(source.Path);
        }

        public bool HasNextLine => reader.Peek() >= 0;

        public string NextLine() => reader.ReadLine() ?? throw new NoSuchElementException();

        public void Close() => reader.Dispose();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                reader.Dispose();
            base.Dispose(disposing);
        }
    }

    public partial class NoSuchElementException : Java.Lang.RuntimeException
    {
        public NoSuchElementException()
        {
        }
    }
}
