/*
 * View model for the main device list. Devices holds every device reported through SyncDeviceData.
 * VisibleItems is the filtered subset shown on screen, kept in step by handling
 * Devices.CollectionChanged. A device passes the filter if it matches the optional template type
 * filter and a case-insensitive search on address and unique id. Changing Search,
 * TypeFilterEnabled or SelectedTypeFilter rebuilds VisibleItems from scratch. Type filter choices
 * are added as devices with new templates appear, and this class never removes them. Clear and
 * Reset empty the BLE service's data, reinitialise it on a worker thread and empty Devices.
 */
using JalvaRel.BLE.Mapping;
using netExtensionLib.Collections;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;

namespace JalvaRel.BLE.Gui.ViewModels
{
    /// <summary>
    /// Возможность применения фильтра по типу устройства
    /// </summary>
    class DeviceTypeFilterItem
    {
        public string Name { get; set; }
        /// <summary>
        /// Compared with a device's Template.TemplateKey in CanOutput. ToString returns Name, so
        /// lists display the name.
        /// </summary>
        public string Type { get; set; }

        public override string ToString() => Name;
    }

    internal class MainWindowViewModel : INotifyPropertyChanged
    {
        public ObservableCollection<BleDevice> VisibleItems { get; } = new ObservableCollection<BleDevice>();

        public ObservableCollection<BleDevice> Devices { get; } = new ObservableCollection<BleDevice>();

        /// <summary>
        /// Limits resorting of known devices to at most once every 2 seconds.
        /// </summary>
        public Stopwatch SortWatch { get; } = new Stopwatch();


        #region Отображение радаров


        bool _noSensorVisible;


        #endregion

        #region Добавление сенсоров


        bool _isPinButtonVisible;

        /// <summary>
        /// Отображение кнопка пин кода
        /// </summary>
        public bool IsPinButtonVisible
        {
            get => _isPinButtonVisible;
            set
            {
                if (_isPinButtonVisible == value)
                    return;
                _isPinButtonVisible = value;
                OnPropertyChanged(nameof(IsPinButtonVisible));
            }
        }


        string _pinButtonText;

        /// <summary>
        /// Текст кнопки пин кодов
        /// </summary>
        public string PinButtonText
        {
            get => _pinButtonText;
            set
            {
                _pinButtonText = value;
                OnPropertyChanged(nameof(PinButtonText));
            }
        }

        /// <summary>
        /// Сортировать по RSSI
        /// </summary>
        public bool ByRssi
        {
            // The flag is static on BleDevice, so it is shared by all devices. Changing it resorts
            // Devices at once.
            get => BleDevice.ByRssi;
            set
            {
                if (value == BleDevice.ByRssi)
                    return;

                BleDevice.ByRssi = value;
                Devices.SortCollection();
                OnPropertyChanged(nameof(ByRssi));
            }
        }

        #endregion

        #region Фильтр по типу

        /// <summary>
        /// Added devices are shown only if they pass the filters, removed ones leave VisibleItems,
        /// and Reset empties it. Other actions are not handled here, but Check afterwards rebuilds
        /// the list if any matching device is missing from it.
        /// </summary>
        void HandleSourceDevicesChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            try
            {
                switch (e.Action)
                {
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Add:

                        //Добваление только при соответсвии фильтрам
                        foreach (BleDevice item in e.NewItems.OfType<BleDevice>())
                        {
                            if (CanOutput(item))
                                VisibleItems.Add(item);
                        }
                        break;
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:

                        foreach (BleDevice item in e.OldItems.OfType<BleDevice>())
                        {
                            VisibleItems.Remove(item);
                        }

                        break;
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                        VisibleItems.Clear();
                        break;
                }

                Check();
                // Each change to Devices can add filter choices for newly seen template types.
                ResetTypeFilter();
            }
            catch
            {
            }
        }


        /// <summary>
        /// Фильтровать по типу устройства
        /// </summary>
        public bool TypeFilterEnabled
        {
            get => _typeFilterEnabled;
            set
            {
                if (_typeFilterEnabled == value)
                    return;

                _typeFilterEnabled = value;
                OnPropertyChanged(nameof(TypeFilterEnabled));
                ResetVisibleItems();
            }
        }

