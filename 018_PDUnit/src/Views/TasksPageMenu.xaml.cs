/*
 * Builds the side menu for the task list screen, plus two small helpers: a converter that turns an
 * integer task state into a colour, and one shared holder for a long-press command. The menu shows
 * a fixed list of entries, each pairing a translated label with a handler. Picking an entry closes
 * the master-detail flyout, runs that entry's handler and then clears the selection. Each handler
 * forwards the call to the TasksPage in the view's BindingContext.
 */
using System;

using Xamarin.Forms;
using PDUnit.Communication;
using Newtonsoft.Json;
using PDUnit.DataModel;

using RALVETRA.XamForms.Popup;


using System.Globalization;
using Xamarin.Essentials;
using JalvaRel.Data;
using JalvaRel.IO;
using Xamarin.Forms.Xaml;



namespace PDUnit.Views
{
    /// <summary>
    /// Maps state 0 to green and 1 or 2 to red; any other integer, a null or a non-integer value
    /// gives gray.
    /// </summary>
    public class TaskStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int)
            {
                switch ((int)value)
                {
                    case 0: return Color.Green;
                    case 1:
                    case 2: return Color.Red;
                }
            }
            return Color.Gray;
        }
        /// <summary>
        /// Throws, so this converter works only in one-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class TaskCommands
    {
        /// <summary>
        /// A single instance is created when the type is first used; LongPressCommand stays null
        /// until something assigns it.
        /// </summary>
        public static TaskCommands Current { get; } = new TaskCommands();

        public Command<MeasurementTask> LongPressCommand { get; set; }
    }

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TasksPageMenu : ContentView
    {
        public TasksPageMenu()
        {
            InitializeComponent();
            // The array order is the order shown in the menu, and each Handler is the delegate
            // OnSelection invokes for that row.
            listView.ItemsSource = new[]
            {
                new MasterMenuModel() { ListViewText = Translate.Get("GetTaskList") ,Handler = GetTaskList_Clicked},
                new MasterMenuModel() { ListViewText = Translate.Get("TaskProvider") ,Handler = TaskProvider_Clicked},
                new MasterMenuModel() { ListViewText = Translate.Get("ProviderSettings") ,Handler = ProviderSettings_Clicked},
                new MasterMenuModel() { ListViewText = Translate.Get("UploadFinished") ,Handler = UploadFinished_Clicked},
                new MasterMenuModel() { ListViewText = Translate.Get("UploadSingleTestPoint") ,Handler = UploadFinishedOne_Clicked},
                new MasterMenuModel() { ListViewText = Translate.Get("DeleteSelected") ,Handler = DeleteSelectedMenu_Clicked},
                new MasterMenuModel() { ListViewText = Translate.Get("DeleteAll") ,Handler = Delete_Clicked},
                new MasterMenuModel() { ListViewText = Translate.Get("DeleteLinkedDatasets") ,Handler = DeleteLinked_Clicked},
                new MasterMenuModel() { ListViewText = Translate.Get("RestoreTasks") ,Handler = RestoreBaclup_Clicked}
            };


        }

        void OnSelection(object sender, SelectedItemChangedEventArgs e)
        {
            // An exception from a handler is caught and dropped here, and the finally block still
            // clears the selection.
            try
            {
                var item = e.SelectedItem as MasterMenuModel;
                // Clearing SelectedItem in the finally block raises this event again with a null
                // item, which returns here.
                if (item == null)
                    return;

                // The flyout is closed before the handler runs.
                Hide();

                // The handler gets the list view as sender and the selection event args as its
                // EventArgs.
                item.Handler?.Invoke(sender, e);
                return;
            }
            catch
            {
            }
            finally
            {
                // Resetting the selection lets the same entry be picked again later.
                listView.SelectedItem = null;
            }
        }

        /// <summary>
        /// Resolved on each call; if BindingContext is not a TasksPage, every forwarding handler
        /// below does nothing.
        /// </summary>
        private TasksPage TasksPage => BindingContext as TasksPage;

        private void Hide()
        {
            // Only a MasterDetailPage main page is closed; any other main page is left as it is.
            if (Application.Current is App app && 
                app.MainPage is MasterDetailPage masterDetailPage)
                masterDetailPage.IsPresented = false;
        }

        void GetTaskList_Clicked(object sender, EventArgs e)
        {
            TasksPage?.GetTaskList_Clicked(sender, e);
        }

        void TaskProvider_Clicked(object sender, EventArgs e)
        {
            TasksPage?.TaskProvider_Clicked(sender, e);
        }

        void ProviderSettings_Clicked(object sender, EventArgs e)
        {
            TasksPage?.ProviderSettings_Clicked(sender, e);
        }

        void UploadFinished_Clicked(object sender, EventArgs e)
        {
            TasksPage?.UploadFinished_Clicked(sender, e);
        }

        void UploadFinishedOne_Clicked(object sender, EventArgs e)
        {
            TasksPage?.UploadFinishedOne_Clicked(sender, e);
        }

        void DeleteSelectedMenu_Clicked(object sender, EventArgs e)
        {
            TasksPage?.DeleteSelectedMenu_Clicked(sender, e);
        }

        void Delete_Clicked(object sender, EventArgs e)
        {
            TasksPage?.Delete_Clicked(sender, e);
        }

        void DeleteLinked_Clicked(object sender, EventArgs e)
        {
            TasksPage?.DeleteLinked_Clicked(sender, e);
        }

        internal void RestoreBaclup_Clicked(object state, EventArgs e)
        {
            TasksPage?.RestoreBaclup_Clicked(state, e);
        }
    }
}
