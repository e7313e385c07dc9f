// Stand-in of Mono.Android: Android.Views.Animations.Animation. Nothing moves here: an animation keeps its settings
// (read from its res/anim file) and, when started on a view, is over at once.
using System;

namespace Android.Views.Animations
{
    public abstract partial class Animation : Java.Lang.Object
    {
        protected Animation()
        {
        }

        public virtual long Duration { get; set; }

        public virtual long StartOffset { get; set; }

        public virtual bool FillAfter { get; set; }

        public virtual int RepeatCount { get; set; }

        /// <summary>Stand-in: how many times it was started (on a view or directly).</summary>
        public int StartCount { get; private set; }

        public virtual void Start() => StartCount++;

        public virtual void Cancel()
        {
        }
    }

    /// <summary>Stand-in: an animation loaded from a res/anim file (set, translate, alpha, scale, rotate).</summary>
    internal sealed class XmlAnimation : Animation
    {
        public XmlAnimation(string kind)
        {
            Kind = kind;
        }

        /// <summary>The root tag of the file.</summary>
        public string Kind { get; }

        public override string ToString() => "Animation <" + Kind + "> " + Duration + " ms";
    }
}
