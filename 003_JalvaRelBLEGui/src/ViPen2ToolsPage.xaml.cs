/*
 * Code-behind for a page that sends calibration, test, power-off and serial-number commands to a
 * device through the parent view model's Operation method. On appearing, it loads the saved
 * settings, copies the parent's serial into them, binds them, and strips the toolbar down to its
 * first item. Five taps on a control put the stripped items back and save the settings. Each
 * command handler marks the settings busy and disabled, awaits one operation, reports failures
 * through BlePageHelper.OutError, and restores both flags in finally. Settings are saved without
 * waiting when the page disappears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Forms9Patch;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JalvaRel.BLE.Gui.ViewModels;

namespace JalvaRel.BLE.Gui
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViPen2ToolsPage : ContentPage
    {
        /// <summary>
        /// With this constructor ParentViewModel is never assigned, and OnAppearing and every
        /// command handler read it.
        /// </summary>
        public ViPen2ToolsPage()
        {
            InitializeComponent();
        }

        public ViPen2ToolsPage(ViPen2ViewModel viewModel)
        {
            InitializeComponent();
            ParentViewModel = viewModel;
        }


        /// <summary>
        /// Holds the toolbar items taken off in OnAppearing, in page order, until Control_Tapped
        /// adds them back.
        /// </summary>
        List<ToolbarItem> RemovedItems { get; } = new List<ToolbarItem>();
        public ViPen2ViewModel ParentViewModel { get; }

        /// <summary>
        /// Set only in OnAppearing from the loaded settings; it is also the page's binding context.
        /// </summary>
        public ViPen2Settings ViewModel { get; private set; }

        /// <summary>
        /// Any failure while loading or binding lands in the empty catch, which leaves the page
        /// without a binding context.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                var config = await ViPen2Settings.Load();
                config.Serial = ParentViewModel.Serial;
                BindingContext = ViewModel = config;
                // IsFull is cleared on every appearance before the check below, so the toolbar is
                // trimmed each time the settings load.
                ViewModel.IsFull = false;
                if (!config.IsFull)
                {
                    // Removing from the end collects items last-first. For example, with A, B, C
                    // and D, the loop collects D, C, B and keeps A.
                    while (ToolbarItems.Count > 1)
                    {
                        RemovedItems.Add(ToolbarItems[ToolbarItems.Count - 1]);
                        ToolbarItems.RemoveAt(ToolbarItems.Count - 1);
                    }
                    // Reversing turns D, C, B back into B, C, D, so re-adding them after A
                    // restores A, B, C, D.
                    RemovedItems.Reverse();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Counts taps for the page's whole lifetime and is never reset.
        /// </summary>
        private int TapCount;

        private async void Control_Tapped(object sender, EventArgs e)
        {
            TapCount++;
            // The fifth tap unlocks the toolbar, and later taps do nothing while IsFull stays
            // true.
            if (TapCount >= 5 && !ViewModel.IsFull)
            {
                ViewModel.IsFull = true;
                foreach (var item in RemovedItems)
                {
                    ToolbarItems.Add(item);
                }
                // Clearing the list stops a later unlock from adding the same items twice.
                RemovedItems.Clear();
                await ViewModel.Save();
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
                // The save is started without awaiting, so leaving the page is not held up by it.
                ViewModel.SaveNoWait();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Every command handler follows this pattern: it disables the settings UI, sends one
        /// command with no payload, shows any error on this page, and re-enables the UI in finally
        /// even when the command throws.
        /// </summary>
        private async void CALIBRATION_0_Clicked(object sender, EventArgs e)
        {
            try
            {
                ViewModel.IsBusy = true;
                ViewModel.IsEnabled = false;
                await ParentViewModel.Operation(VIPEN2_BT_COMMAND.CALIBRATION_0, null);
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
            finally
            {
                ViewModel.IsBusy = false;
                ViewModel.IsEnabled = true;
            }
        }

        private async void CALIBRATION_45_Clicked(object sender, EventArgs e)
        {
            try
            {
                ViewModel.IsBusy = true;
                ViewModel.IsEnabled = false;
                await ParentViewModel.Operation(VIPEN2_BT_COMMAND.CALIBRATION_45, null);
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
            finally
            {
                ViewModel.IsBusy = false;
                ViewModel.IsEnabled = true;
            }
        }

        private async void CALIBRATION_10_Clicked(object sender, EventArgs e)
        {
            try
            {
                ViewModel.IsBusy = true;
                ViewModel.IsEnabled = false;
                await ParentViewModel.Operation(VIPEN2_BT_COMMAND.CALIBRATION_10, null);
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
            finally
            {
                ViewModel.IsBusy = false;
                ViewModel.IsEnabled = true;
            }
        }

        private async void CALIBRATION_1KHZ_Clicked(object sender, EventArgs e)
        {
            try
            {
                ViewModel.IsBusy = true;
                ViewModel.IsEnabled = false;
                await ParentViewModel.Operation(VIPEN2_BT_COMMAND.CALIBRATION_1KHZ, null);
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
            finally
            {
                ViewModel.IsBusy = false;
                ViewModel.IsEnabled = true;
            }
        }

        private async void CALIBRATION_SAVE_Clicked(object sender, EventArgs e)
        {
            try
            {
                ViewModel.IsBusy = true;
                ViewModel.IsEnabled = false;
                await ParentViewModel.Operation(VIPEN2_BT_COMMAND.CALIBRATION_SAVE, null);
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
            finally
            {
                ViewModel.IsBusy = false;
                ViewModel.IsEnabled = true;
            }
        }

        private async void TEST_Clicked(object sender, EventArgs e)
        {
            try
            {
                ViewModel.IsBusy = true;
                ViewModel.IsEnabled = false;
                await ParentViewModel.Operation(VIPEN2_BT_COMMAND.TEST, null);
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
            finally
            {
                ViewModel.IsBusy = false;
                ViewModel.IsEnabled = true;
            }
        }

        private async void OFF_Clicked(object sender, EventArgs e)
        {
            try
            {
                ViewModel.IsBusy = true;
                ViewModel.IsEnabled = false;
                await ParentViewModel.Operation(VIPEN2_BT_COMMAND.OFF, null);
                // The parent view model is disposed only if the OFF command completed without
                // throwing.
                ParentViewModel.Dispose();
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
            finally
            {
                ViewModel.IsBusy = false;
                ViewModel.IsEnabled = true;
            }
        }

        private async void ChangeS_N_Clicked(object sender, EventArgs e)
        {
            try
            {
                ViewModel.IsBusy = true;
                ViewModel.IsEnabled = false;
                // Only the low 16 bits of the serial are sent; for example, 70000 becomes 4464.
                // BitConverter orders the two bytes by the machine's endianness.
                var bytes = BitConverter.GetBytes((UInt16)ViewModel.Serial);
                await ParentViewModel.Operation(VIPEN2_BT_COMMAND.SET_DATA, bytes);
                // The parent's serial changes only after SET_DATA succeeds, so a failed write
                // leaves it at its old value.
                ParentViewModel.Serial = ViewModel.Serial;
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
            finally
            {
                ViewModel.IsEnabled = true;
                ViewModel.IsBusy = false;
            }
        }
    }
}
