using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace JalvaRel.BLE.Gui.ViewModels
{
	/// <summary>
	/// Generic <see cref="INotifyPropertyChanged"/> model implementation, which can be used
	/// in controllers
	/// </summary>
	public class BaseViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// Occurs when new property gets set
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Sends notification about new value of property
		/// </summary>
		/// <param name="propertyName"></param>
		protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			// Listeners run synchronously on the thread that set the property.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
		bool _isBusy = false;
		/// <summary>
		/// Determines whether this instance is busy
		/// </summary>
		public bool IsBusy
		{
			get => _isBusy;
			set
			{
				_isBusy = value;
				OnPropertyChanged(nameof(IsBusy));
				// IsReady is derived from IsBusy, so it is notified along with it.
				OnPropertyChanged(nameof(IsReady));
			}
		}
		/// <summary>
		/// Determines whether this instance is ready.
		/// Opposite to <see cref="IsBusy"/>
		/// </summary>
		public bool IsReady
		{
			get => !_isBusy;
		}
	}
}
