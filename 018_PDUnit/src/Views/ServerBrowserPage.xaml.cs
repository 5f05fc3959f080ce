/*
 * A page for browsing a remote file server, built on ServerBrowserViewModel, which serves as both
 * the binding context and the source of every server call. The constructor starts Load, which
 * pings the server and lists the root entries, or closes the page when the ping fails. Tapping a
 * folder opens it, tapping a file opens it in a new page, and the back button climbs to the parent
 * folder. Delete and Download act on the checked entries through the selection helper, and a
 * download is unpacked into the temporary folder and handed to an open FileBrowserTabbedPage.
 * SaveHere_Clicked uploads the local entries given to the constructor, and commentPopup is shown
 * during each transfer.
 */
using PDUnit.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServerBrowserPage : ContentPage
    {
        readonly ServerBrowserViewModel viewModel;
        /// <summary>
        /// The local entries passed on to viewModel.Upload, together with _localRoot, when the user
        /// saves here.
        /// </summary>
        readonly List<DataModel.StorageEntry> _uploadList;
        readonly DataModel.StorageEntry _localRoot;
        readonly SelectionHelper<DataModel.StorageEntry> _selection;
        public CommentPopup commentPopup;

        public ServerBrowserPage(DataModel.StorageEntry localRoot, List<DataModel.StorageEntry> uploadList, 
            bool canUpload = true)
        {
            _localRoot = localRoot;
            _uploadList = uploadList;

            InitializeComponent();

            // The popup is bound to viewModel and shown only while a download or upload runs, and
            // it is hidden again in each finally block.
            commentPopup = new CommentPopup(this, p => new ServerBrowserPageUpoladView(p)) { ContentHeightRequest = .8 };

            if(!canUpload)
            {
                // Without the saveData control the user has no way to start an upload from this
                // page.
                saveData.IsVisible = false;
            }

            BindingContext = viewModel = new ServerBrowserViewModel(AppSettings.Default.FileServer); ;

            // The helper receives the item list, the property names used for checking
            // ("IcChecked", "CanCheck") and the two selection controls; its Show method later runs
            // Delete or Download as a callback.
            _selection = new SelectionHelper<DataModel.StorageEntry>
                (viewModel.Items, "IcChecked", "CanCheck", selectAll, selectionButton);

            // Load is async void, so the constructor returns at once and the page appears while
            // the listing is still loading.
            Load();
        }

        protected override void OnAppearing()
        {
            commentPopup.Init();

            base.OnAppearing();
        }

        private async void Delete_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Delete is not called here directly; it is handed to the selection helper as the
                // action behind the title.
                _selection.Show(Translate.Get(nameof(Delete)), Delete);
            }
            catch(Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        async void Delete()
        {
            try
            {
                // The query is lazy, so Any and DeleteAsync both read the current check marks;
                // with two of five items checked, only those two are deleted.
                var objects = viewModel.Items.Where(i => i.IcChecked);
                
                if(objects.Any())
                {
                    await viewModel.DeleteAsync(objects);
                }
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        private async void Download_Clicked(object sender, EventArgs e)
        {
            try
            {
                _selection.Show(Translate.Get(nameof(Download)), Download);
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        async void Download()
        {
            try
            {
                var objects = viewModel.Items.Where(i => i.IcChecked);

                if (objects.Any())
                {
                    commentPopup.BindAndShow(viewModel);

                    // An empty or null path means there is nothing to unpack, and the popup is
                    // still hidden by the finally block.
                    string path = await viewModel.DownloadAsync(objects);

                    if(string.IsNullOrEmpty(path))
                    {
                        return;
                    }

                    if(await ZipTools.ExtractAsync(path, DataModel.FileService.TempPath, true))
                    {
                        // The archive is deleted only after a successful extraction, so a failed
                        // extraction leaves it in place.
                        File.Delete(path);

                        // Without a FileBrowserTabbedPage on the stack, the files stay extracted
                        // but this page remains open.
                        var pdFileBrowser = Navigation.NavigationStack.OfType<FileBrowserTabbedPage>().FirstOrDefault();

                        if(pdFileBrowser != null)
                        {
                            // The result holds no device action; the caller gets only the file
                            // list in Extras.
                            var result = new ActionFileResult(new DeviceAction(null, DeviceActionType.None))
                            {
                                Extras = new List<string>()
                            };

                            // EnumerateFiles lists only the top level of TempPath, so files in
                            // subfolders are left out.
                            foreach (var fileName in Directory.EnumerateFiles(DataModel.FileService.TempPath))
                            {
                                result.Extras.Add(fileName);
                            }

                            pdFileBrowser.Browser.ActionResult = result;

                            await Navigation.PopAsync();
                        }
                    }
                }                
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
            finally
            {
                commentPopup.HidePopup();
            }
        }

        /// <summary>
        /// Turns a failed ping into false after showing the error, so Load can decide whether to
        /// close the page.
        /// </summary>
        async System.Threading.Tasks.Task<bool> IsConnected()
        {
            try
            {
                await viewModel.PingAsync();
                return true;
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
                return false;
            }
        }

        async void Load()
        {
            // Starting at true lets an exception thrown before or during the ping still reach the
            // reset in finally.
            bool isConnected = true;

            try
            {
                viewModel.IsBusy = true;

                isConnected = await IsConnected();
                if (!isConnected)
                {
                    await Navigation.PopAsync();
                    return;
                }

                await viewModel.LoadEntries(viewModel.Root);
            }
            catch (Communication.Data.AuthException ex)
            {
                await this.OutAuthErrorAsync(ex);
                return;
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
                return;
            }
            finally
            {
                // When the ping fails, the page has already been popped, so the busy flag and the
                // selection are not reset.
                if (isConnected)
                {
                    viewModel.IsBusy = false;
                    beowserList.SelectedItem = null;
                }
            }
        }

        public async void SaveHere_Clicked(object sender, EventArgs e)
        {
            try
            {
                viewModel.IsBusy = true;
                // the setting "ask for a comment": the comment goes into the uploaded archives
                if (AppSettings.Default.PopupCommentBox)
                    viewModel.Comment = await DisplayPromptAsync(Translate.Get(nameof(AppSettings.PopupCommentBox)), null, Translate.Get("Ok"), Translate.Get("Cancel"));
                // The popup is shown after the comment prompt, so the prompt is not covered by it.
                commentPopup.BindAndShow(viewModel);

                await viewModel.Upload(_localRoot, _uploadList);

                // After an aborted upload the page stays open, so the user can try again.
                if(!viewModel.IsUploadAborted)
                {
                    await Navigation.PopAsync();
                }
            }
            catch(Communication.Data.AuthException ex)
            {
                await this.OutAuthErrorAsync(ex);
                return;
            }
            catch(Exception ex)
            {
                await this.OutErrorAsync(ex);
                return;
            }
            finally
            {
                viewModel.IsBusy = false;
                commentPopup.HidePopup();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                // At the top folder (no Parent) the default back handling runs. Otherwise the
                // parent folder is loaded and true is returned so the page stays open.
                if (viewModel.SelectedEntry?.Parent == null)
                {
                    // Returning false lets the platform carry out its normal back navigation.
                    base.OnBackButtonPressed();
                    return false;
                }

                Back();

                return true;
            }
            catch
            {
                // If anything fails, the default back handling is used, so the user is never stuck
                // on the page.
                return false;
            }
        }

        private async void Back()
        {
            try
            {
                // Back is async void, so its errors are reported here and never reach the catch in
                // OnBackButtonPressed.
                await viewModel.LoadEntries(viewModel.SelectedEntry?.Parent);
            }
            catch (Communication.Data.AuthException ex)
            {
                await this.OutAuthErrorAsync(ex);
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        private async void OnSelection(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                try
                {
                    viewModel.IsBusy = true;

                    var entry = e.SelectedItem as DataModel.StorageEntry;
                    // Clearing SelectedItem in finally raises this handler again with null, and
                    // this check ends that second call at once.
                    if (entry == null)
                    {
                        return;
                    }

                    // A checkable entry is only toggled and never opened, so check mode takes
                    // priority over navigation.
                    if (entry.CanCheck)
                    {
                        entry.IcChecked = !entry.IcChecked;
                        return;
                    }

                    // Entry types other than Folder and File are ignored.
                    switch (entry.Type)
                    {
                        case DataModel.StorageEntryType.Folder:
                            {
                                viewModel.IsBusy = true;

                                await viewModel.LoadEntries(entry);
                            }
                            break;
                        case DataModel.StorageEntryType.File:
                            {
                                var file = await viewModel.GetRemoteFile(entry.Path);
                                await Navigation.PushAsync(new TabbedPrpdPage(file));
                            }
                            break;
                    }
                }
                catch (Communication.Data.AuthException ex)
                {
                    await this.OutAuthErrorAsync(ex);
                    return;
                }
                catch (Exception ex)
                {
                    await this.OutErrorAsync(ex);
                    return;
                }
            }
            finally
            {
                // The outer finally runs even after the early returns; clearing the selection lets
                // the same row be tapped again.
                viewModel.IsBusy = false;
                beowserList.SelectedItem = null;
            }
        }
    }
}
