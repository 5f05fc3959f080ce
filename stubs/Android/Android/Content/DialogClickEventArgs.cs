// Stands in for Mono.Android's Android.Content.DialogClickEventArgs and IDialogInterface (a dialog button press).
using System;

namespace Android.Content
{
	public partial class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs (int which)
		{
			Which = which;
		}

		public int Which { get; }
	}

	public partial interface IDialogInterface : Android.Runtime.IJavaObject
	{
		void Dismiss ();
	}
}
