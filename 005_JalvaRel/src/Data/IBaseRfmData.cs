/*
 * Reflectogram data: channel, sample step, length, signal samples and a VOP value.
 */
namespace JalvaRel.Data
{
    public interface IBaseRfmData
    {
        int Channel { get; set; }

        int Dt { get; set; }

        double Length { get; set; }

        double[] Signal { get; set; }

        double VOP { get; set; }
    }
}
