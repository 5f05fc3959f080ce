/*
 * Groups an IPdClassifier with its ClassifierSettings, PatternTypeMapping list and ThresholdUsage
 * array as one record of settable properties.
 */
using System.Collections.Generic;

namespace JalvaRel.PdExpert
{
    public class ClassifierAndSettings
    {
        public IPdClassifier Classifier { get; set; }
        public ClassifierSettings Settings { get; set; }
        public List<PatternTypeMapping> ClassifierMappings { get; set; }
        public ThresholdUsage[] Usage { get; set; }
    }
}
