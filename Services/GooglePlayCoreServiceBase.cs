/*
 * A base class that wraps Google Play Core for in-app reviews and for checking whether a newer
 * launcher version exists. Derived classes supply the version-info URL and the store link.
 * CheckIfLauncherRequiresUpdateAsync sets IsLauncherVersionOld, and LaunchAppUpdateFlow shows its
 * dialog only when that flag is set, so the check has to finish first. LaunchReview requests a
 * review flow, and AppReviewOnCompleteListener launches the review once the request succeeds.
 */
using Android.Runtime;

using Com.Google.Android.Play.Core.Review;
using Com.Google.Android.Play.Core.Review.Testing;
using Com.Google.Android.Play.Core.Tasks;
using Com.TalmeRex.Launcher.WinX.Data;
using Com.TalmeRex.Launcher.WinX.Utility;
using _Microsoft.Android.Resource.Designer;

using System;
using System.Diagnostics;

using Task = Com.Google.Android.Play.Core.Tasks.Task;

namespace Com.TalmeRex.Launcher.WinX.Services
{
    public abstract class GooglePlayCoreServiceBase : IDisposable
    {
        protected abstract string LauncherVersionExternalUrl();
        protected abstract string PlaystoreLauncherLink();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private MainActivityBase mainActivity;
        private bool disposedValue;
        private AppReviewOnCompleteListener? appReviewOnCompleteListener;

        protected GooglePlayCoreServiceBase(MainActivityBase mainActivity)
            => this.mainActivity = mainActivity;

        public bool IsLauncherVersionOld { get; private set; }

        public void LaunchReview()
        {
            DateTime dateOfInstallInUtc = mainActivity.LocalStorageService.GetDateOfInstallInUtc();
            // Fifteen days, measured from the stored install date.
            TimeSpan thresholdTimeSpan = new TimeSpan(15, 0, 0, 0);

            // The review is requested only when BaseUtilities does not judge the install date to
            // be within that threshold.
            if (!BaseUtilities.IsTimeWithinThreshold(dateOfInstallInUtc, thresholdTimeSpan, true))
            {
                IReviewManager? reviewManager = ReviewManagerFactory.Create(mainActivity);
                Task? request = reviewManager.RequestReviewFlow();
                // Kept in a field so Dispose can release it.
                appReviewOnCompleteListener = new AppReviewOnCompleteListener(reviewManager);
                request.AddOnCompleteListener(appReviewOnCompleteListener);
            }
        }

        public async System.Threading.Tasks.Task CheckIfLauncherRequiresUpdateAsync()
        {
            // Reset first so that a failed or skipped check leaves the flag false.
            this.IsLauncherVersionOld = false;
            string urlString = this.LauncherVersionExternalUrl();

            try
            {
                LauncherVersionJsonData? launcherVersionJsonData = await BaseUtilities.ReadJsonFromServerAsync<LauncherVersionJsonData>(urlString, true);
                // A null response throws here and is swallowed by the catch, which leaves the flag
                // false.
                int latestLauncherVersion = launcherVersionJsonData!.Version;
                // The local version is scaled by ten and truncated to compare with the server's
                // integer, e.g. 1.5 becomes 15, which is older than a server value of 16.
                int currentLauncherVersion = (int)(BaseUtilities.GetLauncherCodeVersion(this.mainActivity) * 10);

                // The flag is only set when both versions are positive; otherwise it stays false.
                if (latestLauncherVersion > 0 && currentLauncherVersion > 0)
                {
                    this.IsLauncherVersionOld = currentLauncherVersion < latestLauncherVersion;
                }
            }
            catch
            {
                // swallow issues related to versioning
            }
        }

        public void LaunchAppUpdateFlow(bool executeOldFlow = false)
        {
            if (IsLauncherVersionOld)
            {
                BaseUtilities.ShowDialogForConfirmation(this.mainActivity, this.OldLauncherHandler, null, Resource.String.launcherVersionOldDialog_title, Resource.String.launcherVersionOldDialog_description);
            }
        }

        /// <summary>
        /// Runs when the user confirms the dialog and opens the store page supplied by the derived
        /// class.
        /// </summary>
        private void OldLauncherHandler()
        {
            BaseUtilities.OpenBrowserAsync(this.mainActivity, this.PlaystoreLauncherLink());
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Drops the activity reference and disposes the last review listener.
                    this.mainActivity = null!;

                    this.appReviewOnCompleteListener?.Dispose();
                    this.appReviewOnCompleteListener = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Handles completion of a review request. Only one of the two managers is set, depending on
    /// the constructor used, and the matching one launches the review flow.
    /// </summary>
    public class AppReviewOnCompleteListener : Java.Lang.Object, IOnCompleteListener
    {
        private FakeReviewManager? fakeReviewManager;
        private IReviewManager? reviewManager;
        /// <summary>
        /// Read each time from the static instance, so the activity current at completion is used.
        /// </summary>
        private MainActivityBase MainActivity
        {
            get => MainActivityBase.MainActivityInstance;
        }

        public AppReviewOnCompleteListener(FakeReviewManager fakeReviewManager)
        {
            this.fakeReviewManager = fakeReviewManager;
        }

        public AppReviewOnCompleteListener(IReviewManager reviewManager)
        {
            this.reviewManager = reviewManager;
        }

        protected AppReviewOnCompleteListener(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        void IOnCompleteListener.OnComplete(Task task)
        {
            // Unsuccessful requests are ignored, and exceptions from launching are discarded.
            if (!task.IsSuccessful) return;

            try
            {
                LaunchReview(task);
            }
            catch { }
        }

        private void LaunchReview(Task task)
        {
            // Fetches the task result as a ReviewInfo Java class and casts it for
            // LaunchReviewFlow.
            var result = task.GetResult(Java.Lang.Class.FromType(typeof(ReviewInfo)));
            if (fakeReviewManager is not null)
            {
                var flow = fakeReviewManager.LaunchReviewFlow(this.MainActivity, (ReviewInfo)result);
                // A new listener wrapping the same manager is attached to the launch flow's task.
                flow.AddOnCompleteListener(new AppReviewOnCompleteListener(fakeReviewManager));
            }
            else if (reviewManager is not null)
            {
                var flow = reviewManager.LaunchReviewFlow(this.MainActivity, (ReviewInfo)result);
                flow.AddOnCompleteListener(new AppReviewOnCompleteListener(reviewManager));
            }
        }

        /// <summary>
        /// Disposes whichever manager this listener holds.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.reviewManager?.Dispose();
                this.reviewManager = null;

                this.fakeReviewManager?.Dispose();
                this.fakeReviewManager = null;
            }

            base.Dispose(disposing);
        }
    }
}
