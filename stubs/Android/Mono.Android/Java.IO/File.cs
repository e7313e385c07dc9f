// Stand-in of Mono.Android: Java.IO.File, working on the real file system (paths inside the device folder).
using System.IO;
using System.Linq;

namespace Java.IO
{
    public partial class File : Java.Lang.Object, ISerializable
    {
        public static readonly string Separator = "/";

        readonly string path;

        public File(string pathname)
        {
            path = pathname ?? "";
        }

        /// <summary>
        /// An empty parent keeps the child as it stands, so ("", "a") is "a" here but "/a" in Java,
        /// and an absolute child replaces the parent, so ("/x", "/y") is "/y" here but "/x/y" in
        /// Java.
        /// </summary>
        public File(string parent, string child)
        {
            path = string.IsNullOrEmpty(parent) ? child : System.IO.Path.Combine(parent, child);
        }

        public string Path => path;

        public string AbsolutePath => System.IO.Path.GetFullPath(path);

        public string Name => System.IO.Path.GetFileName(path.TrimEnd('/', '\\'));

        public string Parent => System.IO.Path.GetDirectoryName(path.TrimEnd('/', '\\'));

        public File ParentFile => Parent == null ? null : new File(Parent);

        public bool Exists() => System.IO.File.Exists(path) || Directory.Exists(path);

        public bool IsDirectory => Directory.Exists(path);

        public bool IsFile => System.IO.File.Exists(path);

        /// <summary>
        /// Only existence is checked; Java's canWrite also needs write permission.
        /// </summary>
        public bool CanWrite() => Exists();

        public long Length() => IsFile ? new FileInfo(path).Length : 0;

        public long LastModified() => Exists() ? new System.DateTimeOffset(System.IO.File.GetLastWriteTimeUtc(path)).ToUnixTimeMilliseconds() : 0;

        public bool Mkdirs()
        {
            if (Exists())
                return false;
            Directory.CreateDirectory(path);
            return true;
        }

        public bool CreateNewFile()
        {
            if (Exists())
                return false;
            using (System.IO.File.Create(path))
            {
            }
            return true;
        }

        public bool Delete()
        {
            if (IsFile)
            {
                System.IO.File.Delete(path);
                return true;
            }
            if (IsDirectory && !Directory.EnumerateFileSystemEntries(path).Any())
            {
                Directory.Delete(path);
                return true;
            }
            return false;
        }

        public bool RenameTo(File dest)
        {
            try
            {
                if (IsDirectory)
                    Directory.Move(path, dest.Path);
                else
                    System.IO.File.Move(path, dest.Path);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        public string[] List() => IsDirectory ? Directory.EnumerateFileSystemEntries(path).Select(System.IO.Path.GetFileName).ToArray() : null;

        public System.Threading.Tasks.Task<File[]> ListFilesAsync() => System.Threading.Tasks.Task.Run(ListFiles);

        public File[] ListFiles() => IsDirectory ? Directory.EnumerateFileSystemEntries(path).Select(p => new File(p)).ToArray() : null;

        public override string ToString() => path;

        public override bool Equals(object obj) => obj is File other && other.path == path;

        public override int GetHashCode() => path.GetHashCode();
    }
}
