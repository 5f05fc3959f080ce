/*
 * Base class for the settings types. It raises PropertyChanged with the caller's member name, so a
 * setter that calls OnPropertyChanged() reports its own property.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace JalvaRel.IO.OnlineTest
{
	public class OnlineTestBase:INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
