/*
 * SVM classifier variant that uses PDFeatureExtracrorUnsortedLong features, with Complexity 10000.
 */
namespace Classification
{
    public class SVMPDClassifierUnsorted : SVMPDClassifier
    {
        protected override int Complexity { get { return 10000; } }
        internal override IFeatureExtracror FeatureExtracror { get; } = new PDFeatureExtracrorUnsortedLong();
    }
}
