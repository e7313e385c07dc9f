// Stand-in of Mono.Android: Android.Views.Animations.AnimationUtils, loads res/anim files.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Android.Content;

namespace Android.Views.Animations
{
    public partial class AnimationUtils : Java.Lang.Object
    {
        AnimationUtils()
        {
        }

        /// <summary>The animation of Resources/anim/NAME.xml: its kind, and its duration (the longest of its parts with
        /// their offsets), offset, fillAfter and repeatCount.</summary>
        public static Animation LoadAnimation(Context context, int id)
        {
            // The context is not used in this stub: the file comes from Resources.FileOf, while
            // Android loads the animation through the context's resources and theme.
            var root = XDocument.Load(Android.Content.Res.Resources.FileOf(id)).Root;
            XNamespace android = Android.Util.XmlAttributeSet.AndroidNamespace;
            var animation = new XmlAnimation(root.Name.LocalName);
            long duration = 0;
            foreach (var element in root.DescendantsAndSelf())
            {
                long offset = Number(element.Attribute(android + "startOffset"));
                duration = Math.Max(duration, offset + Number(element.Attribute(android + "duration")));
            }
            animation.Duration = duration;
            animation.StartOffset = Number(root.Attribute(android + "startOffset"));
            animation.FillAfter = (string)root.Attribute(android + "fillAfter") == "true";
            animation.RepeatCount = (int)Number(root.Attribute(android + "repeatCount"));
            return animation;
        }

        static long Number(XAttribute attribute)
        {
            string value = (string)attribute;
            if (value == null)
                return 0;
            if (value.StartsWith("@", StringComparison.Ordinal))
            {
                int id = Android.Stub.ResourceTable.IdOfReference(value);
                return id != 0 && Android.Stub.ResourceTable.TypeOf(id) == "integer" ? Android.Content.Res.Resources.System.GetInteger(id) : 0;
            }
            if (value == "infinite")
                return -1;
            return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long number) ? number : 0;
        }
    }
}
