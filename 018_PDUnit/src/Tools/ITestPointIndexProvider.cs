using System;

namespace PDUnit.Tools
{
	/// <summary>
	/// Интерфейс создания ассоциации между именем ТИ и файлами измерения.
	/// </summary>
	public interface ITestPointIndexProvider
	{
		/// <summary>
		/// Links a test point id to one saved measurement dataset, with the time and a parameters
		/// string stored alongside it.
		/// </summary>
		void AddIndex(string testPointId, string datasetPath, DateTime time, string parameters);
	}
}
