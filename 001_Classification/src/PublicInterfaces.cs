/*
 * Feature extraction contracts: an extractor turns a transfer matrix into a result, the result
 * yields the numeric vector, and a classifier can expose its extractor.
 */
using JalvaRel.PdExpert;

namespace Classification
{
    internal interface IFeatureExtracror
    {
        IFeatureExtracrorResult GetFeatures(TransferMatrix prpd);
    }

    internal interface IFeatureExtracrorResult
    {
        double[] GetVector(IFeatureExtracror extractor);
    }

    internal interface IClassifierExtractor : IClassifier
    {
        IFeatureExtracror FeatureExtracror { get; }
    }
}
