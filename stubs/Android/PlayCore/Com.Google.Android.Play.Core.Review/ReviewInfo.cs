// Stand-in of Play Core: Com.Google.Android.Play.Core.Review.ReviewInfo, the ticket for one review flow.
namespace Com.Google.Android.Play.Core.Review
{
    public abstract partial class ReviewInfo : Java.Lang.Object
    {
        protected ReviewInfo()
        {
        }
    }

    internal sealed class StandInReviewInfo : ReviewInfo
    {
    }
}
