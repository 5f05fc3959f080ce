/*
 * Records a data type fixed at construction, plus a settable channel byte and a short-waveform
 * flag.
 */
namespace JalvaRel.Data
{
    public class WaveformChannelInfo
    {
        public WaveformChannelInfo(int dataType)
        {
            this.DataType = dataType;
        }

        public int DataType { get; }

        public byte Channel { get; set; }

        public bool IsShortWaveform { get; set; }
    }
}
