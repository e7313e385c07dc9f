#pragma warning disable 1591

namespace Com.TalmeRex.Launcher.WinX {
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	public partial class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant {
	}
}
#pragma warning restore 1591
