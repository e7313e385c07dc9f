/*
 * Shows one contact as an entry built on AppControlBase. Both Initialize paths copy the contact
 * id, lookup key and favorite flag from a ContactApp, and the click handlers use them. A tap opens
 * the contact, and a long press offers edit, delete and add or remove favorite through
 * ContactsService. The thumbnail comes from the contact's Uri string. Without one, the light path
 * shows the label's first letter on a color picked from the contact id. Anything other than a
 * ContactApp leaves these fields unchanged.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Utility;
namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
	public class ContactAppControl : AppControlBase
	{
		/// <summary>
		/// Copied from the last ContactApp passed in; zero, null and false until then.
		/// </summary>
		long contactId;
		string contactLookup;
		bool isFavorite;

		public ContactAppControl(Context context) : base(context)
		{ }

		public ContactAppControl(Context context, IAttributeSet attrs) : base(context, attrs)
		{ }

		public ContactAppControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{ }

		protected ContactAppControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{ }

		public override async Task LoadImageAsync(App app)
		{
			// Task.Delay(0) returns an already completed task, so the rest of the method runs
			// synchronously.
			await Task.Delay(0);
			if (!(app is ContactApp contactApp)) return;
			if (!string.IsNullOrEmpty(contactApp.UriString))
			{
				Icon = MainActivity.ContactsService.GetThumbnailDrawable(contactApp.UriString);
			}
		}

		public override void Initialize(App app, bool loadImage = true)
		{
			base.Initialize(app, loadImage);
			InitializeContact(app);
		}

		public override void InitializeLight(App app, bool loadImage = true)
		{
			base.InitializeLight(app, loadImage);
			InitializeContact(app);
			if (!(app is ContactApp contactApp)) return;
			if (string.IsNullOrEmpty(contactApp.UriString))
			{
				// For a label such as "Anna" the icon shows "A"; an empty label shows no letter
				// but still gets the background color.
				if (app.Label != null && app.Label.Length >= 1)
				{
					TextIcon = app.Label.Substring(0, 1);
					TextIconView.TextSize = (float)MainActivity.DeviceConstants.LargeTextSize;
				}
				IconView.SetBackgroundColor(BaseUtilities.GetColorForContactThumbnails(contactApp.contactId));
			}
		}

		protected override void SetCustomConfiguration()
		{
			base.SetCustomConfiguration();
			// Spans the full width and keeps the label on one line, cut with an ellipsis at the
			// end.
			LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			labelTextView.SetHorizontallyScrolling(true);
			labelTextView.Ellipsize = TextUtils.TruncateAt.End;
		}

		private void InitializeContact(App app)
		{
			if (!(app is ContactApp contactApp)) return;
			contactId = contactApp.contactId;
			contactLookup = contactApp.contactLookup;
			isFavorite = contactApp.IsFavorite;
		}

		public override void OnClick(View v)
		{
			MainActivity.ContactsService.ViewContact(contactId, contactLookup);
		}

		public override bool OnLongClick(View v)
		{
			try
			{
				// A new menu is built on every long press, and then the favorite item that does
				// not apply is hidden.
				menu = new IconizedMenu(MainActivity, v);

				menu.SetMenuItemClickedEventHandler((object sender, EventArgs e) =>
				{
					PopupMenuItemControl menuItemControl = (PopupMenuItemControl)sender;
					switch (menuItemControl.ItemId)
					{
						case Resource.Id.menu_edit:
							MainActivity.ContactsService.EditContact(contactId, contactLookup);
							break;
						case Resource.Id.menu_delete:
							DeleteContact();
							break;
						case Resource.Id.menu_makeFavorite:
							MainActivity.ContactsService.MarkContactAsFavorite(contactLookup, true);
							break;
						case Resource.Id.menu_removeFavorite:
							MainActivity.ContactsService.MarkContactAsFavorite(contactLookup, false);
							break;
					}
				});

				menu.Inflate(Resource.Menu.contactView_menu);

				if (isFavorite)
				{
					menu.HideMenuItem(Resource.Id.menu_makeFavorite);
                } 
				else
				{
					menu.HideMenuItem(Resource.Id.menu_removeFavorite);
				}

				menu.Show();
			}
			catch
			{ }

			// Reports the long press as handled even when building the menu failed.
			return true;
		}

		private void DeleteContact()
		{
			MainActivity.ContactsService.DeleteContact(contactLookup, Label);
		}
	}
}
