// Part of the Android host stand-in: the commands read from stdin (tap, hold, type, pick, back, broadcast, show, quit), done on the main
// looper as a touch or key press would be.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Android.App;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidHost
{
	sealed class Commands
	{
		readonly PageText printer;
		int printVersion;

		public Commands (PageText printer)
		{
			this.printer = printer;
		}

		/// <summary>Prints the page once the work the last command started has settled (400 ms without a newer command).</summary>
		public void PrintSoon (Handler handler)
		{
			var version = ++printVersion;
			Appear ();
			handler.PostDelayed (() => {
				Appear ();
				if (version == printVersion)
					printer.Print ();
			}, 400);
		}

		List<Page> shown = new List<Page> ();

		/// <summary>The screen each page is laid out on as it comes on it (a phone's, in units).</summary>
		static readonly Rectangle Screen = new Rectangle (0, 0, 480, 800);

		/// <summary>What the renderers do as pages come on screen and leave it: Appearing and Disappearing, and the layout on the screen (an open flyout menu changes nothing).</summary>
		void Appear ()
		{
			var leaf = PageText.VisiblePage ();
			if (leaf is FlyoutPage flyout && flyout.IsPresented)
				return;
			if (leaf is TabbedPage tabbed && tabbed.CurrentPage != null)
				leaf = tabbed.CurrentPage;
			var chain = new List<Page> ();
			for (Element e = leaf; e != null; e = e.Parent)
				if (e is Page p)
					chain.Insert (0, p);
			foreach (var p in shown.Except (chain).Reverse ())
				((IPageController) p).SendDisappearing ();
			foreach (var p in chain.Except (shown))
				((IPageController) p).SendAppearing ();
			foreach (var p in chain.Where (p => p.Width <= 0))
				p.Layout (Screen);
			shown = chain;
		}

		/// <summary>Runs one command line; false when the host should stop.</summary>
		public bool Execute (string line)
		{
			line = line.Trim ();
			if (line.Length == 0)
				return true;
			var space = line.IndexOf (' ');
			var verb = (space < 0 ? line : line.Substring (0, space)).ToLowerInvariant ();
			var rest = space < 0 ? "" : line.Substring (space + 1).Trim ();
			try {
				switch (verb) {
				case "quit":
				case "exit":
					return false;
				case "show":
					break;
				case "back":
					Back ();
					break;
				case "tap":
					if (!Tap (Unquote (rest)))
						Console.WriteLine ($"[host] nothing shows '{rest}'");
					break;
				case "hold":
					if (!Hold (Unquote (rest)))
						Console.WriteLine ($"[host] nothing held shows '{rest}'");
					break;
				case "broadcast":
					var parts = rest.Split (' ', StringSplitOptions.RemoveEmptyEntries);
					var intent = new Android.Content.Intent (parts.FirstOrDefault () ?? "");
					foreach (var pair in parts.Skip (1).Select (p => p.Split ('=', 2)))
						intent.PutExtra (pair[0], pair.Length > 1 ? pair[1] : "");
					Android.App.Application.Context.SendBroadcast (intent);
					break;
				case "type":
					var (field, text) = SplitField (rest);
					if (!Type (field, text))
						Console.WriteLine ($"[host] no entry '{field}'");
					break;
				case "pick":
					var (picker, value) = SplitField (rest);
					if (!Pick (picker, value))
						Console.WriteLine ($"[host] no picker '{picker}' with '{value}'");
					break;
				default:
					Console.WriteLine ("[host] commands: tap TEXT | hold TEXT | type FIELD TEXT | pick FIELD VALUE | back | broadcast ACTION [NAME=VALUE]... | show | quit");
					break;
				}
			} catch (Exception e) {
				Console.WriteLine ("[host] " + verb + " failed: " + e);
			}
			return ActivityManager.Top != null;
		}

		static string Unquote (string s) => s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring (1, s.Length - 2) : s;

		static (string field, string text) SplitField (string rest)
		{
			if (rest.StartsWith ("\"", StringComparison.Ordinal)) {
				var end = rest.IndexOf ('"', 1);
				if (end > 0)
					return (rest.Substring (1, end - 1), Unquote (rest.Substring (end + 1).Trim ()));
			}
			var space = rest.IndexOf (' ');
			return space < 0 ? (rest, "") : (rest.Substring (0, space), Unquote (rest.Substring (space + 1).Trim ()));
		}

		static void Back ()
		{
			var dialog = Forms.Dialogs.FirstOrDefault ();
			if (dialog != null) {
				dialog.Answer (null);
				return;
			}
			var alert = AlertDialog.Showing.FirstOrDefault ();
			if (alert != null) {
				if (alert.Cancelable)
					alert.Dismiss ();
				return;
			}
			switch (PageText.VisiblePage ()) {
			case FlyoutPage flyout when flyout.IsPresented:
				flyout.IsPresented = false;
				return;
			}
			ActivityManager.Top?.OnBackPressed ();
		}

		/// <summary>Presses what shows the text: exact match (ignoring case) first, else the first that contains it.</summary>
		static bool Tap (string text)
		{
			var targets = Targets ().ToList ();
			// "#N TEXT": the N-th of several that show TEXT (toolbar items first, then the page in printed order)
			var nth = 0;
			var space = text.IndexOf (' ');
			if (text.StartsWith ("#", StringComparison.Ordinal) && space > 1 && int.TryParse (text.Substring (1, space - 1), out var n) && n > 0) {
				nth = n - 1;
				text = text.Substring (space + 1);
			}
			var exact = targets.Where (t => string.Equals (t.text?.Trim (), text, StringComparison.OrdinalIgnoreCase)).ToList ();
			var target = (exact.Count > 0 ? exact : targets.Where (t => t.text != null && t.text.IndexOf (text, StringComparison.OrdinalIgnoreCase) >= 0).ToList ())
				.ElementAtOrDefault (nth).press;
			if (target == null)
				return false;
			target ();
			return true;
		}

		/// <summary>
		/// A long press on the innermost view showing the text that a long-press effect is attached to: the view's long
		/// click, which the platform effect turns into the effect's attached Command (with its CommandParameter).
		/// </summary>
		static bool Hold (string text)
		{
			var page = PageText.VisiblePage ();
			if (page == null)
				return false;
			// innermost first: All lists a view before the views inside it
			foreach (var view in All (page).OfType<View> ().Where (v => Shown (v) && Texts (v).Any (t => t?.IndexOf (text, StringComparison.OrdinalIgnoreCase) >= 0)).Reverse ())
				foreach (var effect in view.Effects) {
					var type = effect.GetType ();
					if (type.GetField ("CommandProperty")?.GetValue (null) is BindableProperty command && view.GetValue (command) is ICommand run) {
						run.Execute (type.GetField ("CommandParameterProperty")?.GetValue (null) is BindableProperty parameter ? view.GetValue (parameter) : null);
						return true;
					}
				}
			return false;
		}

		static IEnumerable<(string text, Action press)> Targets ()
		{
			foreach (var dialog in Forms.Dialogs.ToArray ())
				foreach (var button in dialog.Buttons)
					yield return (button, () => dialog.Answer (button));
			foreach (var alert in AlertDialog.Showing.ToArray ())
				foreach (var button in alert.Buttons.ToArray ())
					yield return (button, () => alert.Click (button));
			var page = PageText.VisiblePage ();
			if (page == null)
				yield break;
			foreach (var item in PageText.ToolbarItems (page))
				yield return (PageText.ToolbarName (item), () => ((IMenuItemController) item).Activate ());
			foreach (var target in PageTargets (page))
				yield return target;
			for (Element e = page; e != null; e = e.Parent) {
				if (e is FlyoutPage flyout && !flyout.IsPresented)
					yield return ("menu", () => flyout.IsPresented = true);
			}
		}

		static IEnumerable<(string, Action)> PageTargets (Page page)
		{
			switch (page) {
			case TabbedPage tabbed:
				foreach (var child in tabbed.Children)
					yield return (child.Title, () => tabbed.CurrentPage = child);
				if (tabbed.CurrentPage is ContentPage current)
					foreach (var t in ViewTargets (current.Content))
						yield return t;
				break;
			case FlyoutPage flyout:
				foreach (var t in PageTargets (flyout.Flyout))
					yield return t;
				break;
			case ContentPage content:
				foreach (var t in ViewTargets (content.Content))
					yield return t;
				break;
			}
		}

		static IEnumerable<(string, Action)> ViewTargets (Element element)
		{
			if (element == null || element is VisualElement v && !v.IsVisible)
				yield break;
			if (PageText.TapName (element) is string tapName)
				yield return (tapName, () => ((View) element).GestureRecognizers.OfType<TapGestureRecognizer> ().First ().SendTapped ((View) element));
			switch (element) {
			case Button button:
				yield return (button.Text, () => ((IButtonController) button).SendClicked ());
				yield break;
			case ImageButton imageButton:
				yield return (imageButton.AutomationId, () => ((IButtonController) imageButton).SendClicked ());
				yield break;
			case Switch toggle:
				yield return (toggle.AutomationId, () => toggle.IsToggled = !toggle.IsToggled);
				yield break;
			case CheckBox check:
				yield return (check.AutomationId, () => check.IsChecked = !check.IsChecked);
				yield break;
			case Label label:
				var tap = Gesture (label);
				if (tap.gesture != null)
					yield return (label.FormattedText?.ToString () ?? label.Text, () => tap.gesture.SendTapped (tap.view));
				yield break;
			case ListView list:
				int index = 0;
				foreach (var cell in PageText.Cells (list)) {
					var row = index++;
					foreach (var text in CellTexts (cell).DefaultIfEmpty (PageText.RowName (row + 1)))
						yield return (text, () => TapRow (list, cell, row));
					if (cell is ViewCell viewCell)
						foreach (var inner in ViewTargets (viewCell.View))
							yield return inner;
				}
				yield break;
			case TableView table:
				var model = ((ITableViewController) table).Model;
				for (int s = 0; s < table.Root.Count; s++)
					for (int r = 0; r < table.Root[s].Count; r++) {
						var cell = table.Root[s][r];
						int section = s, position = r;
						foreach (var text in CellTexts (cell))
							yield return (text, () => {
								if (cell is SwitchCell toggle)
									toggle.On = !toggle.On;
								model.RowSelected (section, position);
							});
						if (cell is ViewCell viewCell)
							foreach (var inner in ViewTargets (viewCell.View))
								yield return inner;
					}
				yield break;
			case ItemsView items:
				foreach (var (item, view) in PageText.ItemViewsWithItems (items)) {
					var inner = ViewTargets (view).ToList ();
					foreach (var t in inner)
						yield return t;
					if (items is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None) {
						foreach (var text in Texts (view))
							yield return (text, () => selectable.SelectedItem = item);
					}
				}
				yield break;
			}
			foreach (var child in ((IElementController) element).LogicalChildren)
				foreach (var t in ViewTargets (child))
					yield return t;
		}

		static void TapRow (ListView list, Cell cell, int row)
		{
			if (list.IsGroupingEnabled) {
				var templated = ((ITemplatedItemsView<Cell>) list).TemplatedItems;
				var path = templated.GetGroupAndIndexOfItem (cell.BindingContext);
				list.NotifyRowTapped (path.Item1, path.Item2, cell);
			} else
				list.NotifyRowTapped (row, cell);
		}

		/// <summary>The nearest tap gesture on the view or the views holding it.</summary>
		static (TapGestureRecognizer gesture, View view) Gesture (View view)
		{
			for (Element e = view; e is View v; e = e.Parent) {
				var tap = v.GestureRecognizers.OfType<TapGestureRecognizer> ().FirstOrDefault ();
				if (tap != null)
					return (tap, v);
			}
			return (null, null);
		}

		static IEnumerable<string> CellTexts (Cell cell)
		{
			switch (cell) {
			case TextCell text:
				yield return text.Text;
				if (!string.IsNullOrEmpty (text.Detail))
					yield return text.Detail;
				break;
			case SwitchCell toggle:
				yield return toggle.Text;
				break;
			case EntryCell entry:
				yield return entry.Label;
				break;
			case ViewCell view:
				foreach (var t in Texts (view.View))
					yield return t;
				break;
			}
		}

		static IEnumerable<string> Texts (Element element)
		{
			if (element == null || element is VisualElement v && !v.IsVisible)
				yield break;
			if (element is Label label)
				yield return label.FormattedText?.ToString () ?? label.Text;
			foreach (var child in ((IElementController) element).LogicalChildren)
				foreach (var t in Texts (child))
					yield return t;
		}

		/// <summary>Types into the entry (or editor, search bar, entry cell, prompt) named by placeholder or AutomationId, then completes it.</summary>
		static bool Type (string field, string text)
		{
			bool Named (string placeholder, string id) => string.Equals (placeholder, field, StringComparison.OrdinalIgnoreCase) || string.Equals (id, field, StringComparison.OrdinalIgnoreCase);
			var prompt = Forms.Dialogs.FirstOrDefault (d => d.IsPrompt && (string.Equals (field, "prompt", StringComparison.OrdinalIgnoreCase) || Named (d.Placeholder, d.Title)));
			if (prompt != null) {
				prompt.Answer (prompt.Buttons.FirstOrDefault (), text);
				return true;
			}
			var page = PageText.VisiblePage ();
			if (page == null)
				return false;
			if (field.StartsWith ("#", StringComparison.Ordinal) && int.TryParse (field.Substring (1), out var n)) {
				// the n-th entry or editor shown on the page, for those with no placeholder or AutomationId
				var input = All (page).OfType<InputView> ().Where (i => !(i is SearchBar) && Shown (i)).ElementAtOrDefault (n - 1);
				if (input == null)
					return false;
				input.Text = text;
				(input as Entry)?.SendCompleted ();
				(input as Editor)?.SendCompleted ();
				return true;
			}
			foreach (var element in All (page)) {
				switch (element) {
				case Entry entry when Named (entry.Placeholder, entry.AutomationId):
					entry.Text = text;
					entry.SendCompleted ();
					return true;
				case Editor editor when Named (editor.Placeholder, editor.AutomationId):
					editor.Text = text;
					editor.SendCompleted ();
					return true;
				case SearchBar search when Named (search.Placeholder, search.AutomationId):
					search.Text = text;
					((ISearchBarController) search).OnSearchButtonPressed ();
					return true;
				case EntryCell cell when Named (cell.Placeholder, cell.Label) || Named (cell.AutomationId, null):
					cell.Text = text;
					cell.SendCompleted ();
					return true;
				}
			}
			return false;
		}

		/// <summary>Chooses VALUE in the picker whose title or AutomationId is FIELD (#N: the N-th picker shown).</summary>
		static bool Pick (string field, string value)
		{
			var page = PageText.VisiblePage ();
			var pickers = page == null ? new List<Picker> () : All (page).OfType<Picker> ().Where (Shown).ToList ();
			var picker = field.StartsWith ("#", StringComparison.Ordinal) && int.TryParse (field.Substring (1), out var n) ? pickers.ElementAtOrDefault (n - 1)
				: pickers.FirstOrDefault (p => string.Equals (p.Title, field, StringComparison.OrdinalIgnoreCase) || string.Equals (p.AutomationId, field, StringComparison.OrdinalIgnoreCase));
			var index = picker?.Items.ToList ().FindIndex (i => string.Equals (i, value, StringComparison.OrdinalIgnoreCase)) ?? -1;
			if (index < 0)
				return false;
			picker.SelectedIndex = index;
			return true;
		}

		static bool Shown (Element element)
		{
			for (var e = element; e != null && !(e is Page); e = e.Parent)
				if (e is VisualElement v && !v.IsVisible)
					return false;
			return true;
		}

		static IEnumerable<Element> All (Element element)
		{
			yield return element;
			IEnumerable<Element> children = ((IElementController) element).LogicalChildren;
			if (element is TableView table)
				children = table.Root.SelectMany (s => s).Cast<Element> ();
			if (element is ListView list)
				children = PageText.Cells (list);
			if (element is TabbedPage tabbed)
				children = tabbed.CurrentPage == null ? Enumerable.Empty<Element> () : new[] { tabbed.CurrentPage };
			foreach (var child in children)
				foreach (var e in All (child))
					yield return e;
		}
	}
}
