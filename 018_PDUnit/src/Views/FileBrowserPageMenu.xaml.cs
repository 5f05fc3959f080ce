/*
 * Builds the file browser's side menu. The constructor fills the list view with entries, each
 * pairing a translated label with a handler. Selecting an entry closes the master-detail flyout
 * and then runs that entry's handler. Each handler forwards to the method of the same name on the
 * FileBrowserPage held in BindingContext, so the entries do nothing until that context is set.
 * PopupMenuModel is a plain wrapper around a list of strings.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PDUnit.ViewModels;

namespace PDUnit.Views
{
    /// <summary>
    /// Holds a mutable list of strings; the constructor appends the given items in the order they
    /// were passed, and an empty call leaves the list empty.
    /// </summary>
    class PopupMenuModel
    {
        List<string> _listItems = new List<string>();
        public PopupMenuModel(params string[] items)
        {
            _listItems.AddRange(items);

        }
        public List<string> ListItems
        {
            get { return _listItems; }
            set { _listItems = value; }
        }

    }

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FileBrowserPageMenu : ContentView
    {
        public FileBrowserPageMenu()
        {
            InitializeComponent();

            // The array order here is the display order of the menu; OnSelection calls each
            // Handler with the list view as sender and the selection event args as the EventArgs.
            listView.ItemsSource = new[] {
                    new MasterMenuModel()
                    {
                        ListViewText = Translate.Get("AddFolder"),
                        Handler = Add_Clicked
                    },
                    new MasterMenuModel()
                    {
                        ListViewText = Translate.Get("EditFolder"),
                        Handler = Edit_Clicked
                    },
                    new MasterMenuModel()
                    {
                        ListViewText = Translate.Get("Delete"),
                        Handler = Delete_Clicked
                    },
                    new MasterMenuModel()
                    {
                        ListViewText = Translate.Get("ServerUpload"),
                        Handler = ServerUpload_Clicked
                    },
                    new MasterMenuModel()
                    {
                        ListViewText = Translate.Get("ServerSettings"),
                        Handler = ServerSettings_Clicked
                    },
                    new MasterMenuModel()
                    {
                        ListViewText = Translate.Get("ServerBrowser"),
                        Handler = ServerBrowser_Clicked
                    },
                    new MasterMenuModel()
                    {
                        ListViewText = Translate.Get("Cut"),
                        Handler = Cut_Clicked
                    },
                    new MasterMenuModel()
                    {
                        ListViewText = Translate.Get("Paste"),
                        Handler = Paste_Clicked
                    },
                    new MasterMenuModel()
                    {
                        ListViewText = Translate.Get("Share"),
                        Handler = Share_Clicked
                    },
                };
        }

        void OnSelection(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Clearing the selection in the finally block raises this event again with a null
                // SelectedItem; this check returns early in that case, so no handler runs a second
                // time.
                if (e.SelectedItem is MasterMenuModel item == false)
                    return;

                // Closes the flyout before running the handler. An exception thrown here or inside
                // the handler is swallowed by the empty catch, and the selection is still cleared
                // afterwards.
                Hide();

                item.Handler?.Invoke(sender, e);

            }
            catch
            {
            }
            finally
            {
                // Resetting the selection lets the same entry be chosen again, because the event
                // fires only when the selected item changes.
                listView.SelectedItem = null;
            }
        }


        /// <summary>
        /// Null when BindingContext is unset or is not a FileBrowserPage; the forwarding handlers
        /// below then do nothing because of the null-conditional call.
        /// </summary>
        FileBrowserPage Browser => this.BindingContext as FileBrowserPage;

        /// <summary>
        /// Acts only when the running application is an App whose main page is a MasterDetailPage;
        /// in every other case the call has no effect.
        /// </summary>
        void Hide()
        {
            var app = Xamarin.Forms.Application.Current as App;

            if (app != null && app.MainPage is MasterDetailPage page)
            {
                page.IsPresented = false;
            }
        }

        /// <summary>
        /// This handler and the ones after it pass the original sender and args through unchanged
        /// to the browser page.
        /// </summary>
        void Add_Clicked(object sender, EventArgs e)
        {
            Browser?.Add_Clicked(sender, e);
        }
        void Edit_Clicked(object sender, EventArgs e)
        {
            Browser?.Edit_Clicked(sender, e);
        }
        void Delete_Clicked(object sender, EventArgs e)
        {
            Browser?.Delete_Clicked(sender, e);
        }
        void ServerUpload_Clicked(object sender, EventArgs e)
        {
            Browser?.ServerUpload_Clicked(sender, e);
        }
        void ServerSettings_Clicked(object sender, EventArgs e)
        {
            Browser?.ServerSettings_Clicked(sender, e);
        }
        void ServerBrowser_Clicked(object sender, EventArgs e)
        {
            Browser?.ServerBrowser_Clicked(sender, e);
        }
        void Cut_Clicked(object sender, EventArgs e)
        {
            Browser?.Cut_Clicked(sender, e);
        }
        void Paste_Clicked(object sender, EventArgs e)
        {
            Browser?.Paste_Clicked(sender, e);
        }
        void Share_Clicked(object sender, EventArgs e)
        {
            Browser?.Share_Clicked(sender, e);
        }
    }

    class MasterMenuModel
    {
        public string ListViewText { get; set; }
        public string ListViewIconSource { get; set; }
        /// <summary>
        /// Invoked by OnSelection with the list view as sender and the SelectedItemChangedEventArgs
        /// as args.
        /// </summary>
        public EventHandler Handler { get; set; }

    }
}
