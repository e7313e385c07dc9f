// Stand-in of Play Core: Com.Google.Android.Play.Core.Review.Testing.FakeReviewManager, the review
// manager for tests; its flows complete at once and show nothing.
using Com.Google.Android.Play.Core.Review;
using Com.Google.Android.Play.Core.Tasks;

namespace Com.Google.Android.Play.Core.Review.Testing
{
    public partial class FakeReviewManager : Java.Lang.Object, IReviewManager
    {
        public FakeReviewManager(global::Android.Content.Context context)
        {
        }

        public virtual Task RequestReviewFlow()
        {
            return new CompletedTask(new StandInReviewInfo());
        }

        public virtual Task LaunchReviewFlow(global::Android.App.Activity activity, ReviewInfo reviewInfo)
        {
            if (reviewInfo == null)
                throw new global::System.ArgumentNullException(nameof(reviewInfo), "A review flow needs the ReviewInfo of a completed request.");
            return new CompletedTask(null);
        }
    }
}
