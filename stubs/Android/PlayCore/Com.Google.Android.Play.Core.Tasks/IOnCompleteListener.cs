// Stand-in of Play Core: Com.Google.Android.Play.Core.Tasks.IOnCompleteListener, told when a task completes.
namespace Com.Google.Android.Play.Core.Tasks
{
    public partial interface IOnCompleteListener
    {
        void OnComplete(Task task);
    }
}
