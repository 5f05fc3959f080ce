// Part of the Android host stand-in: what the screen would show, as text. The visible page is followed from the
// top activity's Xamarin.Forms application (modal pages, navigation, tabs, flyout, shell); the page's title,
// toolbar items (an icon-only one by its icon file) and the labels, buttons, entries, switches, cells and list
// items under it are listed in order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using XApplication = Xamarin.Forms.Application;

namespace AndroidHost
{
	sealed class PageText
	{
		readonly TextWriter output;

		public PageText (TextWriter output)
		{
			this.output = output;
		}

		/// <summary>The page on screen, or null when the top activity shows no Xamarin.Forms page.</summary>
		public static Page VisiblePage ()
		{
			var page = XApplication.Current?.MainPage;
			if (page == null)
				return null;
			var modal = page.Navigation.ModalStack.LastOrDefault ();
			return Follow (modal ?? page);
		}

		static Page Follow (Page page)
		{
			switch (page) {
			case Shell shell:
				return shell.CurrentPage == null ? shell : Follow (shell.CurrentPage);
			case NavigationPage navigation:
				return navigation.CurrentPage == null ? navigation : Follow (navigation.CurrentPage);
			case FlyoutPage flyout:
				return flyout.IsPresented ? flyout : Follow (flyout.Detail);
			case TabbedPage tabbed:
				return tabbed;
			case CarouselPage carousel:
				return carousel.CurrentPage == null ? carousel : Follow (carousel.CurrentPage);
			default:
				return page;
			}
		}

		public void Print ()
		{
			foreach (var dialog in Forms.Dialogs.ToArray ())
				output.WriteLine ($"[dialog] {dialog.Title} {dialog.Message} [{string.Join (" | ", dialog.Buttons)}]{(dialog.IsPrompt ? " (type prompt TEXT)" : "")}");
			foreach (var dialog in AlertDialog.Showing.ToArray ())
				output.WriteLine ($"[dialog] {dialog.Title} {dialog.Message} [{string.Join (" | ", dialog.Buttons)}]");
			var top = ActivityManager.Top;
			var page = VisiblePage ();
			if (page == null || !(top is Xamarin.Forms.Platform.Android.FormsAppCompatActivity || top is Xamarin.Forms.Platform.Android.FormsApplicationActivity)) {
				output.WriteLine ($"== activity {top?.GetType ().Name ?? "(none)"}");
				output.WriteLine ();
				output.Flush ();
				return;
			}
			output.WriteLine ($"== {TitleOf (page)} ({page.GetType ().Name})");
			foreach (var line in Lines (page))
				output.WriteLine ("  " + line);
			output.WriteLine ();
			output.Flush ();
		}

		static string TitleOf (Page page)
		{
			for (Element e = page; e != null; e = e.Parent)
				if (e is Page p && !string.IsNullOrEmpty (p.Title))
					return p.Title;
			return "";
		}

		/// <summary>The toolbar items of the page (of a tabbed page's current tab) and of the pages that hold it.</summary>
		public static IEnumerable<ToolbarItem> ToolbarItems (Page page)
		{
			for (Element e = page is TabbedPage tabbed && tabbed.CurrentPage != null ? Follow (tabbed.CurrentPage) : page; e != null; e = e.Parent)
				if (e is Page p)
					foreach (var item in p.ToolbarItems)
						yield return item;
		}

		/// <summary>A toolbar item's text, or its icon file when it shows only an icon.</summary>
		public static string ToolbarName (ToolbarItem item) => string.IsNullOrEmpty (item.Text) ? (item.IconImageSource as FileImageSource)?.File : item.Text;

		static IEnumerable<string> Lines (Page page)
		{
			foreach (var item in ToolbarItems (page))
				yield return $"[toolbar] {ToolbarName (item)}";
			foreach (var line in PageLines (page))
				yield return line;
		}

		static IEnumerable<string> PageLines (Page page)
		{
			switch (page) {
			case TabbedPage tabbed:
				foreach (var child in tabbed.Children)
					yield return $"[tab{(child == tabbed.CurrentPage ? "*" : "")}] {child.Title}";
				if (tabbed.CurrentPage != null)
					foreach (var line in PageLines (Follow (tabbed.CurrentPage)))
						yield return line;
				break;
			case FlyoutPage flyout:
				foreach (var line in PageLines (flyout.Flyout))
					yield return line;
				break;
			case ContentPage content:
				foreach (var line in ViewLines (content.Content))
					yield return line;
				break;
			}
		}

