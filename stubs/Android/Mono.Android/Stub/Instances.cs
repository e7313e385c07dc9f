// Part of the Android stand-in, not of Android: creates objects of stand-in or app types by name, through
// the constructor that fits (a Context one first), so the host's managers are made the way each type allows.
using System;
using System.Linq;
using System.Reflection;

namespace Android.Stub
{
    public static partial class Instances
    {
        /// <summary>A loaded type by full name, or null.</summary>
        public static Type FindType(string fullName)
        {
            if (string.IsNullOrEmpty(fullName))
                return null;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var type = assembly.GetType(fullName, false);
                if (type != null)
                    return type;
            }
            return null;
        }

        /// <summary>Creates an object of a type: ctor(Context), ctor(), else a ctor whose arguments can be left null/default.</summary>
        public static object Create(Type type, Android.Content.Context context)
        {
            if (type == null || type.IsAbstract)
                return null;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var ctors = type.GetConstructors(flags);
            var withContext = ctors.FirstOrDefault(c =>
            {
                var p = c.GetParameters();
                return p.Length == 1 && p[0].ParameterType.IsAssignableFrom(typeof(Android.Content.Context)) && p[0].ParameterType != typeof(object);
            });
            if (withContext != null)
                return withContext.Invoke(new object[] { context });
            var empty = ctors.FirstOrDefault(c => c.GetParameters().Length == 0);
            if (empty != null)
                return empty.Invoke(null);
            var any = ctors.Where(c => !c.GetParameters().Any(p => p.ParameterType == typeof(IntPtr)))
                           .OrderBy(c => c.GetParameters().Length).FirstOrDefault();
            if (any == null)
                return null;
            var args = any.GetParameters().Select(p =>
                typeof(Android.Content.Context).IsAssignableFrom(p.ParameterType) || p.ParameterType.IsAssignableFrom(typeof(Android.Content.Context)) && p.ParameterType != typeof(object)
                    ? context
                    : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
            return any.Invoke(args);
        }

        public static object Create(string fullName, Android.Content.Context context) => Create(FindType(fullName), context);
    }
}
