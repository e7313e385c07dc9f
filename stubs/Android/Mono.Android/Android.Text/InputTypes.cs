// Stand-in of Mono.Android: Android.Text.InputTypes, the input type flags of an edit text (the code only names the type).
using System;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        TextVariationPassword = 128,
    }
}