		static IEnumerable<string> ViewLines (Element element)
		{
			if (element == null || element is VisualElement v && !v.IsVisible)
				yield break;
			if (TapName (element) is string tapName)
				yield return $"[tap] {tapName}";
			switch (element) {
			case Label label:
				var text = label.FormattedText?.ToString () ?? label.Text;
				if (!string.IsNullOrWhiteSpace (text))
					yield return text;
				yield break;
			case Button button:
				yield return $"[button] {button.Text}";
				yield break;
			case ImageButton imageButton:
				yield return $"[button] {imageButton.AutomationId ?? "(image)"}";
				yield break;
			case Entry entry:
				yield return $"[entry {entry.Placeholder ?? entry.AutomationId}] {(entry.IsPassword && !string.IsNullOrEmpty (entry.Text) ? "****" : entry.Text)}";
				yield break;
			case Editor editor:
				yield return $"[editor {editor.Placeholder ?? editor.AutomationId}] {editor.Text}";
				yield break;
			case SearchBar search:
				yield return $"[search {search.Placeholder ?? search.AutomationId}] {search.Text}";
				yield break;
			case Switch toggle:
				yield return $"[switch {(toggle.IsToggled ? "on" : "off")}] {toggle.AutomationId}";
				yield break;
			case CheckBox check:
				yield return $"[check {(check.IsChecked ? "x" : " ")}] {check.AutomationId}";
				yield break;
			case Picker picker:
				yield return $"[picker {picker.Title ?? picker.AutomationId}] {(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "")} ({string.Join (" | ", picker.Items)})";
				yield break;
			case Slider slider:
				yield return $"[slider {slider.AutomationId}] {slider.Value}";
				yield break;
			case ListView list:
				int row = 0;
				foreach (var cell in Cells (list)) {
					row++;
					var lines = CellLines (cell, "[item]").DefaultIfEmpty ($"[item] {RowName (row)}");
					foreach (var line in lines)
						yield return line;
				}
				yield break;
			case TableView table:
				foreach (var section in table.Root) {
					if (!string.IsNullOrEmpty (section.Title))
						yield return section.Title;
					foreach (var cell in section)
						foreach (var line in CellLines (cell, "[cell]"))
							yield return line;
				}
				yield break;
			case ItemsView items:
				foreach (var view in ItemViews (items))
					foreach (var line in ViewLines (view).Select ((l, i) => i == 0 ? "[item] " + l : "       " + l))
						yield return line;
				yield break;
			}
			foreach (var child in ((IElementController) element).LogicalChildren)
				foreach (var line in ViewLines (child))
					yield return line;
		}

		/// <summary>The name of a view (not a label) that takes taps by a gesture: its AutomationId, x:Name or image file.</summary>
		public static string TapName (Element element)
		{
			if (!(element is View view) || element is Label || !view.GestureRecognizers.OfType<TapGestureRecognizer> ().Any ())
				return null;
			return view.AutomationId ?? view.StyleId ?? ((view as Image)?.Source as FileImageSource)?.File;
		}

		/// <summary>The name of a list row that shows no text (an image only), by its place.</summary>
		public static string RowName (int row) => $"row {row}";

		/// <summary>The cells of a list view's rows (made from its template as the platform would).</summary>
		public static IEnumerable<Cell> Cells (ListView list)
		{
			var templated = ((ITemplatedItemsView<Cell>) list).TemplatedItems;
			if (list.IsGroupingEnabled) {
				for (int g = 0; g < templated.Count; g++) {
					var group = templated.GetGroup (g);
					if (group.HeaderContent != null)
						yield return group.HeaderContent;
					for (int i = 0; i < group.Count; i++)
						yield return group[i];
				}
			} else {
				for (int i = 0; i < templated.Count; i++)
					yield return templated[i];
			}
		}

		static IEnumerable<string> CellLines (Cell cell, string mark)
		{
			switch (cell) {
			case TextCell text:
				yield return $"{mark} {text.Text}{(string.IsNullOrEmpty (text.Detail) ? "" : " - " + text.Detail)}";
				break;
			case SwitchCell toggle:
				yield return $"{mark} {toggle.Text} [{(toggle.On ? "on" : "off")}]";
				break;
			case EntryCell entry:
				yield return $"{mark} {entry.Label} [entry {entry.Placeholder}] {entry.Text}";
				break;
			case ViewCell view:
				var lines = ViewLines (view.View).ToList ();
				for (int i = 0; i < lines.Count; i++)
					yield return (i == 0 ? mark + " " : new string (' ', mark.Length + 1)) + lines[i];
				break;
			}
		}

		/// <summary>The views of a collection view's items, made from its item template with the item as binding context.</summary>
		public static IEnumerable<(object item, View view)> ItemViewsWithItems (ItemsView items)
		{
			if (!(items.ItemsSource is IEnumerable source))
				yield break;
			foreach (var item in source) {
				var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate (item, items) : items.ItemTemplate;
				View view = template?.CreateContent () as View ?? new Label { Text = item?.ToString () };
				view.BindingContext = item;
				view.Parent = items;
				yield return (item, view);
			}
		}

		static IEnumerable<View> ItemViews (ItemsView items) => ItemViewsWithItems (items).Select (p => p.view);
	}
}
