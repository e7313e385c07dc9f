/*
 * Shows one storage medium's usage in a horizontal LinearLayout: a title, an optional image, a
 * usage line and a fill progress bar. Initialize takes a MemoryControlData describing the medium
 * and starts an asynchronous refresh. The refresh fetches details from the main activity's
 * OneDrive, FTP or memory service, chosen by media type, and updates the text, progress and
 * visibility. Initialize must run before RefreshMemoryDetailsAsync, which reads MemoryControlData.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data;
using Com.TalmeRex.Launcher.WinX.Services;
using Com.TalmeRex.Launcher.WinX.Utility;
using System;
using System.Threading.Tasks;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class MemoryControl : LinearLayout
    {
        private MainActivityBase mainActivity;
        private TextView memoryTitle;
        private ImageView memoryImageView;
        private TextView memoryUsageInfo;
        private ProgressBar memoryConsumptionProgress;

        public MemoryControlData MemoryControlData { get; private set; }
        public MemoryControl(Context context)
            : base(context)
        {
            DrawViews(context);
        }

        public MemoryControl(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            DrawViews(context);
        }

        public MemoryControl(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            DrawViews(context);
        }

        protected MemoryControl(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
           : base(javaReference, transfer)
        {
        }

        private void DrawViews(Context context)
        {
            // The context must be a MainActivityBase, or this cast throws; it supplies the
            // services and resources used later.
            mainActivity = (MainActivityBase)context;

            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.MemoryControl, this);

            this.Orientation = Android.Widget.Orientation.Horizontal;
            this.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

            // Children are looked up once here and kept in fields.
            memoryTitle = FindViewById<TextView>(Resource.Id.memoryTitle);
            memoryImageView = FindViewById<ImageView>(Resource.Id.memoryImageView);
            memoryUsageInfo = FindViewById<TextView>(Resource.Id.memoryUsageInfo);
            memoryConsumptionProgress = FindViewById<ProgressBar>(Resource.Id.memoryConsumptionProgress);
        }


        internal void Initialize(MemoryControlData memoryControlData)
        {
            this.MemoryControlData = memoryControlData;
            memoryTitle.Text = memoryControlData.MemoryControlTitle;

            // A zero or negative resource id means no image, so the image view is removed from the
            // layout.
            if (memoryControlData.ImageResource <= 0)
            {
                memoryImageView.Visibility = ViewStates.Gone;
            }
            else
            {
                memoryImageView.SetImageResource(memoryControlData.ImageResource);
            }

            // Fire and forget: the refresh is not awaited, so its exceptions never reach the
            // caller.
            _ = RefreshMemoryDetailsAsync();
        }

        public async Task RefreshMemoryDetailsAsync()
        {
            // The await resumes on the captured synchronization context, so when started on the UI
            // thread the view updates below run there.
            var memoryDetails = await GetMemoryDetailsAsync();

            // A OneDrive control stays visible even without details, while any other medium with
            // no details is hidden; for example, a null FTP summary hides the row.
            if (MemoryControlData.StorageMediaType != StorageMediaType.OneDrive &&
                memoryDetails == null)
            {
                this.Visibility = ViewStates.Gone;
            }
            else
            {
                this.Visibility = ViewStates.Visible;
            }

            if (memoryDetails != null)
            {
                // A free-text description replaces the formatted numbers, and the progress bar
                // then keeps its previous value.
                if (!string.IsNullOrEmpty(memoryDetails.FreeTextDescription))
                {
                    memoryUsageInfo.Text = memoryDetails.FreeTextDescription;
                }
                else
                {
                    string format = mainActivity.Resources.GetString(Resource.String.memoryView_memoryUsageFormat);
                    memoryUsageInfo.Text = string.Format(format, memoryDetails.Available, memoryDetails.Total);

                    memoryConsumptionProgress.Progress = memoryDetails.FillPercentage;
                }
            }
        }

        private async Task<MemoryDetails> GetMemoryDetailsAsync()
        {
            switch (MemoryControlData.StorageMediaType)
            {
                case StorageMediaType.OneDrive:
                    return await mainActivity.OneDriveService.GetOneDriveQuotaAsync();
                case StorageMediaType.Ftp:
                    return mainActivity.FTPService.GetSummary();
                // Every other media type reads the drive at DrivePath.
                default: return mainActivity.MemoryService.GetMomoryDetails(MemoryControlData.DrivePath);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                memoryImageView?.Dispose();
                memoryConsumptionProgress?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
