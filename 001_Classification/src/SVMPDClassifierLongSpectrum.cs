/*
 * SVM classifier variant that feeds PDFeatureExtracrorLongSpectrum vectors to the model, with
 * Complexity kept at 10000.
 */
namespace Classification
{
    public class SVMPDClassifierLongSpectrum : SVMPDClassifier
    {
        protected override int Complexity
        {
            get { return 10000; }
        }

        internal override IFeatureExtracror FeatureExtracror { get; } = new PDFeatureExtracrorLongSpectrum();
    }
}
