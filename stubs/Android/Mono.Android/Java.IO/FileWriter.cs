// Stand-in of Mono.Android: Java.IO.Writer and FileWriter, writing text to a real file.
using System.Threading.Tasks;

namespace Java.IO
{
    public abstract partial class Writer : Java.Lang.Object
    {
        public abstract void Write(string str);

        public virtual Task WriteAsync(string str) => Task.Run(() => Write(str));

        public abstract void Flush();

        public abstract void Close();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
            base.Dispose(disposing);
        }
    }

    public partial class FileWriter : Writer
    {
        readonly System.IO.StreamWriter writer;

        public FileWriter(File file) : this(file, false)
        {
        }

        public FileWriter(File file, bool append)
        {
            writer = new System.IO.StreamWriter(file.Path, append);
        }

        /// <summary>
        /// After Close, Write throws .NET's ObjectDisposedException, where Java's FileWriter throws
        /// IOException.
        /// </summary>
        public override void Write(string str)
        {
            lock (writer)
                writer.Write(str);
        }

        public override void Flush()
        {
            lock (writer)
                writer.Flush();
        }

        public override void Close()
        {
            lock (writer)
                writer.Dispose();
        }
    }

    public partial class FileDescriptor : Java.Lang.Object
    {
        /// <summary>Stand-in: the path of the open file, when it is one.</summary>
        public string Path { get; set; }
    }
}
