// Stands in for Mono.Android's Android.App.AlertDialog and its Builder. Headless: a shown dialog is listed in
// AlertDialog.Showing (the host prints it) until dismissed; Click presses one of its buttons.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
	[Register ("android/app/AlertDialog", DoNotGenerateAcw = true)]
	public partial class AlertDialog : Java.Lang.Object, IDialogInterface
	{
		public static readonly List<AlertDialog> Showing = new List<AlertDialog> ();

		internal readonly Dictionary<string, (int which, EventHandler<DialogClickEventArgs> handler)> buttons = new Dictionary<string, (int, EventHandler<DialogClickEventArgs>)> ();

		public string Title { get; private set; }
		public string Message { get; private set; }
		public bool Cancelable { get; private set; } = true;
		public IEnumerable<string> Buttons => buttons.Keys;

		public void Show ()
		{
			lock (Showing)
				if (!Showing.Contains (this))
					Showing.Add (this);
		}

		public void Dismiss ()
		{
			lock (Showing)
				Showing.Remove (this);
		}

		/// <summary>Presses the button with this text; false when the dialog has none.</summary>
		public bool Click (string text)
		{
			if (!buttons.TryGetValue (text, out var button))
				return false;
			Dismiss ();
			button.handler?.Invoke (this, new DialogClickEventArgs (button.which));
			return true;
		}

		public partial class Builder : Java.Lang.Object
		{
			readonly AlertDialog dialog = new AlertDialog ();

			public Builder (Context context)
			{
			}

			public Builder SetTitle (string title) { dialog.Title = title; return this; }

			public Builder SetMessage (string message) { dialog.Message = message; return this; }

			public Builder SetCancelable (bool cancelable) { dialog.Cancelable = cancelable; return this; }

			public Builder SetPositiveButton (string text, EventHandler<DialogClickEventArgs> handler) { dialog.buttons[text] = (-1, handler); return this; }

			public Builder SetNegativeButton (string text, EventHandler<DialogClickEventArgs> handler) { dialog.buttons[text] = (-2, handler); return this; }

			public Builder SetNeutralButton (string text, EventHandler<DialogClickEventArgs> handler) { dialog.buttons[text] = (-3, handler); return this; }

			public AlertDialog Create () => dialog;

			public AlertDialog Show ()
			{
				dialog.Show ();
				return dialog;
			}
		}
	}
}
