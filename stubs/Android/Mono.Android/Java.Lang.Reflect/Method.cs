// Stand-in of Mono.Android: Java.Lang.Reflect.Method, a method found by Class.GetMethod, called through .NET reflection.
using System.Linq;

namespace Java.Lang.Reflect
{
    public sealed partial class Method : Java.Lang.Object
    {
        readonly System.Reflection.MethodInfo method;

        internal Method(System.Reflection.MethodInfo method)
        {
            this.method = method;
        }

        public string Name => method.Name;

        public Java.Lang.Object Invoke(Java.Lang.Object obj, params Java.Lang.Object[] args)
        {
            var parameters = method.GetParameters();
            var values = new object[parameters.Length];
            // Extra arguments are dropped and missing ones stay null in this stub, unlike Java,
            // whose Method.invoke throws IllegalArgumentException when the count differs.
            for (int i = 0; i < parameters.Length && args != null && i < args.Length; i++)
                values[i] = args[i] is Java.Lang.JavaValue boxed ? boxed.Value : args[i]?.ToString() is string s && parameters[i].ParameterType == typeof(string) ? s : args[i];
            try
            {
                var result = method.Invoke(obj, values);
                return result as Java.Lang.Object ?? (result == null ? null : new Java.Lang.JavaValue(result));
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                throw new InvocationTargetException(e.InnerException);
            }
        }
    }

    public partial class InvocationTargetException : Java.Lang.Exception
    {
        public InvocationTargetException(System.Exception target) : base(target?.Message)
        {
            TargetException = target;
        }

        public System.Exception TargetException { get; }
    }
}
