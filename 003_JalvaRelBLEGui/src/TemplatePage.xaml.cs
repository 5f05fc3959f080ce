/*
 * Page for editing signal-group templates in one of two modes set at construction. In create mode
 * the user picks any template; the page clones it, proposes a free name, and Save adds the clone
 * to TemplatesOverride. In edit mode the picker lists only TemplatesOverride. Save swaps the
 * original for the edited clone and carries a rename over to devices that use it, and Delete
 * removes it after confirmation. The picker handlers set _selectedBase and _selectedClone, which
 * Save and Delete then rely on. Changes are saved through BleService, and MainPage.ResetDeviceList
 * is set.
 */
using JalvaRel.BLE.Mapping;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalvaRel.BLE.Gui
{
    public partial class TemplatePage : ContentPage
    {
        /// <summary>
        /// Clone of the picked template that templateView shows and Save stores, so edits do not
        /// touch the picked template until Save.
        /// </summary>
        private SignalGroup _selectedClone;
        /// <summary>
        /// Template picked in edit mode, the one Save and Delete remove; it stays null in create
        /// mode, so Delete then returns early.
        /// </summary>
        private SignalGroup _selectedBase;
        private readonly bool _createNew;
        public TemplatePage(bool createNew)
        {
            _createNew = createNew;
            InitializeComponent();
            // Each handler is attached before ResetTemplateList selects the first entry, so that
            // selection fires the handler and fills the view at once.
            if (_createNew)
            {
                newGrid.IsVisible = true;
                oldGrid.IsVisible = false;
                newTypePicker.SelectedIndexChanged += NewTypePicker_SelectedIndexChanged;
                ResetTemplateList(newTypePicker, BleService.Instance.AllTempales, true);
            }
            else
            {
                newGrid.IsVisible = false;
                oldGrid.IsVisible = true;
                oldTypePicker.SelectedIndexChanged += OldTypePicker_SelectedIndexChanged;
                ResetTemplateList(oldTypePicker, BleService.Instance.TemplatesOverride.Items, true);
            }
        }

        private async void OldTypePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (oldTypePicker.SelectedIndex >= 0)
                {
                    var name = oldTypePicker.Items[oldTypePicker.SelectedIndex];
                    oldNameBox.Text = name;

                    var oldTemplate = BleService.Instance.AllTempales.FirstOrDefault(t => t.Name == name);
                    if (oldTemplate != null)
                    {
                        _selectedBase = oldTemplate;
                        _selectedClone = oldTemplate.Clone();
                        // AddThresholds is called on the clone's signals, not on the original
                        // template's.
                        foreach (Mapping.Signal item in _selectedClone.Items)
                            item.AddThresholds();
                        if (_selectedClone != null) templateView.ItemsSource = _selectedClone.Items;
                    }
                }
            }
            catch(Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
        }

        /// <summary>
        /// Refills the picker with template names sorted by name. It tries to keep the previously
        /// selected name; a non-empty selection argument overrides it. If that name is gone or
        /// nothing was selected, index 0 is chosen when selectFirst is true. Example: old selection
        /// "B", new list A, C gives index 0, "A".
        /// </summary>
        private static void ResetTemplateList(Picker picker, IEnumerable<SignalGroup> items, bool selectFirst, string selection = null)
        {
            string sel = null;
            if (picker.SelectedIndex >= 0)
                sel = picker.Items[picker.SelectedIndex];
            picker.Items.Clear();
            foreach (var item in items.OrderBy(i => i.Name))
            {
                picker.Items.Add(item.Name);
            }
            if (!string.IsNullOrEmpty(selection)) sel = selection;
            if (!string.IsNullOrEmpty(sel))
            {
                var idx = picker.Items.IndexOf(sel);
                if (idx >= 0)
                    picker.SelectedIndex = idx;
                else if (selectFirst)
                    picker.SelectedIndex = 0;
            }
            else if (selectFirst) picker.SelectedIndex = 0;
        }

        private async void Delete_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (_selectedBase == null) return;
                await Delete();
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
        }

        /// <summary>
        /// Asks for confirmation through Clear. On yes it removes and saves, clears the view,
        /// reloads the picker and closes the page once no overrides remain. Returns the user's
        /// answer.
        /// </summary>
        private async Task<bool> Delete()
        {
            var res = await Clear();
            if (res)
            {
                if (_selectedBase != null) BleService.Instance.TemplatesOverride.Items.Remove(_selectedBase);
                BleService.Instance.SaveTemplatesOverride();
                _selectedBase = null;
                templateView.ItemsSource = null;
                ResetTemplateList(oldTypePicker, BleService.Instance.TemplatesOverride.Items, true);
                MainPage.ResetDeviceList = true;
                if (BleService.Instance.TemplatesOverride.Items.Count == 0)
                    await Navigation.PopModalAsync();
            }
            return res;
        }

        /// <summary>
        /// Only shows the yes/no question built from _selectedBase.Name and returns the answer; it
        /// removes nothing itself.
        /// </summary>
        private async Task<bool> Clear()
        {
            var res = await Application.Current.MainPage.DisplayAlert(Translate.Get("Question"), Translate.Get("DeleteTemplateQuestion") + "'" + _selectedBase.Name + "'?", Translate.Get("Yes"), Translate.Get("No"));
            return res;
        }

        private async void Save_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (_selectedClone == null) return;
                if (_createNew)
                {
                    var name = newNameBox.Text;
                    // Uniqueness is checked against all templates, not only the overrides.
                    if (BleService.Instance.AllTempales.Any(i => i.Name == name))
                    {
                        await DisplayAlert(Translate.Get("Error"), Translate.Get("TemplateNameExists"), Translate.Get("Ok"));
                        return;
                    }
                    _selectedClone.Name = name;
                    BleService.Instance.TemplatesOverride.Items.Add(_selectedClone);
                    BleService.Instance.SaveTemplatesOverride();
                    // The create path returns here, so it does not set MainPage.ResetDeviceList.
                    await Navigation.PopModalAsync();
                    return;
                }
                else
                {
                    var name = oldNameBox.Text;
                    // The unchanged name is allowed, because otherwise the base template itself
                    // would match and block the save.
                    if (name != _selectedBase.Name && BleService.Instance.AllTempales.Any(i => i.Name == name))
                    {
                        await DisplayAlert(Translate.Get("Error"), Translate.Get("TemplateNameExists"), Translate.Get("Ok"));
                        return;
                    }
                    _selectedClone.Name = name;
                    // Adding the clone and removing the base replaces the edited template in the
                    // override list.
                    BleService.Instance.TemplatesOverride.Items.Add(_selectedClone);
                    BleService.Instance.TemplatesOverride.Items.Remove(_selectedBase);
                    BleService.Instance.SaveTemplatesOverride();
                    // On a rename, devices whose template carries the old name get the new name,
                    // then the devices are saved. Without this they would keep pointing at a name
                    // that no longer exists.
                    if (name != _selectedBase.Name)
                    {
                        // ToArray takes a snapshot before names are changed inside the loop.
                        foreach (var device in BleService.Instance.Devices.Where(d => d.Template != null && d.Template.Name == _selectedBase.Name).ToArray())
                            device.Template.Name = name;
                        BleService.Instance.SaveDevices();
                    }
                }
                MainPage.ResetDeviceList = true;
                await Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
        }

        private async void NewTypePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (newTypePicker.SelectedIndex >= 0)
                {
                    var oldName = newTypePicker.Items[newTypePicker.SelectedIndex];
                    var name = oldName;
                    // Looks for a free name by appending " #1" up to " #255" and stops at the
                    // first unused one. Example: picking "Pump" while "Pump #1" exists gives "Pump
                    // #2". If every suffix is taken, the loop ends at " #255".
                    for (var i = 1; i<256; i++)
                    {
                        name = oldName + " #" + i;
                        if (!BleService.Instance.AllTempales.Any(t => t.Name == name)) break;
                    }
                    
                    newNameBox.Text = name;

                    // The template is looked up by the picked name, not by the generated one.
                    var oldTemplate = BleService.Instance.AllTempales.FirstOrDefault(t => t.Name == oldName);
                    if (oldTemplate != null)
                    {
                        _selectedClone = oldTemplate.Clone();
                        foreach (Mapping.Signal item in _selectedClone.Items)
                            item.AddThresholds();
                        if (_selectedClone != null) templateView.ItemsSource = _selectedClone.Items;
                    }
                }
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
        }
    }
}
