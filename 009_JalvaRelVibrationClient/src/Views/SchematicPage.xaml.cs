/*
 * Shows the schematic for one data-structure node and routes sensor taps on it. The constructor
 * builds the view model and, when the context's task status belongs to this node's folder, marks
 * its completed sensors on the schematic view. Appearing runs the view model's one-time
 * initialization. A selected sensor with one unique tag key goes straight to the context callback;
 * one with several parameters opens a TagPage to choose from. Errors in the async handlers are
 * shown through OutErrorAsync.
 */
using JalvaRel.Vibration.Client.ViewModels;
using JalvaRel.Vibration.Data.Api;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalvaRel.Vibration.Client.Views
{
    /// <summary>
    /// Страница <see cref="VSchematicJson"/>.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchematicPage : ContentPage
    {
        /// <summary>
        /// Модель представления страницы схемы.
        /// </summary>
        public SchematicPageViewModel ViewModel { get; }

        /// <summary>
        /// Пустой конструктор.
        /// </summary>
        public SchematicPage()
        {
            // Only loads the XAML layout; no view model or binding context is set here.
            InitializeComponent();
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="context"></param>
        public SchematicPage(DataStructureNode node, ApiControllerContext context)
        {
            InitializeComponent();

            // The same instance serves as binding context and as ViewModel, so bindings and the
            // handlers below share its state.
            BindingContext = ViewModel = new SchematicPageViewModel(node, context);

            if (context.TaskStatus != null && context.TaskStatus.FolderId == node.Node.Id)
            {
                schematicView.SensorsDone = context.TaskStatus.GetCompletedWithValues();
            }
        }

        /// <summary>
        /// Событие отображения страницы.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                // The flag means Init runs only once, even when the page appears again after
                // returning from a pushed TagPage.
                if (!ViewModel.IsInitialized)
                {
                    await ViewModel.Init();
                }

                // If Init throws, the base call is skipped and the catch shows the error.
                base.OnAppearing();
            }
            catch (Exception exc)
            {
                await this.OutErrorAsync(exc);
            }
        }

        /// <summary>
        /// Событие срабатывает при выборе датчика.
        /// </summary>
        /// <param name="sender">Объект-отправитель.</param>
        /// <param name="e">Аргументы события.</param>
        async void SensorSelected(object sender, VSensorJson e)
        {
            try
            {
                var args = new SensorSelectedEventArgs
                {
                    Node = ViewModel.Node.Node,
                    Context = ViewModel.Context,
                    Sensor = e,
                    Schematic = ViewModel.Schematic
                };

                var unique = args.Node.GetUniqueTagKeys(e.Parameters.Select(p => p.Key)).ToList();
                // A single unique key selects the first parameter and calls back directly; zero
                // unique keys with one parameter matches neither branch, so nothing happens.
                if (unique.Count == 1)
                {
                    args.SelectedParameter = e.Parameters[0].Key;
                    ViewModel.Context?.SensorSelectedCallback.Invoke(args);
                }
                else if (e.Parameters.Count > 1)
                {
                    await Navigation.PushAsync(new TagPage(ViewModel.Context, args));
                }
            }
            catch (Exception exc)
            {
                await this.OutErrorAsync(exc);
            }
        }
    }
}
