// Stands in for Mono.Android's Android.Views.View click members (Clickable, LongClickable, Click, LongClick):
// PerformClick / PerformLongClick raise them, as a touch would.
using System;

namespace Android.Views
{
	public partial class View
	{
		public bool Clickable { get; set; }

		public bool LongClickable { get; set; }

		public event EventHandler Click;

		public event EventHandler<LongClickEventArgs> LongClick;

		public bool PerformClick ()
		{
			Click?.Invoke (this, EventArgs.Empty);
			return Click != null;
		}

		public bool PerformLongClick ()
		{
			var args = new LongClickEventArgs (true);
			LongClick?.Invoke (this, args);
			return LongClick != null && args.Handled;
		}

		public partial class LongClickEventArgs : EventArgs
		{
			public LongClickEventArgs (bool handled)
			{
				Handled = handled;
			}

			public bool Handled { get; set; }
		}
	}
}
