/*
 * Contract that turns a TransferMatrix into a feature result object.
 */
namespace JalvaRel.PdExpert
{
    public interface IFeatureExtracror
    {
        IFeatureExtracrorResult GetFeatures(TransferMatrix prpd);
    }
}
