// Stand-in of Mono.Android: Android.Views.LayoutInflater. Reads Resources/layout/NAME.xml at run time and builds the
// view tree: framework tags (TextView, LinearLayout, View...) become the stand-in widgets, full class names
// (Java-style lowercase packages allowed) the app's own views or AndroidX ones, created through their
// (Context, IAttributeSet) constructor; <include> and <merge> work; OnFinishInflate is called bottom-up.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public partial class LayoutInflater : Java.Lang.Object
    {
        static readonly string[] FrameworkPrefixes = { "Android.Widget.", "Android.Views.", "Android.Webkit." };
        static readonly object typesGate = new object();
        static Dictionary<string, Type> viewTypes;
        static int typesAssemblyCount;

        protected LayoutInflater(Context context)
        {
            Context = context;
        }

        /// <summary>
        /// Each call makes a new inflater in this stub, while Android's From returns the context's
        /// layout inflater service, so repeated calls there share one instance.
        /// </summary>
        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public virtual Context Context { get; private set; }

        public virtual View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            XElement element = LoadLayout(resource);
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                InflateChildren(element, root);
                return root;
            }
            var attrs = new XmlAttributeSet(element);
            View view = CreateViewFromTag(element, attrs);
            ViewGroup.LayoutParams @params = null;
            if (root != null)
            {
                @params = root.GenerateLayoutParams(attrs);
                if (!attachToRoot)
                    view.LayoutParameters = @params;
            }
            InflateChildrenAndFinish(element, view);
            if (root != null && attachToRoot)
            {
                root.AddView(view, @params);
                return root;
            }
            return view;
        }

        static XElement LoadLayout(int resource)
        {
            string path = Android.Content.Res.Resources.FileOf(resource);
            return XDocument.Load(path).Root;
        }

        void InflateChildrenAndFinish(XElement element, View view)
        {
            if (view is ViewGroup group)
                InflateChildren(element, group);
            view.CallOnFinishInflate();
        }

        void InflateChildren(XElement element, ViewGroup parent)
        {
            foreach (var child in element.Elements())
            {
                string tag = child.Name.LocalName;
                switch (tag)
                {
                    // <requestFocus> and <tag> are skipped in this stub, where Android gives the
                    // enclosing view focus for the first and sets a keyed tag on it for the
                    // second.
                    case "requestFocus":
                    case "tag":
                        continue;
                    case "include":
                        Include(child, parent);
                        continue;
                    case "merge":
                        throw new InflateException("<merge /> must be the root element");
                }
                var attrs = new XmlAttributeSet(child);
                View view = CreateViewFromTag(child, attrs);
                var @params = parent.GenerateLayoutParams(attrs);
                // Stand-in: the params are set before the children, as an <include> does, so that a
                // view's OnFinishInflate finds them.
                view.LayoutParameters = @params;
                InflateChildrenAndFinish(child, view);
                parent.AddView(view, @params);
            }
        }

        void Include(XElement include, ViewGroup parent)
        {
            string layout = (string)include.Attribute("layout");
            int id = Android.Stub.ResourceTable.IdOfReference(layout);
            if (id == 0)
                throw new InflateException("You must specify a valid layout reference. The layout ID " + layout + " is not valid.");
            XElement element = LoadLayout(id);
            if (element.Name.LocalName == "merge")
            {
                InflateChildren(element, parent);
                return;
            }
            var includeAttrs = new XmlAttributeSet(include);
            var attrs = new XmlAttributeSet(element);
            View view = CreateViewFromTag(element, attrs);
            // The <include>'s layout_* attributes win over the included root's, when it has both sizes.
            ViewGroup.LayoutParams @params = includeAttrs.GetFrameworkValue("layout_width") != null && includeAttrs.GetFrameworkValue("layout_height") != null
                ? parent.GenerateLayoutParams(includeAttrs)
                : parent.GenerateLayoutParams(attrs);
            view.LayoutParameters = @params;
            InflateChildrenAndFinish(element, view);
            int includeId = includeAttrs.GetIdAttributeResourceValue(View.NoId);
            if (includeId != View.NoId)
                view.Id = includeId;
            switch (includeAttrs.GetFrameworkValue("visibility"))
            {
                case "gone":
                    view.Visibility = ViewStates.Gone;
                    break;
                case "invisible":
                    view.Visibility = ViewStates.Invisible;
                    break;
                case "visible":
                    view.Visibility = ViewStates.Visible;
                    break;
            }
            parent.AddView(view, @params);
        }

        View CreateViewFromTag(XElement element, XmlAttributeSet attrs)
        {
            string name = element.Name.LocalName;
            if (name == "view")
                name = (string)element.Attribute("class") ?? name;
            // A <fragment> becomes an empty FrameLayout in this stub, where on Android the
            // activity's factory creates the named fragment and uses its view.
            if (name == "fragment")
                name = "FrameLayout";
            Type type = FindViewType(name);
            if (type == null)
                throw new InflateException("Binary XML file line: Error inflating class " + name);
            try
            {
                // The view gets the inflater's Context as is: an android:theme attribute does not
                // wrap it in a ContextThemeWrapper as Android does.
                var ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
                if (ctor != null)
                    return (View)ctor.Invoke(new object[] { Context, attrs });
                // Falling back to a (Context) constructor, or taking a non-public one, goes beyond
                // Android, which needs a public (Context, AttributeSet) constructor.
                ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context) }, null);
                if (ctor != null)
                    return (View)ctor.Invoke(new object[] { Context });
            }
            catch (TargetInvocationException e)
            {
                throw new InflateException("Binary XML file line: Error inflating class " + name, e.InnerException);
            }
            throw new InflateException("Binary XML file line: Error inflating class " + name + ": no (Context, IAttributeSet) constructor");
        }

        /// <summary>The view class of a tag: a framework short name, or a full class name compared without case
        /// (so "com.example.views.MyView" finds Com.Example.Views.MyView and "androidx.cardview.widget.CardView" finds
        /// AndroidX.CardView.Widget.CardView).</summary>
        internal static Type FindViewType(string name)
        {
            var types = ViewTypes();
            if (name.IndexOf('.') < 0)
            {
                foreach (var prefix in FrameworkPrefixes)
                    if (types.TryGetValue((prefix + name).ToLowerInvariant(), out var framework))
                        return framework;
                return null;
            }
            return types.TryGetValue(name.Replace('$', '.').ToLowerInvariant(), out var type) ? type : null;
        }

        static Dictionary<string, Type> ViewTypes()
        {
            lock (typesGate)
            {
                var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                if (viewTypes != null && typesAssemblyCount == assemblies.Length)
                    return viewTypes;
                var result = new Dictionary<string, Type>();
                foreach (var assembly in assemblies)
                {
                    if (assembly.IsDynamic)
                        continue;
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types.Where(t => t != null).ToArray();
                    }
                    foreach (var type in types)
                    {
                        if (type.IsAbstract || type.FullName == null || !typeof(View).IsAssignableFrom(type))
                            continue;
                        string key = type.FullName.Replace('+', '.').ToLowerInvariant();
                        // The app's own class wins over a stand-in type of the same name.
                        if (!result.ContainsKey(key) || type.Assembly != typeof(View).Assembly)
                            result[key] = type;
                    }
                }
                viewTypes = result;
                typesAssemblyCount = assemblies.Length;
                return result;
            }
        }
    }

    /// <summary>What Inflate throws when a layout cannot be built.</summary>
    public partial class InflateException : Exception
    {
        public InflateException()
        {
        }

        public InflateException(string message) : base(message)
        {
        }

        public InflateException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
