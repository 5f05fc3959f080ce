/*
 * Cascade classifier variants that differ in the feature extractor they plug into
 * PDClassifierCascade. The PRPD variant also changes the network shape and the input vector for a
 * stage whose only class is keyed "6 - external disturbance": that stage takes just the first
 * eight features and gets a shorter stack of hidden layers.
 */
using JalvaRel.Data;
using Accord.Neuro;
using Accord.Neuro.Learning;
using netExtensionLib.Xml;
using netExtensionLib;
using JalvaRel.PdExpert;

namespace Classification
{
    public class PDClassifierCascadeSRatio : PDClassifierCascade
    {
        internal override IFeatureExtracror FeatureExtracror
        {
            get;
        } = new PDFeatureExtracrorSRatio();
    }
    public class PDClassifierCascadeSRatioExtra : PDClassifierCascade
    {
        internal override IFeatureExtracror FeatureExtracror
        {
            get;
        } = new PDFeatureExtracrorSRatioExtra();
    }
    public class PDClassifierCascadePRPD : PDClassifierCascade
    {
        internal override IFeatureExtracror FeatureExtracror
        {
            get;
        } = new PDFeaturePRPD();

        protected override ActivationNetwork GetNetwork(int vlen, int classcount, BipolarSigmoidFunction function, CascadeSettings settings)
        {
            // Both layouts open with a layer of vlen + 10 neurons and end with classcount outputs;
            // the single-class stage has two hidden layers of 16 between them, every other stage
            // five.
            if (settings.CascadeClassesIndex.Count == 1 && settings.CascadeClassesIndex.ContainsKey("6 - external disturbance"))
                return new ActivationNetwork(
                    function,
                    inputsCount: vlen,
                    neuronsCount: new int[]
                    {
                        vlen + 10, 16, 16, classcount
                    });
            else
                return new ActivationNetwork(
                    function,
                    inputsCount: vlen,
                    neuronsCount: new int[] {
                        vlen + 10,
                        16, 16,
                        16, 16, 16,
                        classcount
                    });
        }

        protected override double[] FeaturesForClass(double[] source, CascadeSettings settings)
        {
            if (settings.CascadeClassesIndex.Count == 1 && settings.CascadeClassesIndex.ContainsKey("6 - external disturbance"))
            {
                // Keeps only source[0] to source[7], so source needs at least eight values; every
                // other stage gets the base selection.
                double[] result = new double[8];
                for (int i = 0; i < result.Length; i++)
                    result[i] = source[i];
                return result;
            }
            return base.FeaturesForClass(source, settings);
        }
    }
}
