/*
 * Holds one channel's Prpd dataset and title, raising change notifications on replacement. Channel
 * is fixed at construction and never notifies.
 */
using netExtensionLib.Dataset;

namespace JalvaRel.Wdm.DataModel
{
    public class PrpdModel : BaseModel
    {
        public PrpdModel(int channel)
        {
            Channel = channel;
        }
        public int Channel { get; }
        MultipurposeDatasetPrpd prpd;
        public MultipurposeDatasetPrpd Prpd { get => prpd; set { prpd = value; OnPropertyChanged(nameof(Prpd)); } }
        string _title;
        public string Title { get => _title; set { _title = value; OnPropertyChanged(nameof(Title)); } }
    }
}
