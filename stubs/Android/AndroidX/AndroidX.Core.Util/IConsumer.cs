// Stand-in of AndroidX: AndroidX.Core.Util.IConsumer, a callback that accepts one value.
namespace AndroidX.Core.Util
{
    public partial interface IConsumer
    {
        void Accept(Java.Lang.Object t);
    }
}
