// Stand-in of Mono.Android: Android.Views.ISurfaceHolder, the surface a wallpaper engine draws on.
namespace Android.Views
{
    public partial interface ISurfaceHolder
    {
        Android.Graphics.Canvas LockCanvas();

        void UnlockCanvasAndPost(Android.Graphics.Canvas canvas);
    }
}
