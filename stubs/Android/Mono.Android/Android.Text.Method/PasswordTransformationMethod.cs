// Stand-in of Mono.Android: Android.Text.Method.PasswordTransformationMethod (and the ITransformationMethod it is),
// which shows each character of a text as a dot.
namespace Android.Text.Method
{
    public partial interface ITransformationMethod
    {
        string GetTransformation(string source);
    }

    public partial class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public PasswordTransformationMethod()
        {
        }

        public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();

        public string GetTransformation(string source) => source == null ? null : new string('\u2022', source.Length);
    }
}
