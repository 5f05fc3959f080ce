/*
 * Shows a tree of data-structure nodes one level at a time through DataStructurePageViewModel.
 * When the page appears, it sends the user to the login page if there is no user; otherwise it
 * initializes the view model once. Picking a node that cannot expand but has datasources opens a
 * SchematicPage. Any other picked node becomes the current level. Both descending and the back
 * button keep the settings' SchematicCallerNodeId set to the current level's node id.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JalvaRel.Vibration.Client.ViewModels;
using netExtensionLib;

namespace JalvaRel.Vibration.Client.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataStructurePage : ContentPage
    {
        public DataStructurePage()
        {
            InitializeComponent();
        }

        public DataStructurePage(ApiControllerContext context)
        {
            InitializeComponent();

            BindingContext = ViewModel = new DataStructurePageViewModel(context);
        }

        public DataStructurePageViewModel ViewModel { get; }

        protected override async void OnAppearing()
        {
            try
            {
                if (ApiController.Current.UserOrDefault().IsEmpty)
                {
                    await Navigation.PushAsync(new LoginPage());
                    return;
                }

                // Skipping Init once initialized keeps the current level when returning from
                // SchematicPage or LoginPage.
                if (!ViewModel.IsInitialized)
                    await ViewModel.Init();

                base.OnAppearing();
            }
            catch (Exception exc)
            {
                await this.OutErrorAsync(exc);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the press, so from three levels deep two presses reach the
            // root and a third leaves the page.
            if(ViewModel.CurrentLevelRoot?.Parent != null)
            {
                ViewModel.CurrentLevelRoot = ViewModel.CurrentLevelRoot.Parent;

                ApiController.Current.Settings.SchematicCallerNodeId = ViewModel.CurrentLevelRoot.Node.Id;
                return true;
            }

            ApiController.Current.Settings.SchematicCallerNodeId = null;
            base.OnBackButtonPressed();
            return false;
        }

        private async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (e.SelectedItem is DataStructureNode node)
                {
                    if (!node.CanExpand && node.Node.Datasources.Count > 0)
                    {
                        ApiController.Current.Settings.SchematicCallerNodeId = ViewModel.CurrentLevelRoot.Node.Id;

                        // Clearing the selection raises ItemSelected again with null, which the
                        // type check ignores, and lets the same row be picked again later.
                        list.SelectedItem = null;
                        await Navigation.PushAsync(new SchematicPage(node, ViewModel.Context));
                        return;
                    }

                    ViewModel.CurrentLevelRoot = node;
                }
            }
            catch (Exception exc)
            {
                await this.OutErrorAsync(exc);
            }
        }
    }
}
