// Stand-in of Mono.Android: Android.Content.ClipboardManager and ClipData; the device's clipboard is kept in memory.
namespace Android.Content
{
    public partial class ClipboardManager : Java.Lang.Object
    {
        static ClipData current;

        public ClipData PrimaryClip
        {
            get => current;
            set => current = value;
        }

        public string Text
        {
            get => current?.GetItemAt(0)?.Text;
            set => PrimaryClip = ClipData.NewPlainText("text", value);
        }
    }

    public partial class ClipData : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly System.Collections.Generic.List<Item> items = new System.Collections.Generic.List<Item>();

        public ClipData(string label, string[] mimeTypes, Item item)
        {
            Description = new ClipDescription(label, mimeTypes);
            items.Add(item);
        }

        public ClipDescription Description { get; }

        public int ItemCount => items.Count;

        /// <summary>
        /// An index out of range gives null in this stub, whereas Android's ClipData.getItemAt
        /// throws IndexOutOfBoundsException.
        /// </summary>
        public Item GetItemAt(int index) => index >= 0 && index < items.Count ? items[index] : null;

        public static ClipData NewPlainText(string label, string text) =>
            new ClipData(label, new[] { ClipDescription.MimetypeTextPlain }, new Item(text));

        /// <summary>
        /// The resolver is ignored here and the type is always text/uri-list, whereas Android first
        /// asks the resolver for the uri's MIME types.
        /// </summary>
        public static ClipData NewUri(ContentResolver resolver, string label, Android.Net.Uri uri) =>
            new ClipData(label, new[] { "text/uri-list" }, new Item(uri));

        public partial class Item : Java.Lang.Object
        {
            public Item(string text)
            {
                Text = text;
            }

            public Item(Android.Net.Uri uri)
            {
                Uri = uri;
            }

            public string Text { get; }

            public Android.Net.Uri Uri { get; }
        }
    }

    public partial class ClipDescription : Java.Lang.Object
    {
        public const string MimetypeTextPlain = "text/plain";

        readonly string[] mimeTypes;

        public ClipDescription(string label, string[] mimeTypes)
        {
            Label = label;
            this.mimeTypes = mimeTypes ?? new string[0];
        }

        public string Label { get; }
    }
}
