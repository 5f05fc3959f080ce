using System;
using Xamarin.Forms;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// The main page's menu entries to the template editor: copy a template into a new one, or
    /// edit the user's own templates.
    /// </summary>
    public partial class MainPage
    {
        private async void addTemplate_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new TemplatePage(true));
            }
            catch (Exception ex)
            {
                await this.OutError(ex);
            }
        }

        private async void editTemplate_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new TemplatePage(false));
            }
            catch (Exception ex)
            {
                await this.OutError(ex);
            }
        }
    }
}
