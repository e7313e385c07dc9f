// Stand-in of Mono.Android: Android.Provider.ContactsContract, the contacts provider's uris and column names.
// The rows come from device.json "contacts" through Android.Content.ContentResolver.
namespace Android.Provider
{
    public partial class ContactsContract : Java.Lang.Object
    {
        public sealed partial class Contacts : Java.Lang.Object
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.contacts/contacts");

            public static Android.Net.Uri ContentLookupUri { get; } = Android.Net.Uri.Parse("content://com.android.contacts/contacts/lookup");

            public const string ContentItemType = "vnd.android.cursor.item/contact";

            /// <summary>content://com.android.contacts/contacts/lookup/KEY/ID</summary>
            public static Android.Net.Uri GetLookupUri(long contactId, string lookupKey)
            {
                if (string.IsNullOrEmpty(lookupKey))
                    return null;
                return ContentLookupUri.BuildUpon().AppendPath(lookupKey).AppendPath(contactId.ToString(System.Globalization.CultureInfo.InvariantCulture)).Build();
            }

            public static partial class InterfaceConsts
            {
                public const string Id = "_id";
                public const string DisplayName = "display_name";
                public const string LookupKey = "lookup";
                public const string Starred = "starred";
                public const string PhotoThumbnailUri = "photo_thumb_uri";
            }
        }

        public sealed partial class RawContacts : Java.Lang.Object
        {
            public const string ContentType = "vnd.android.cursor.dir/raw_contact";
        }
    }
}
