// Stands in for Mono.Android's Android.Views.IViewParent (android.view.ViewParent).
using Android.Runtime;

namespace Android.Views
{
	public partial interface IViewParent : IJavaObject
	{
	}
}
