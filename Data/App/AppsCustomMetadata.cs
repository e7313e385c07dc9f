/*
 * Keeps each app's user customisations (custom label, icon pack name and bitmap, launcher activity
 * info) in one dictionary saved to JSON. Every method builds its key from the identity's package
 * name and name through IconPackService.CreateKeyForDictionary, so identities sharing that pair
 * share one entry. AddLabel and AddIconPack create or update entries, while RemoveLabel and
 * RemoveIcon clear their own part and may drop the whole entry. The dictionary must already be
 * set, by Default or by deserialisation, before any method runs.
 */
using Com.TalmeRex.Launcher.WinX.Services;
using Newtonsoft.Json;

namespace Com.TalmeRex.Launcher.WinX.Data.App
{
	public class AppsCustomMetadata
	{
		[JsonProperty( PropertyName = "appCustomMetadataDictionary" )]
		public Dictionary<string, AppCustomMetadata> AppCustomMetadataDictionary { get; set; }

		/// <summary>
		/// Builds a new empty instance on every read, so two callers never share one dictionary.
		/// </summary>
		[JsonIgnore]
		public static AppsCustomMetadata Default
		{
			get
			{
				return new AppsCustomMetadata() { AppCustomMetadataDictionary = new Dictionary<string, AppCustomMetadata>() };
			}
		}

		/// <summary>
		/// Returns null when the identity has no entry; a null identity looks up the empty key.
		/// </summary>
		public AppCustomMetadata FindMetaData( IAppUniqueInfo appUniqueInfo )
		{
			var key = CreateKey( appUniqueInfo );

			AppCustomMetadata appCustomMetadata;

			if( AppCustomMetadataDictionary.TryGetValue( key, out appCustomMetadata ) )
				return appCustomMetadata;

			return null;
		}

		/// <summary>
		/// Groups entries by icon pack package name. Entries with no pack, such as label-only ones,
		/// are skipped, and so are entries that already hold a bitmap when skipIfBitmapExists is
		/// true. For example, with the flag set, entries on packs A, A and B, one A entry holding a
		/// bitmap, give A with one entry and B with one.
		/// </summary>
		public Dictionary<string, List<AppCustomMetadata>> RegroupAppsCustomMetadataPivotOnIconPackPackage( bool skipIfBitmapExists )
		{
			var iconPackPackageAndAppCustomMetadataListDictionary = new Dictionary<string, List<AppCustomMetadata>>();

			foreach( AppCustomMetadata appCustomMetadata in AppCustomMetadataDictionary.Values )
			{
				if( string.IsNullOrWhiteSpace( appCustomMetadata.IconPackPackageName ) )
					continue;

				if( skipIfBitmapExists && appCustomMetadata.IconBitmap != null )
					continue;

				if( iconPackPackageAndAppCustomMetadataListDictionary.TryGetValue( appCustomMetadata.IconPackPackageName, out var value ) )
					value.Add( appCustomMetadata );
				else
					iconPackPackageAndAppCustomMetadataListDictionary.Add( appCustomMetadata.IconPackPackageName, new List<AppCustomMetadata>() { appCustomMetadata } );
			}

			return iconPackPackageAndAppCustomMetadataListDictionary;
		}

		/// <summary>
		/// A null identity yields the empty key, so lookups report not found instead of failing on
		/// the null.
		/// </summary>
		private string CreateKey( IAppUniqueInfo appUniqueInfo )
		{
			if( appUniqueInfo == null )
				return string.Empty;

			return IconPackService.CreateKeyForDictionary( appUniqueInfo.PackageName, appUniqueInfo.Name );
		}

		public void AddIconPack( IAppUniqueInfo appUniqueInfo, Android.Content.PM.LauncherActivityInfo launcherActivityInfo, string iconPackPackageName, Android.Graphics.Bitmap newBitmap )
		{
			string key = CreateKey( appUniqueInfo );

			if( AppCustomMetadataDictionary.TryGetValue( key, out var appCustomMetadata ) )
			{
				// The stored icon is replaced only when the pack changes or the new pack is the
				// fixed marker name below, which forces replacement even when the stored name is
				// the same; otherwise nothing changes, not even the bitmap.
				if(
					appCustomMetadata.IconPackPackageName != iconPackPackageName
					||
					iconPackPackageName == "Unknown.D4582FC2-293E-47E7-820D-F7852EE6D1C0" )
				{
					appCustomMetadata.IconPackPackageName = iconPackPackageName;
					appCustomMetadata.LauncherActivityInfo = launcherActivityInfo;
					appCustomMetadata.IconBitmap = newBitmap;
				}

				return;
			}

			// A new entry copies the identity's label only when no launcher activity info is
			// given; with info the label stays null, so GetLabel returns the caller's original
			// label.
			AppCustomMetadataDictionary.Add(
				key,
				new AppCustomMetadata()
				{
					PackageName = appUniqueInfo.PackageName,
					Name = appUniqueInfo.Name,
					Label = launcherActivityInfo is null ? appUniqueInfo.Label : null,
					LauncherActivityInfo = launcherActivityInfo,
					IconPackPackageName = iconPackPackageName,
					IconBitmap = newBitmap
				}
			);
		}

