/*
 * Two single-stage classifier variants, each choosing a feature extractor and a network layout for
 * PDClassifier.
 */
using Accord.Neuro;
using Accord.Neuro.Learning;
using netExtensionLib.Xml;
using JalvaRel.PdExpert;

namespace Classification
{
    public class PDClassifierSRatio : PDClassifier
    {
        internal override IFeatureExtracror FeatureExtracror
        {
            get;
        } = new PDFeatureExtracrorSRatioExtra();

        protected override ActivationNetwork GetNetwork(int vlen, int classcount, IActivationFunction function)
        {
            // Layer sizes follow inputs and classes: for vlen 10 and classcount 4 the layers hold
            // 60, 8 and 4 neurons.
            return new ActivationNetwork
                (
                    function,
                    inputsCount: vlen,
                    neuronsCount: new int[] { vlen*6, classcount * 2, classcount }
                );
        }

        protected override IActivationFunction GetActivationFunction()
        {
            // Replaces the base activation with SigmoidFunction for this variant.
            return new SigmoidFunction();
        }
    }
    public class PDClassifierPRPD : PDClassifier
    {
        internal override IFeatureExtracror FeatureExtracror
        {
            get;
        } = new PDFeaturePRPD();

        protected override ActivationNetwork GetNetwork(int vlen, int classcount, IActivationFunction function)
        {
            // Seven layers of 16 neurons follow a first layer of vlen + 10 and precede the
            // classcount outputs.
            return new ActivationNetwork
                   (
                       function,
                       inputsCount: vlen,
                       neuronsCount: new int[] {
                           vlen + 10,
                           16, 16, 16,
                           16, 16,
                           16, 16,
                           classcount
                       }
                   );
        }
    }
}
