using System.Collections.Generic;
using System.Linq;
using JalvaRel.PdExpert;

namespace Classification
{
	public static class ClassifierTools
	{
		/// <summary>
		/// Classifies each sample and counts the matches with its ClassName, the samples left
		/// without a class, and the samples of another class taken for specificClass. Each
		/// sample's CalculatedClass is set to the class found.
		/// </summary>
		public static TestingResult CalculateTestErrors(IClassifier classifier, TrainingResult trainingResult, IEnumerable<ClassInfo> classInfos, string specificClass)
		{
			var infos = classInfos.ToList();
			var result = new TestingResult(trainingResult)
			{
				Name = classifier.GetType().Name,
				DatasetCount = infos.Count,
				FeatureCount = infos.FirstOrDefault()?.Features?.Length ?? 0
			};

			foreach (var info in infos)
			{
				var found = classifier.GetClass(info.Features)?.Mapping?.Name;
				info.CalculatedClass = found;

				if (found == null)
					result.NoRecognitionCount++;
				else if (found == info.ClassName)
					result.PositiveRecognitionCount++;
				else if (found == specificClass)
					result.SpecificRecognitionErrorCount++;
			}

			return result;
		}
	}
}
