// Stand-in of Play Core: Com.Google.Android.Play.Core.Review.ReviewManagerFactory. Its review manager's
// flows complete at once; showing the review is recorded ("review: ...") and nothing is drawn.
using Com.Google.Android.Play.Core.Tasks;

namespace Com.Google.Android.Play.Core.Review
{
    public partial class ReviewManagerFactory : Java.Lang.Object
    {
        ReviewManagerFactory()
        {
        }

        public static IReviewManager Create(global::Android.Content.Context context)
        {
            return new StandInReviewManager(context);
        }
    }

    /// <summary>A review manager whose flows complete at once and show nothing.</summary>
    internal sealed class StandInReviewManager : Java.Lang.Object, IReviewManager
    {
        readonly global::Android.Content.Context context;

        public StandInReviewManager(global::Android.Content.Context context)
        {
            this.context = context;
        }

        public Task RequestReviewFlow()
        {
            return new CompletedTask(new StandInReviewInfo());
        }

        public Task LaunchReviewFlow(global::Android.App.Activity activity, ReviewInfo reviewInfo)
        {
            if (reviewInfo == null)
                throw new global::System.ArgumentNullException(nameof(reviewInfo), "A review flow needs the ReviewInfo of a completed request.");
            global::Android.Stub.Device.Send("review", "in-app review flow shown");
            return new CompletedTask(null);
        }
    }
}