        /// <summary>
        /// Devices without a template are skipped. Each TemplateKey not already in TypeFilter gets
        /// one entry, named from the first device in its group.
        /// </summary>
        void ResetTypeFilter()
        {
            try
            {
                //Сброс возможных фильтров по типу
                var groups = Devices.Where(s => s.Template != null).GroupBy(s => s.Template.TemplateKey);

                foreach (var group in groups)
                {
                    if (TypeFilter.Any(f => f.Type == group.Key))
                        continue;

                    foreach (var item in group)
                    {
                        TypeFilter.Add(new DeviceTypeFilterItem() { Name = item.Template.Name, Type = item.Template.TemplateKey });
                        break;
                    }
                }
            }
            catch
            {

            }
        }

        public ObservableCollection<DeviceTypeFilterItem> TypeFilter { get; } = new ObservableCollection<DeviceTypeFilterItem>();


        bool _typeFilterEnabled;

         

        DeviceTypeFilterItem _selectedTypeFilter;

        /// <summary>
        /// This setter raises no PropertyChanged. It rebuilds the list only while type filtering is
        /// on.
        /// </summary>
        public DeviceTypeFilterItem SelectedTypeFilter
        {
            get => _selectedTypeFilter;
            set
            {
                _selectedTypeFilter = value;
                if (_typeFilterEnabled)
                    ResetVisibleItems();
            }
        }


        /// <summary>
        /// Only missing devices trigger a full rebuild. Extra items in VisibleItems are left alone.
        /// </summary>
        public void Check()
        {
            //Если объект нет в видимых значениях - сброс фильтров
            var items = Devices.Where(i => CanOutput(i));

            foreach (var item in items)
            {
                if (!VisibleItems.Contains(item))
                {
                    ResetVisibleItems();
                    return;
                }
            }
        }


        #endregion


        public bool IsVibrationEnabled
        {
            get => VibrationService.Service.IsEnabled;
            set
            {
                VibrationService.Service.IsEnabled = value;
                OnPropertyChanged(nameof(IsVibrationEnabled));
            }
        }

        /// <summary>
        /// The subscription made here is what keeps VisibleItems following Devices. ErrorCallback
        /// receives failures from Clear and Reset.
        /// </summary>
        public MainWindowViewModel(Func<Exception, System.Threading.Tasks.Task> errorCallback)
        {
            ErrorCallback = errorCallback;
            Devices.CollectionChanged += HandleSourceDevicesChanged;
        }

        /// <summary>
        /// Перерисовывает видимые значения
        /// </summary>
        private void ResetVisibleItems()
        {
            try
            {
                VisibleItems.Clear();

                // Filtering over a snapshot copy, with the Contains check, keeps the same instance
                // from being listed twice.
                foreach (var item in Devices.Where(i => CanOutput(i)).ToList())
                {
                    if (!VisibleItems.Contains(item))
                        VisibleItems.Add(item);
                }
            }
            catch
            {

            }
        }

        #region Поиск


        string _search;

        public string Search
        {
            get => _search;
            set
            {
                if (_search == value)
                    return;
                _search = value;
                OnPropertyChanged(nameof(Search));
                ResetVisibleItems();
            }
        }

        /// <summary>
        /// The type filter applies only when it is enabled and a choice is selected, and a device
        /// without a template then fails. The search matches a lowercase "address/uniqueId" string
        /// by substring. For example, address "AA:BB" with id "42" gives "aa:bb/42", which the
        /// search "BB/4" matches.
        /// </summary>
        public bool CanOutput(BleDevice device)
        {
            var can = true;

            //Все параметры фильтра
            if (_typeFilterEnabled && _selectedTypeFilter != null)
            {
                can = device.Template != null && device.Template.TemplateKey == _selectedTypeFilter.Type;
            }

            if (!string.IsNullOrEmpty(Search))
            {
                var src = (device.Address.Address + "/" + device.UniqueId).ToLowerInvariant();

                if (can && !src.Contains(Search.ToLowerInvariant()))
                {
                    can = false;
                }
            }

            return can;
        }
        #endregion

        #region Сброс и синхронизация значений

