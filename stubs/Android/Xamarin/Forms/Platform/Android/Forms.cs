// Stands in for Xamarin.Forms.Platform.Android's Xamarin.Forms.Forms (Forms.Init): installs a headless
// Device.PlatformServices (HeadlessPlatformServices), Device.Info and system resources, so the real Xamarin.Forms pages build,
// bind and navigate without a screen. Alerts, action sheets and prompts wait in Forms.Dialogs for an answer.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
	public static partial class Forms
	{
		static readonly object sync = new object ();

		public static bool IsInitialized { get; private set; }

		public static Context Context { get; private set; }

		/// <summary>Alerts, action sheets and prompts the app shows, oldest first, until answered.</summary>
		public static List<Dialog> Dialogs { get; } = new List<Dialog> ();

		public static void Init (Context activity, Bundle bundle)
		{
			lock (sync) {
				Context = activity;
				if (IsInitialized)
					return;
				IsInitialized = true;
				var services = new HeadlessPlatformServices ();
				Device.PlatformServices = services;
				Device.SetIdiom (TargetIdiom.Phone);
				Device.Info = new HeadlessPlatformServices.ScreenInfo ();
				DependencyService.RegisterSingleton<ISystemResourcesProvider> (services);
				try {
					Registrar.RegisterAll (new[] { typeof (ExportRendererAttribute) });
				} catch (Exception e) {
					Console.Error.WriteLine ("[forms] registrar: " + e.Message);
				}
				MessagingCenter.Subscribe<Page, AlertArguments> (services, Page.AlertSignalName, (page, a) =>
					Add (new Dialog (a.Title, a.Message, new[] { a.Accept, a.Cancel }, (button, text) => a.SetResult (button != null && button == a.Accept))));
				MessagingCenter.Subscribe<Page, ActionSheetArguments> (services, Page.ActionSheetSignalName, (page, a) => {
					var buttons = new List<string> ();
					if (a.Destruction != null) buttons.Add (a.Destruction);
					if (a.Buttons != null) buttons.AddRange (a.Buttons);
					if (a.Cancel != null) buttons.Add (a.Cancel);
					Add (new Dialog (a.Title, null, buttons, (button, text) => a.SetResult (button)));
				});
				MessagingCenter.Subscribe<Page, PromptArguments> (services, Page.PromptSignalName, (page, a) =>
					Add (new Dialog (a.Title, a.Message, new[] { a.Accept, a.Cancel }, (button, text) => a.SetResult (button == a.Accept ? text ?? a.InitialValue ?? "" : null)) { Placeholder = a.Placeholder, IsPrompt = true }));
			}
		}

		static void Add (Dialog dialog)
		{
			lock (Dialogs)
				Dialogs.Add (dialog);
		}

		/// <summary>
		/// Does what the renderers would: marks the element and everything under it, now and when added later,
		/// as shown on the platform (only then do pages lay out and show alerts).
		/// </summary>
		public static void Render (Element element)
		{
			if (element == null)
				return;
			element.DescendantAdded -= OnDescendantAdded;
			element.DescendantAdded += OnDescendantAdded;
			Show (element);
		}

		static void OnDescendantAdded (object sender, ElementEventArgs e) => Show (e.Element);

		static void Show (Element element)
		{
			if (element is VisualElement visual)
				visual.IsPlatformEnabled = true;
			foreach (var child in ((IElementController) element).LogicalChildren)
				Show (child);
		}

		/// <summary>A dialog the app shows, waiting for one of its buttons (and, for a prompt, the text typed).</summary>
		public sealed class Dialog
		{
			readonly Action<string, string> answer;

			internal Dialog (string title, string message, IEnumerable<string> buttons, Action<string, string> answer)
			{
				Title = title;
				Message = message;
				Buttons = new List<string> (buttons).FindAll (b => b != null);
				this.answer = answer;
			}

			public string Title { get; }
			public string Message { get; }
			public IReadOnlyList<string> Buttons { get; }
			public string Placeholder { get; internal set; }
			public bool IsPrompt { get; internal set; }

			/// <summary>Answers with a button (null: dismissed) and, for a prompt, the text; the dialog closes.</summary>
			public void Answer (string button, string text = null)
			{
				lock (Dialogs)
					if (!Dialogs.Remove (this))
						return;
				answer (button, text);
			}

			public override string ToString () => $"{Title}: {Message} [{string.Join ("|", Buttons)}]";
		}
	}
}
