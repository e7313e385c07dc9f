// Stand-in of Play Core: Com.Google.Android.Play.Core.Review.IReviewManager, which asks for and shows the
// in-app review flow.
using System;
using Com.Google.Android.Play.Core.Tasks;

namespace Com.Google.Android.Play.Core.Review
{
    public partial interface IReviewManager : IDisposable
    {
        Task RequestReviewFlow();

        Task LaunchReviewFlow(global::Android.App.Activity activity, ReviewInfo reviewInfo);
    }
}
