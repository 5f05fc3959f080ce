/*
 * Turns a raw ViPen wave made of numbered blocks into scaled samples on a worker thread.
 */
using System.Linq;
using System.Threading.Tasks;

namespace JalvaRel.BLE.Gui
{
    public class VPenData
    {
        public stVPenData Header { get; set; }

        public async Task<float[]> CheckAndConvert()
        {
            return await Task.Run(() =>
            {
                var orderedData = Header.Blocks;

                var h = Header.Header;
                var coeff = h.Coeff;
                var data = new System.Collections.Generic.List<short>();
                // Blocks are concatenated in order of their block number; a block whose wave ID
                // differs from the header's throws, and the awaiting caller sees that exception.
                foreach (var block in orderedData.OrderBy(j => j.ViPen_Get_Data_Block))
                {
                    if (block.ViPen_Get_Wave_ID != h.ViPen_Get_Wave_ID)
                    {
                        throw new System.Exception("Incorrect timestamp!");
                    }
                    data.AddRange(block.Data);
                }

                var ret = new float[data.Count];
                // The array is sized to every sample, but only the first 1600 are scaled; for
                // example 2400 samples give indices 1600 to 2399 left at zero.
                for (var i = 0; i < System.Math.Min(1600, ret.Length); i++)
                {
                    ret[i] = data[i] * coeff;
                }
                return ret;
            });
        }

    }
}