		/// <summary>
		/// A stored label that is null or empty still falls back: a stored "" and an original
		/// "Mail" give "Mail".
		/// </summary>
		public string GetLabel( IAppUniqueInfo appUniqueInfo, string originalLabel )
		{
			string key = CreateKey( appUniqueInfo );

			if( AppCustomMetadataDictionary.TryGetValue( key, out var appCustomMetadata ) )
			{
				return string.IsNullOrEmpty( appCustomMetadata.Label )
					? originalLabel
					: appCustomMetadata.Label;
			}

			return originalLabel;
		}

		public AppCustomMetadata GetAppCustomMetadata( IAppUniqueInfo appUniqueInfo )
		{
			string key = CreateKey( appUniqueInfo );
			if( AppCustomMetadataDictionary.TryGetValue( key, out var appCustomMetadata ) )
				return appCustomMetadata;

			return null;
		}

		public string GetIconPackPackageName( IAppUniqueInfo appUniqueInfo )
		{
			string key = CreateKey( appUniqueInfo );

			if( AppCustomMetadataDictionary.TryGetValue( key, out var appCustomMetadata ) )
				return appCustomMetadata.IconPackPackageName;

			return null;
		}

		public Android.Graphics.Bitmap GetDrawable( IAppUniqueInfo appUniqueInfo )
		{
			string key = CreateKey( appUniqueInfo );

			if( AppCustomMetadataDictionary.TryGetValue( key, out var appCustomMetadata ) )
			{
				return appCustomMetadata.IconBitmap;
			}

			return null;
		}

		public void AddLabel( IAppUniqueInfo appUniqueInfo, Android.Content.PM.LauncherActivityInfo launcherActivityInfo, string label )
		{
			string key = CreateKey( appUniqueInfo );

			if( AppCustomMetadataDictionary.ContainsKey( key ) )
			{
				// Setting the label back to the activity's own label clears the custom label; the
				// icon pack is kept.
				if( launcherActivityInfo != null && launcherActivityInfo.Label == label )
				{
					RemoveLabel( appUniqueInfo );
				}
				else
				{
					AppCustomMetadata appCustomMetadata = AppCustomMetadataDictionary[key];
					appCustomMetadata.Label = label;
					appCustomMetadata.LauncherActivityInfo = launcherActivityInfo;
				}
			}
			else
			{
				// A new label-only entry has no icon pack, so a later RemoveLabel drops it whole.
				var toBeAdded = new AppCustomMetadata { PackageName = appUniqueInfo.PackageName, Name = appUniqueInfo.Name, Label = label, LauncherActivityInfo = launcherActivityInfo };
				AppCustomMetadataDictionary.Add( key, toBeAdded );
			}
		}

		/// <summary>
		/// Changes only an existing entry and returns false otherwise, never creating one; the
		/// label is stored as given, without the comparison AddLabel makes.
		/// </summary>
		public bool TryUpdatingLabelForFolder( IAppUniqueInfo appUniqueInfo, Android.Content.PM.LauncherActivityInfo launcherActivityInfo, string label )
		{
			string key = CreateKey( appUniqueInfo );

			if( AppCustomMetadataDictionary.TryGetValue( key, out var appCustomMetadata ) )
			{
				appCustomMetadata.Label = label;
				appCustomMetadata.LauncherActivityInfo = launcherActivityInfo;

				return true;
			}

			return false;
		}

		internal void RemoveIcon( IAppUniqueInfo appUniqueInfo )
		{
			var key = CreateKey( appUniqueInfo );

			if( AppCustomMetadataDictionary.TryGetValue( key, out var appCustomMetadata ) )
			{
				// Clearing the pack name also keeps any surviving entry out of
				// RegroupAppsCustomMetadataPivotOnIconPackPackage results.
				appCustomMetadata.IconPackPackageName = null;
				// Label "Work" with launcher info keeps the entry and clears only its bitmap;
				// label "Work" without info, or no label, removes the entry.
				if( string.IsNullOrEmpty( appCustomMetadata.Label ) || appCustomMetadata.LauncherActivityInfo is null )
					AppCustomMetadataDictionary.Remove( key );
				else
					appCustomMetadata.IconBitmap = null;
			}
		}

		internal void RemoveLabel( IAppUniqueInfo appUniqueInfo )
		{
			var key = CreateKey( appUniqueInfo );

			if( AppCustomMetadataDictionary.TryGetValue( key, out var appCustomMetadata ) )
			{
				appCustomMetadata.Label = null;
				// Only the icon pack name decides here; a kept entry keeps its bitmap and launcher
				// activity info.
				if( string.IsNullOrEmpty( appCustomMetadata.IconPackPackageName ) )
					AppCustomMetadataDictionary.Remove( key );
			}
		}

		internal void Remove( IAppUniqueInfo appUniqueInfo )
		{
			var key = CreateKey( appUniqueInfo );

			// Drops label and icon together; an identity with no entry leaves the dictionary
			// unchanged.
			AppCustomMetadataDictionary.Remove( key );
		}

		/// <summary>
		/// Only refreshes an existing entry and never creates one.
		/// </summary>
		internal void SetLauncherActivityInfo( AppUniqueInfo appUniqueInfo, Android.Content.PM.LauncherActivityInfo launcherActivityInfo )
		{
			var key = CreateKey( appUniqueInfo );

			if( AppCustomMetadataDictionary.TryGetValue( key, out var appCustomMetadata ) )
			{
				appCustomMetadata.LauncherActivityInfo = launcherActivityInfo;
			}
		}
	}
}
