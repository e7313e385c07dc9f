/*
 * Wraps the Android contacts provider for the launcher's main activity. Edit, view and add hand
 * off to the system contacts app through intents. Delete and star/unstar write directly through
 * the ContentResolver and then raise ContactChangedAsync so listeners can reload, for example
 * through GetAllContactsAsync. That method queries on a background task and returns contacts as
 * ContactApp items sorted by name. Every operation apart from GetThumbnailDrawable and Dispose
 * first checks the contacts write permission on the activity's PermissionsManager and stops early
 * without it. Dispose drops the activity reference and all event subscribers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Utility;

using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Provider;
using Android.Widget;
using Android.Net;
using Android.Graphics.Drawables;
using Android.Content.Res;
using static Android.App.AlertDialog;

namespace Com.TalmeRex.Launcher.WinX.Services
{
    public class ContactsService : IDisposable
    {
        #region Public Delegates
        /// <summary>
        /// Handlers return a Task so subscribers can reload asynchronously, but the raising methods
        /// invoke the event without awaiting it.
        /// </summary>
        public delegate Task EventHandlerAsync(object sender, EventArgs e);
        #endregion

        #region Public Events
        /// <summary>
        /// Contact Changed Event
        /// </summary>
        public event EventHandlerAsync ContactChangedAsync;
        #endregion

        #region Private Members
        // MainActivity reference
        private MainActivityBase mainActivity;

        // Dispose
        private bool disposedValue = false;
        #endregion

        #region Constructors
        /// <summary>
        /// The activity supplies the permission checks, ContentResolver, strings and activity
        /// launching used by every method, so it has to stay valid until Dispose.
        /// </summary>
        public ContactsService(MainActivityBase mainActivity)
        {
            this.mainActivity = mainActivity;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Edit a contact
        /// </summary>
        /// <param name="contactId"></param>
        public void EditContact(long contactId, string contactLookup)
        {
            try
            {
                // Without write permission the method returns silently. Any exception here or
                // below is swallowed with no toast, unlike the other intent methods.
                if (!mainActivity.PermissionsManager.CheckContactsWritePermission())
                    return;

                Intent editContactIntent = new Intent(Intent.ActionEdit);
                // Both a lookup key and an id of at least 0 are needed to build the lookup URI.
                // Otherwise the intent is created but never started, so nothing happens.
                if (!string.IsNullOrEmpty(contactLookup) && contactId > -1)
                {
                    Android.Net.Uri contactUri = ContactsContract.Contacts.GetLookupUri(contactId, contactLookup);
                    editContactIntent.SetDataAndType(contactUri, ContactsContract.Contacts.ContentItemType);
                    mainActivity.TryStartActivity(editContactIntent, Resource.String.quick_action_errorMessage);
                }
            }
            catch { }
        }

        /// <summary>
        /// View a contact
        /// </summary>
        /// <param name="contactId"></param>
        public void ViewContact(long contactId, string contactLookup)
        {
            try
            {
                // Viewing checks the same write permission as editing, so read-only access is not
                // enough to open a contact.
                if (!mainActivity.PermissionsManager.CheckContactsWritePermission())
                    return;

                Intent viewContactIntent = new Intent(Intent.ActionView);
                if (!string.IsNullOrEmpty(contactLookup) && contactId > -1)
                {
                    Android.Net.Uri contactUri = ContactsContract.Contacts.GetLookupUri(contactId, contactLookup);
                    viewContactIntent.SetDataAndType(contactUri, ContactsContract.Contacts.ContentItemType);
                    mainActivity.TryStartActivity(viewContactIntent, Resource.String.quick_action_errorMessage);
                }
            }
            catch
            {
                BaseUtilities.ShowToast(mainActivity, Resource.String.quick_action_errorMessage, ToastLength.Long);
            }
        }

        /// <summary>
        /// Add new contact
        /// </summary>
        public void AddContact()
        {
            try
            {
                if (!mainActivity.PermissionsManager.CheckContactsWritePermission())
                    return;

                // The insert action with the raw-contact content type asks the contacts app to
                // open a new-contact form; nothing is written here.
                Intent intent = new Intent(Intent.ActionInsert);
                intent.SetType(ContactsContract.RawContacts.ContentType);
                mainActivity.TryStartActivity(intent, Resource.String.quick_action_errorMessage);
            }
            catch
            {
                BaseUtilities.ShowToast(mainActivity, Resource.String.quick_action_errorMessage, ToastLength.Long);
            }
        }

        /// <summary>
        /// Delete Contact
        /// </summary>
        /// <param name="lookupKey"></param>
        public void DeleteContact(string lookupKey, string contactDisplayName)
        {
            // This check sits outside any try block, so failures before the dialog appears reach
            // the caller instead of producing a toast.
            if (!mainActivity.PermissionsManager.CheckContactsWritePermission())
                return;


            string deleteConfirmationMessage = string.Format(mainActivity.GetString(Resource.String.contactsView_deleteContactConfirmationMessageFormat), contactDisplayName);
            // The delete runs only inside the confirm action. The message is the format string
            // with the display name filled in.
            BaseUtilities.ShowDialogForConfirmation(mainActivity,
                () =>
                {
                    try
                    {
                        // The row is addressed by lookup key on the lookup content URI, so no id
                        // is needed.
                        Android.Net.Uri uri = Android.Net.Uri.WithAppendedPath(ContactsContract.Contacts.ContentLookupUri, lookupKey);
                        mainActivity.ContentResolver.Delete(uri, null, null);

                        // The event fires only after Delete returns without throwing. Because the
                        // returned Task is not awaited, a handler that throws before its first
                        // await lands in this catch and shows the error toast.
                        ContactChangedAsync?.Invoke(this, EventArgs.Empty);
                    }
                    catch
                    {
                        BaseUtilities.ShowToast(mainActivity, Resource.String.quick_action_errorMessage, ToastLength.Long);
                    }
                },
                null,
                Resource.String.contactsView_deleteContactConfirmationTitle,
                -1,
                0,
                0,
                deleteConfirmationMessage
            );
        }

        /// <summary>
        /// Mark a contact as favorite in the contact list
        /// </summary>
        /// <param name="lookupKey"></param>
        /// <param name="makeFavorite"></param>
        public void MarkContactAsFavorite(string lookupKey, bool makeFavorite)
        {
            try
            {
                if (!mainActivity.PermissionsManager.CheckContactsWritePermission())
                    return;

                ContentValues values = new ContentValues();
                // Starred is stored as an integer, 1 for favorite and 0 otherwise, which
                // GetAllContactsAsync reads back as isFavorite.
                values.Put(ContactsContract.Contacts.InterfaceConsts.Starred, makeFavorite ? 1 : 0);
                Android.Net.Uri uri = Android.Net.Uri.WithAppendedPath(ContactsContract.Contacts.ContentLookupUri, lookupKey);
                // The update count is ignored, so a lookup key that matches no contact still
                // raises ContactChangedAsync.
                mainActivity.ContentResolver.Update(uri, values, null, null);

                ContactChangedAsync?.Invoke(this, EventArgs.Empty);
            }
            catch
            {
                BaseUtilities.ShowToast(mainActivity, Resource.String.quick_action_errorMessage, ToastLength.Long);
            }
        }

        /// <summary>
        /// Draw Icon from Uri
        /// </summary>
        /// <param name="uriString"></param>
        /// <returns></returns>
        public Drawable GetThumbnailDrawable(string uriString)
        {
            // Null or empty input returns null without touching the resolver. Exceptions from
            // opening or decoding are not caught here and reach the caller, though the descriptor
            // is still closed in finally.
            if (string.IsNullOrEmpty(uriString))
                return null;

            Android.Net.Uri photoUri = Android.Net.Uri.Parse(uriString);
            AssetFileDescriptor afd = null;
            try
            {
                afd = mainActivity.ContentResolver.OpenAssetFileDescriptor(photoUri, "r");

                Java.IO.FileDescriptor fd = afd.FileDescriptor;
                if (fd != null)
                {
                    Bitmap thumbnail = BitmapFactory.DecodeFileDescriptor(fd, null, null);
                    // A bitmap that cannot be decoded comes back null and yields null instead of a
                    // drawable.
                    return thumbnail == null ? null : BaseUtilities.ConvertBitmapToDrawable(mainActivity, thumbnail);
                }
            }
            finally
            {
                if (afd != null)
                {
                    try { afd.Close(); }
                    catch { }
                }
            }

            return null;
        }

        /// <summary>
        /// Load Contacts into AppList
        /// </summary>
        public async Task<List<App>> GetAllContactsAsync(ContactsDisplayFlag contactsFlag)
        {
            // The query runs on a task started by Task.Factory.StartNew, so the cursor walk stays
            // off the calling thread.
            Task<List<App>> getAllContactsTask = Task.Factory.StartNew(() =>
            {
                ICursor cursor = null;
                try
                {
                    List<App> contactList = new List<App>();

                    // Without permission the result is an empty list, while a failing query
                    // returns null, so callers must handle both.
                    if (!mainActivity.PermissionsManager.CheckContactsWritePermission())
                        return contactList;

                    string[] dbFrequiredFields = new string[]
                    {
                        ContactsContract.Contacts.InterfaceConsts.Starred,
                        ContactsContract.Contacts.InterfaceConsts.DisplayName,
                        ContactsContract.Contacts.InterfaceConsts.LookupKey,
                        ContactsContract.Contacts.InterfaceConsts.PhotoThumbnailUri,
                        ContactsContract.Contacts.InterfaceConsts.Id,
                    };

                    cursor = mainActivity.ContentResolver.Query(ContactsContract.Contacts.ContentUri, dbFrequiredFields, null, null, null);
                    while (cursor?.MoveToNext() == true)
                    {
                        // A row that throws while being read is skipped, and the loop moves on to
                        // the next row.
                        try
                        {
                            bool isFavorite = cursor.GetInt(cursor.GetColumnIndex(ContactsContract.Contacts.InterfaceConsts.Starred)) == 1;
                            // With the Favorite flag only starred rows are kept; for example, rows
                            // starred 1, 0, 1 give two contacts.
                            if (contactsFlag == ContactsDisplayFlag.Favorite && !isFavorite)
                                continue;

                            string contactDisplayName = cursor.GetString(cursor.GetColumnIndex(ContactsContract.Contacts.InterfaceConsts.DisplayName));
                            string contactLookupKey = cursor.GetString(cursor.GetColumnIndex(ContactsContract.Contacts.InterfaceConsts.LookupKey));
                            string contactPhotoThumbUri = cursor.GetString(cursor.GetColumnIndex(ContactsContract.Contacts.InterfaceConsts.PhotoThumbnailUri));
                            long contactId = cursor.GetLong(cursor.GetColumnIndex(ContactsContract.Contacts.InterfaceConsts.Id));

                            // PackageName and Name stay empty because the item stands for a
                            // contact. The photo URI goes into UriString, the form
                            // GetThumbnailDrawable accepts.
                            contactList.Add(new ContactApp()
                            {
                                Label = contactDisplayName,
                                PackageName = string.Empty,
                                Name = string.Empty,
                                UriString = contactPhotoThumbUri,
                                AppType = AppType.App,
                                contactId = contactId,
                                contactLookup = contactLookupKey,
                                IsFavorite = isFavorite,
                            });
                        }
                        catch { }
                    }

                    // Sorting is by Label with the default string comparer, so rows read as "Bob",
                    // "Ann" come back as "Ann", "Bob".
                    return System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(contactList, bm => bm.Label));
                }
                catch
                {
                    return null;
                }
                finally
                {
                    // The cursor is closed on every path, including the empty-list and null
                    // returns; it is still null when permission is missing.
                    try { cursor?.Close(); }
                    catch { }
                }
            });

            return await getAllContactsTask;
        }

        #endregion

        #region IDispose

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls harmless, since only the first one clears the
            // references.
            if (!disposedValue)
            {
                if (disposing)
                {
                    mainActivity = null;
                    ContactChangedAsync = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            System.GC.SuppressFinalize(this);
        }

        #endregion
    }
}
