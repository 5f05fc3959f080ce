using System.Linq;
using System.Threading.Tasks;

namespace JalvaRel.BLE.Gui
{
    public class VPen2Data
    {
        public stVPen2Data Header { get; set; }

        /// <summary>
        /// Joins the blocks in order and scales them by Coeff; a block of another wave fails.
        /// </summary>
        public async Task<float[]> CheckAndConvert()
        {
            return await Task.Run(() =>
            {
                var h = Header.Header;
                var data = new System.Collections.Generic.List<short>();
                foreach (var block in Header.Blocks.OrderBy(j => j.ViPen_Get_Data_Block))
                {
                    if (block.ViPen_Get_Wave_ID != h.ViPen_Get_Wave_ID)
                    {
                        throw new System.Exception("Incorrect timestamp!");
                    }
                    data.AddRange(block.Data);
                }

                var ret = new float[System.Math.Min(h.DataLen, data.Count)];
                for (var i = 0; i < ret.Length; i++)
                {
                    ret[i] = data[i] * h.Coeff;
                }
                return ret;
            });
        }
    }
}
