// Stand-in of Mono.Android: Android.Graphics.Typeface (and TypefaceStyle), a font by name or file; nothing is rendered.
using System;
using System.IO;

namespace Android.Graphics
{
    [Flags]
    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3,
    }

    public partial class Typeface : Java.Lang.Object
    {
        Typeface(string familyName, string file, TypefaceStyle style)
        {
            FamilyName = familyName;
            File = file;
            Style = style;
        }

        /// <summary>The family name, or the font file's name without extension.</summary>
        public string FamilyName { get; }

        /// <summary>The font file it was created from, or null.</summary>
        public string File { get; }

        public TypefaceStyle Style { get; }

        public static Typeface Default { get; } = new Typeface("sans-serif", null, TypefaceStyle.Normal);

        /// <summary>A typeface of a font file; the file must exist.</summary>
        public static Typeface CreateFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path))
                throw new ArgumentException("Font asset not found " + path);
            return new Typeface(Path.GetFileNameWithoutExtension(path), path, TypefaceStyle.Normal);
        }

        public override string ToString() => "Typeface(" + FamilyName + ")";
    }
}
