/*
 * Base for the data-model classes: raises INotifyPropertyChanged events and carries a busy flag
 * whose inverse, ModelEnabled, is exposed for binding.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace JalvaRel.Wdm.DataModel
{
	public class BaseModel : INotifyPropertyChanged
	{
		private bool isBusy;

		[XmlIgnore]
		public bool IsBusy
		{
			get => isBusy;
			set
			{
				if (isBusy == value)
					return;
				isBusy = value;
				OnPropertyChanged();
				// ModelEnabled is computed from IsBusy, so its change is announced here too.
				OnPropertyChanged(nameof(ModelEnabled));
			}
		}

		[XmlIgnore]
		public bool ModelEnabled => !IsBusy;

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
