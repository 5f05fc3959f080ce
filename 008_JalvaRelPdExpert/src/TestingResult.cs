/*
 * Records one evaluation run of a trained classifier: the counts of correct matches,
 * non-recognitions and specific class errors over DatasetCount samples, percentages derived from
 * them on each read, and a text summary from ToString. Timestamp defaults to the local time when
 * the object is created, and the parameterless constructor lets XmlSerializer build it.
 */
using System;
using System.Text;
using System.Xml.Serialization;

namespace JalvaRel.PdExpert
{
    public class TestingResult
    {
        public DateTime Timestamp { get; set; } = DateTime.Now;

        public TestingResult(TrainingResult trainingResult)
        {
            TrainingResult = trainingResult;
        }

        public TestingResult()
        {
        }

        public TrainingResult TrainingResult { get; set; }

        public string Name { get; set; }

        public string Description { get; set; } 

        public int FeatureCount { get; set; }
        public int DatasetCount { get; set; }

        public int PositiveRecognitionCount { get; set; }
        public int NoRecognitionCount { get; set; }
        public int SpecificRecognitionErrorCount { get; set; }

        /// <summary>
        /// Derived from the counts and not serialized. For example, 45 of 60 gives 75, and a
        /// DatasetCount of 0 gives NaN or infinity rather than an exception.
        /// </summary>
        [XmlIgnore]
        public double PositiveRecognitionPercent
        {
            get
            {
                return PositiveRecognitionCount / (double)DatasetCount * 100;
            }
        }

        [XmlIgnore]
        public double NoRecognitionPercent
        {
            get
            {
                return NoRecognitionCount / (double)DatasetCount * 100;
            }
        }

        [XmlIgnore]
        public double SpecificRecognitionErrorPercent
        {
            get
            {
                return SpecificRecognitionErrorCount / (double)DatasetCount * 100;
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"Training results for: \"{Name}\" ({Timestamp})");
            sb.AppendLine($"Match rate: {Math.Round(PositiveRecognitionPercent, 2)}% (samples count: {DatasetCount})");
            sb.AppendLine($"Specific class errors: {Math.Round(SpecificRecognitionErrorPercent, 2)}%");
            sb.AppendLine($"Features count: {FeatureCount}");
            // Description is written last; a null Description adds only an empty line.
            sb.AppendLine(Description);
            return sb.ToString();
         }
    }
}