        /// <summary>
        /// Синхронизация данных
        /// </summary>
        public void SyncDeviceData(BleDeviceValuesChangedEventArgs e)
        {
            try
            {
                // The device vibrates for every incoming data event, including updates from known
                // devices.
                VibrationService.Service.Vibrate(300);

                if (SignalPages.SignalPageManager.GetInternalName(e.Device, e.BleData, out string val))
                {
                    e.Device.InternalName = val;
                }

                //Задает маскимальня сообщение об ошибке
                if (e.Device.Template != null && e.Device.Values.Count > 0)
                {
                    // The icon shows the worst state: the highest numeric ThresholdState among the
                    // device's values. Devices with no template or no values get the Ok image
                    // instead.
                    e.Device.Tag = Utils.GetStateImage((ThresholdState)e.Device.Values.Max(v => (int)v.State), true);
                }
                else
                {
                    e.Device.Tag = Utils.GetStateImage(ThresholdState.Ok, false);
                }

                // Devices are matched by address, not by reference. A new device is added and,
                // while sorting by RSSI, sorted in at once.
                if (!Devices.Any(d => d.Address.IsEqyals(e.Device.Address)))
                {
                    Devices.Add(e.Device);

                    if (ByRssi)
                        Devices.SortCollection();
                }
                else
                {
                    if (ByRssi)
                    {
                        // Known devices are resorted only on the first update or when more than 2
                        // seconds have passed since the last sort.
                        if (!SortWatch.IsRunning || SortWatch.ElapsedMilliseconds > 2000)
                        {
                            Devices.SortCollection();
                            SortWatch.Restart();
                        }
                    }

                    e.Device.Invalidate();
                }


                if (Devices.Count > 0)
                {
                    NoSensorVisible = false;
                }

                e.Device.SetOpacity(DateTime.Now);

              
                // DisplayText is replaced only when some value is flagged Display. It has one
                // "title: value" line per flagged value, and otherwise the previous text stays.
                if (e.Device.Values.Any(v => v.SourceSignal.Display))
                {
                    e.Device.DisplayText = string.Join(Environment.NewLine, e.Device.Values.Where(v => v.SourceSignal.Display).Select(v => $"{v.SourceSignal.TrimmedTitle}: {v.DisplayValue}"));
                }
            }
            catch 
            {

            }
        }


        public Func<Exception, System.Threading.Tasks.Task> ErrorCallback { get; }

        /// <summary>
        /// Devices.Clear raises a Reset change, which also empties VisibleItems. Failures go to
        /// ErrorCallback.
        /// </summary>
        public async System.Threading.Tasks.Task Clear()
        {
            try
            {
                BleService.Instance.Cleardevices();

                await System.Threading.Tasks.Task.Run(() => BleService.Instance.Init());

                Devices.Clear();

                NoSensorVisible = true;

            }
            catch (Exception ex)
            {
                await ErrorCallback.Invoke(ex);
            }

        }

        public async System.Threading.Tasks.Task Reset()
        {
            try
            {
                BleService.Instance.ResetDevices();
                await System.Threading.Tasks.Task.Run(() => BleService.Instance.Init());
                Devices.Clear();
                NoSensorVisible = true;
                // Unlike Clear, Reset also refreshes the pending-PIN button.
                ResetPendingDevices();
            }
            catch (Exception ex)
            {
                await ErrorCallback.Invoke(ex);
            }
            
        }

        public bool NoSensorVisible
        {
            get => _noSensorVisible;
            set
            {
                if (_noSensorVisible == value)
                    return;
                _noSensorVisible = value;
                OnPropertyChanged(nameof(NoSensorVisible));
            }
        }



        /// <summary>
        /// Синхронизация числа устройств, входящих в сеть
        /// </summary>
        public void ResetPendingDevices()
        {
            try
            {
                if (BleService.Instance.KeyStorage.PendingDevices.Count > 0)
                {

                    // The pending count fills the translated format. For example, 3 waiting
                    // devices put 3 into its placeholder.
                    PinButtonText = string.Format(Translate.Get("DevicesWaitingPin"), BleService.Instance.KeyStorage.PendingDevices.Count);

                    IsPinButtonVisible = true;
                }
                else
                { 
                    IsPinButtonVisible = false;
                }
            }
            catch
            {

            }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the caller's name when no argument is passed. The setters here
        /// all pass nameof explicitly.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
