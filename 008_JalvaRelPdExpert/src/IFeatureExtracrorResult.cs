/*
 * Feature result that returns a double vector for a given extractor.
 */
namespace JalvaRel.PdExpert
{
    public interface IFeatureExtracrorResult
    {
        double[] GetVector(IFeatureExtracror extractor);
    }
}
