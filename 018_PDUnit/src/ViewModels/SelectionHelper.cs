/*
 * Runs a selection mode over a collection of items, reading and writing two bool properties that
 * are named by string and found by reflection on T. Show starts the mode: it clears every item's
 * checked flag, turns on its can-check flag, subscribes to item changes and shows the action
 * button and the select-all toolbar control. While the mode is active, item changes keep SelectAll
 * in step, and the select-all control checks or unchecks every item. Clicking the button runs the
 * handler passed to Show and then calls Hide. Hide unsubscribes, clears the can-check flags and
 * hides both controls. Exceptions are swallowed throughout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using PDUnit.Views;
using Xamarin.Forms;

namespace PDUnit.ViewModels
{
    class SelectionHelper<T> : INotifyPropertyChanged
    {
        public bool SelectAll
        {
            get
            {
                return _selectAll;
            }
            set
            {
                // Returning when the value is unchanged means the toolbar text is rewritten and
                // PropertyChanged is raised only when the value actually changes.
                if (_selectAll == value)
                    return;
                _selectAll = value;
                HandleSelectAllChanged();
                OnPropertyChanged(nameof(SelectAll));
            }
        }

        private void HandleSelectAllChanged()
        {
            try
            {
                // The label names the action the control would do next, so it reads unselect once
                // all items are checked.
                if (!_selectAll)
                    _selectAllControl.Text = Translate.Get("SelectAll");
                else
                    _selectAllControl.Text = Translate.Get("UnselectAll");
            }
            catch
            {

            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {            
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Items are re-enumerated on every use, so later additions to a live collection are
        /// included.
        /// </summary>
        private readonly IEnumerable<T> _items;
        private readonly PropertyInfo _isChecked;
        private readonly PropertyInfo _canCheck;
        private readonly HideableToolbarItem _selectAllControl;
        private readonly Button _button;
        private readonly string _isCheckedPath;

        /// <summary>
        /// The action given to Show, run once by the button; Hide resets it to null.
        /// </summary>
        private Action _buttonHandler;

        private bool _selectAll;

        public SelectionHelper(IEnumerable<T> items, string isCheckedPath, string canCheckPath, HideableToolbarItem selectAllControl, Button button)
        {
            var type = typeof(T);
            _button = button;
            _selectAllControl = selectAllControl;
            _isCheckedPath = isCheckedPath;
            _isChecked = type.GetProperty(isCheckedPath);
            _canCheck = type.GetProperty(canCheckPath);
            _items = items;
            _button.Clicked += Button_Clicked;
            _selectAllControl.Clicked += SelectAllControl_Clicked;
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                _buttonHandler?.Invoke();
            }
            catch
            {

            }
            finally
            {
                // Hide runs in finally, so the mode ends even if the handler throws.
                Hide();
            }
        }

        private static bool Get(T item, PropertyInfo info)
        {
            var value = info.GetValue(item);
            // A null or non-bool property value counts as unchecked.
            if (value is bool result)
                return result;
            return false;
        }

        private static void Set(T item, PropertyInfo info, bool value)
        {
            info.SetValue(item, value);
        }

        public void Show(string buttonText, Action buttonHandler)
        {
            try
            {
                // Unsubscribing first keeps a repeated Show from attaching ItemPropertyChanged
                // twice to the same item.
                Unsubscribe();
                _buttonHandler = buttonHandler;
                _button.Text = buttonText;
                _button.IsVisible = true;
                _selectAllControl.IsVisible = true;

                foreach (var item in _items)
                {
                    Set(item, _isChecked, false);
                    Set(item, _canCheck, true);
                    // Only items that implement INotifyPropertyChanged can update SelectAll when
                    // they are checked one by one.
                    if (item is INotifyPropertyChanged npc)
                        npc.PropertyChanged += ItemPropertyChanged;
                }

                SelectAll = false;
            }
            catch
            {

            }
        }

        public void Hide()
        {
            try
            {
                Unsubscribe();
                _selectAllControl.IsVisible = false;
            }
            catch
            {

            }
            finally
            {
                // These run in finally, so the button is hidden and its handler dropped even when
                // unsubscribing fails.
                _buttonHandler = null;
                _button.IsVisible = false;
            }
        }

        private void Unsubscribe()
        {
            try
            {
                foreach (var item in _items)
                {
                    if (item is INotifyPropertyChanged npc)
                        npc.PropertyChanged -= ItemPropertyChanged;
                    // Clearing the can-check flag ends checking for items that have left the mode.
                    Set(item, _canCheck, false);
                }
            }
            catch
            {

            }
        }

        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == _isCheckedPath)
                {
                    // For example, with three items of which two are checked, All returns false,
                    // so SelectAll becomes false; checking the third makes it true. An empty
                    // collection gives true.
                    SelectAll = _items.All(i => Get(i, _isChecked));
                }
            }
            catch
            {
            }            
        }

        private void SelectAllControl_Clicked(object sender, EventArgs e)
        {
            try
            {
                // If every item is already checked, the value is false and all items are
                // unchecked; otherwise all are checked. When items raise PropertyChanged, each Set
                // also updates SelectAll through ItemPropertyChanged.
                var value = !_items.All(i => Get(i, _isChecked));
                foreach (var item in _items)
                {
                    Set(item, _isChecked, value);
                }
            }
            catch
            {

            }
        }
    }
}
