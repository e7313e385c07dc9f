// Stand-in of Mono.Android: Java.Lang.Throwable, Java.Lang.Exception and the exceptions the code catches.
namespace Java.Lang
{
    public partial class Throwable : System.Exception
    {
        public Throwable()
        {
        }

        public Throwable(string message) : base(message)
        {
        }

        public Throwable(string message, System.Exception inner) : base(message, inner)
        {
        }
    }

    public partial class Exception : Throwable
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }
    }

    public partial class RuntimeException : Exception
    {
        public RuntimeException()
        {
        }

        public RuntimeException(string message) : base(message)
        {
        }
    }

    public partial class SecurityException : RuntimeException
    {
        public SecurityException()
        {
        }

        public SecurityException(string message) : base(message)
        {
        }
    }

    public partial class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException()
        {
        }

        public IllegalArgumentException(string message) : base(message)
        {
        }
    }

    public partial class IllegalStateException : RuntimeException
    {
        public IllegalStateException()
        {
        }

        public IllegalStateException(string message) : base(message)
        {
        }
    }
}

namespace Java.Lang
{
    public partial class ClassCastException : RuntimeException
    {
        public ClassCastException()
        {
        }

        public ClassCastException(string message) : base(message)
        {
        }
    }
}

namespace Java.Lang
{
    public partial class ReflectiveOperationException : Exception
    {
        public ReflectiveOperationException(string message) : base(message)
        {
        }
    }

    public partial class ClassNotFoundException : ReflectiveOperationException
    {
        public ClassNotFoundException(string message) : base(message)
        {
        }
    }

    public partial class NoSuchMethodException : ReflectiveOperationException
    {
        public NoSuchMethodException(string message) : base(message)
        {
        }
    }
}
