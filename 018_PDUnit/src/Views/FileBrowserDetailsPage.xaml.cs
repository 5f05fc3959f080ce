/*
 * Shows the storage entry bindings of the view model's current folder as a list, lets the user add
 * photos from the camera or the gallery, opens a photo entry in an image page, and deletes entries
 * through a check mode. Entries come from ViewModel.LoadBindings into the page's own collection,
 * which is the binding context, and every change is written back with ViewModel.SaveBindings. The
 * ViewModel setter and the folder-changed event set IsChanged, and OnAppearing then clears and
 * reloads the list. Check mode is shared state: SetCanCheck switches CanCheck on every item and
 * shows or hides the delete and select-all controls.
 */
using PDUnit.DataModel;
using PDUnit.Result;
using PDUnit.ViewModels;
using System;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FileBrowserDetailsPage : ContentPage
    {
        /// <summary>
        /// Backing field for ViewModel; Photo and Gallery read it directly, the other methods go
        /// through the property.
        /// </summary>
        FileBrowserDetailsViewModel viewModel;

        /// <summary>
        /// The page keeps this one object as binding context and refills its Items in place, so the
        /// CollectionChanged subscription made in the constructor stays attached.
        /// </summary>
        readonly StorageEntryBindingCollection _bindings = new StorageEntryBindingCollection();
        public FileBrowserDetailsPage()
        {
            InitializeComponent();
            BindingContext = _bindings;
            _bindings.Items.CollectionChanged += Items_CollectionChanged;
        }

        /// <summary>
        /// Shows the empty label whenever the list has no items, after any add, remove or clear.
        /// </summary>
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                if (_bindings.Items.Count == 0)
                {
                    emptyLabel.IsVisible = true;
                }
                else
                {
                    emptyLabel.IsVisible = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Entering check mode first clears every check mark, so a new selection starts empty; the
        /// delete button appears only when there are items, select-all always. Leaving check mode
        /// hides both controls and turns CanCheck off but leaves IcChecked as it is.
        /// </summary>
        void SetCanCheck(bool value)
        {
            if (value)
            {

                foreach (StorageEntryBinding b in _bindings.Items)
                {
                    b.IcChecked = false;
                    b.CanCheck = value;
                }
                if (_bindings.Items.Count > 0)
                {
                    deleteSelected.IsVisible = true;
                }
                selectAll.IsVisible = true;
            }
            else
            {
                deleteSelected.IsVisible = false;
                foreach (StorageEntryBinding b in _bindings.Items)
                {
                    b.CanCheck = value;
                }
                selectAll.IsVisible = false;
            }
        }

        /// <summary>
        /// Context-menu delete: an item not yet in check mode starts check mode and is then
        /// toggled, so it ends up checked because SetCanCheck has just cleared it. While check mode
        /// is on, this does nothing.
        /// </summary>
        public void OnDelete(object sender, EventArgs e)
        {
            try
            {
                var mi = sender as MenuItem;
                if (mi != null)
                {
                    var binding = mi.CommandParameter as StorageEntryBinding;
                    if (binding != null)
                    {
                        if (!binding.CanCheck)
                        {
                            SetCanCheck(true);
                            binding.IcChecked = !binding.IcChecked;
                        }
                    }
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// With an empty list All returns true, so the button then reads UnselectAll.
        /// </summary>
        private void CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                bool ch = _bindings.Items.All(i => i.IcChecked);
                if (ch)
                {
                    selectAll.Text = Translate.Get("UnselectAll");
                }
                else
                {
                    selectAll.Text = Translate.Get("SelectAll");
                }

            }
            catch
            {

            }
        }

        /// <summary>
        /// Back first leaves check mode; otherwise, inside a FileBrowserTabbedPage, it selects the
        /// first tab and consumes the press. Setting null first makes the assignment of the first
        /// child a change even when it is already selected.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (_bindings.Items.Any(i => i.CanCheck))
            {
                SetCanCheck(false);
                return true;
            }
            else
            {
                var mp = Parent as FileBrowserTabbedPage;
                if (mp != null)
                {
                    mp.SelectedItem = null;
                    mp.SelectedItem = mp.Children.FirstOrDefault();
                    return true;
                }
            }

            base.OnBackButtonPressed();
            return false;
        }

        /// <summary>
        /// ToArray takes a snapshot, so removing items does not alter the sequence being walked;
        /// with nothing checked the method returns before asking. Save errors are shown with
        /// OutError, errors from the question with OutErrorAsync.
        /// </summary>
        private async void DeleteSelected_Clicked(object sender, EventArgs e)
        {
            try
            {
                var rem = _bindings.Items.Where(i => i.CanCheck == true && i.IcChecked == true).ToArray();
                if (rem.Length == 0)
                    return;

                if (await this.AskUser(Translate.Get("AreYouSure")))
                {
                    try
                    {
                        foreach (var a in rem)
                        {
                            _bindings.Items.Remove(a);
                        }
                        // The whole remaining collection is saved, not only the removals.
                        await ViewModel.SaveBindings(_bindings);
                        SetCanCheck(false);
                    }
                    catch(Exception err)
                    {
                        this.OutError(err);
                    }
                }
            }
            catch (Exception err)
            {
                await this.OutErrorAsync(err);
            }
        }

        public void Delete_Clicked(object sender, EventArgs e)
        {
            try
            {
                SetCanCheck(true);
            }
            catch (Exception err)
            {
                this.OutError(err);
            }
        }

        /// <summary>
        /// The item is compared with the translated text, so only the localized Delete entry starts
        /// check mode.
        /// </summary>
        private void Popup_OnItemSelected(string item)
        {
            try
            {
                if (item == Translate.Get("Delete"))
                {
                    SetCanCheck(true);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Example: A checked, B unchecked, both checkable: All is false, valueToSet is true and B
        /// gets checked; pressed again, all are checked, valueToSet is false and both are cleared.
        /// If any item has CanCheck false, All stays false, so the button can only check.
        /// </summary>
        private void All_Clicked(object sender, EventArgs e)
        {
            bool valueToSet = !_bindings.Items.All(i => i.CanCheck == true && i.IcChecked == true);
            foreach (var b in _bindings.Items.Where(i => i.CanCheck == true && i.IcChecked != valueToSet).ToArray())
            {
                b.IcChecked = valueToSet;
            }
        }

        /// <summary>
        /// True between OnAppearing and OnDisappearing.
        /// </summary>
        public bool IsLoaded { get; private set; }

        /// <summary>
        /// Set when the list must be reloaded at the next appearance; cleared after each load
        /// attempt.
        /// </summary>
        public bool IsChanged { get; private set; }

        /// <summary>
        /// The value must not be null, since the setter subscribes to its CurrentFolderChanged
        /// event; it also empties the list and flags a reload.
        /// </summary>
        internal FileBrowserDetailsViewModel ViewModel
        {
            get
            {
                return viewModel;
            }
            set
            {
                viewModel = value;
                viewModel.CurrentFolderChanged += ViewModel_CurrentFolderChanged;
                Clear();
                IsChanged = true;
            }
        }

        private void ViewModel_CurrentFolderChanged(object sender, EventArgs e)
        {
            IsChanged = true;
        }

        /// <summary>
        /// Reloads only when flagged, so coming back to the page without a folder change keeps the
        /// current list.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsLoaded = true;
            if (IsChanged)
            {
                Clear();
                Load();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            IsLoaded = false;
        }

        public void Clear()
        {
            _bindings.Items.Clear();
        }

        /// <summary>
        /// Being async void, callers cannot await it; load errors are swallowed, and the finally
        /// clears IsChanged even on failure, so no reload is tried until the next change.
        /// </summary>
        public async void Load()
        {
            try
            {
                var bindings = await ViewModel.LoadBindings();
                Sync(bindings);
            }
            catch
            {
            }
            finally
            {
                IsChanged = false;
            }
        }

        /// <summary>
        /// Copies entries one by one into the existing collection, raising CollectionChanged for
        /// the clear and for each add.
        /// </summary>
        private void Sync(StorageEntryBindingCollection bindings)
        {
            try
            {
                _bindings.Items.Clear();
                foreach (var b in bindings.Items)
                {
                    _bindings.Items.Add(b);
                }
            }
            catch(Exception err)
            {
                this.OutError(err);
            }
        }

        /// <summary>
        /// In check mode a tap toggles the item's mark; otherwise a Photo entry opens ImagePage
        /// modally with its Value, the file path, and other types do nothing.
        /// </summary>
        private async void OnSelection(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {

                var binding = e.SelectedItem as StorageEntryBinding;
                if (binding == null)
                    return;

                if (binding.CanCheck)
                {
                    binding.IcChecked = !binding.IcChecked;
                }
                else
                {
                    switch (binding.Type)
                    {
                        case StorageEntryBindingType.Photo:
                            await this.Navigation.PushModalAsync(new ImagePage(binding.Value));
                            break;
                    }
                }
            }
            catch (Exception err)
            {
                this.OutError(err);
            }
            finally
            {
                // Resetting the selection lets the same row be tapped again.
                bindingList.SelectedItem = null;
            }
        }

        /// <summary>
        /// Takes a picture with the rear camera at quality 30, saved to the album with cropping
        /// allowed. A cancelled capture gives a null file and adds nothing; otherwise the entry is
        /// added, the collection saved and the new path scanned through FileService.
        /// </summary>
        private async void Photo(object sender, EventArgs args)
        {
            try
            {
                this.Animate(photo, "photo");

                try
                {
                    // Switched off while the camera is open and back on in the finally, even when
                    // taking or saving fails.
                    CloseManager.SetNoHistoryEnabled(false);
                    var CrossMedia = Plugin.Media.CrossMedia.Current;
                    var file = await CrossMedia.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                    {
                        DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear,
                        CompressionQuality = 30,
                        SaveToAlbum = true,
                        AllowCropping = true
                    });

                    if (file != null)
                    {
                        StorageEntryBinding b = new StorageEntryBinding()
                        {
                            Type = StorageEntryBindingType.Photo,
                            Value = file.Path
                        };
                        _bindings.Items.Add(b);
                        await viewModel.SaveBindings(_bindings);
                        await FileService.FileScanAsync(new[]
                        {
                            file.Path
                        });
                    }
                }
                finally
                {
                    CloseManager.SetNoHistoryEnabled(true);
                }
            }
            catch (Exception err)
            {
                await this.OutErrorAsync(err);
            }
        }

        /// <summary>
        /// Same flow as Photo, but the file is an existing image picked from the gallery.
        /// </summary>
        private async void Gallery(object sender, EventArgs args)
        {
            try
            {
                this.Animate(gallery, "gallery");

                try
                {
                    CloseManager.SetNoHistoryEnabled(false);
                    var file = await Plugin.Media.CrossMedia.Current.PickPhotoAsync();
                    if (file != null)
                    {
                        StorageEntryBinding b = new StorageEntryBinding()
                        {
                            Type = StorageEntryBindingType.Photo,
                            Value = file.Path
                        };
                        _bindings.Items.Add(b);
                        await viewModel.SaveBindings(_bindings);
                        await FileService.FileScanAsync(new[]
                        {
                            file.Path
                        });
                    }
                }
                finally
                {
                    CloseManager.SetNoHistoryEnabled(true);
                }
            }
            catch (Exception err)
            {
                await this.OutErrorAsync(err);
            }
        }
    }
}
