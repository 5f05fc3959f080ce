using System;
using System.Collections.Generic;
using JalvaRel.Data;

namespace JalvaRel.PdExpert
{
	public enum CommonDomainShift
	{
		/// <summary>
		/// Values equal the phase shift in degrees, so the numeric value can be used directly as an
		/// angle.
		/// </summary>
		None = 0,
		Shift120 = 120,
		Shift240 = 240
	}

	public enum EnvelResultDirection
	{
		Surface,
		Internal,
		Other
	}

	/// <summary>
	/// Тип огибающей
	/// </summary>
	public enum EnvelType
	{
		None,
		Noise,
		Front,
		Back
	}

	/// <summary>
	/// Классификатор для подключения в кастомном расширении
	/// </summary>
	public interface IClassifier
	{
		/// <summary>
		/// Turns a matrix into the input vector that GetClass takes.
		/// </summary>
		double[] CalculateVector(TransferMatrix matrix);
		/// <summary>
		/// Training reads abort by reference on each call, so the caller can set it to stop a run
		/// in progress; eps is passed through to the classifier.
		/// </summary>
		TrainingResult Training(ClassifierSettings currentSettings, IEnumerable<ClassInfo> classInfo, ref bool abort, Action<double> errorInvoker, double eps);
		TestingResult Testing(TrainingResult trainingresult, IEnumerable<ClassInfo> classInfo);
		void Init(ClassifierSettings settings);
		Dictionary<int, ClassMapping> CurrentMappings { get; }
		ClassificationResult GetClass(double[] inputVector);
	}

	/// <summary>
	/// Интерфейс для подключения нового алгоритма анализа ЧР
	/// </summary>
	public interface IClassifierPlugin
	{
		/// <summary>
		/// Init sets the plugin up from PdExpertSettings; throwError defaults to false.
		/// </summary>
		bool IsInitialized { get; }

		void Init(PdExpertSettings pdExpertSettings, bool throwError = false);

		/// <summary>
		/// Основной метод для анализа образца
		/// </summary>
		/// <param name="domain">Атрибуты образца (дефекта)</param>
		/// <param name="settings">Настройки анализатора</param>
		/// <param name="tm">Матрица образца</param>
		/// <param name="expertUsage">Тип дефекта</param>
		/// <returns>Результаты анализа по образцу</returns>
		List<DefectDiagnosticResult> Analize(PDDomain domain, PdExpertSettings settings, TransferMatrix tm, ExpertUsage expertUsage);

		/// <summary>
		/// Overload that analyses a pulse source over the channels in enabledChannels, using the
		/// given processing mode.
		/// </summary>
		PdExpertResult Analize(IPdDevice<IComplexPulse> pulses, PdExpertSettings settings, ProcessingMode actualMode, uint[] enabledChannels, bool useFilters);

		/// <summary>
		/// Внутренний тип классификатора (при необходимости можно менять)
		/// </summary>
		Type ClassifierType { get; set; }

		bool DisableThresholdCheck { get; set; }

		void Reset();
	}

	/// <summary>
	/// Интерфейс для подключения кастомных расширений (написание своих фич для анализа ЧР)
	/// </summary>
	public interface ICustmPdExtension
	{
		/// <summary>
		/// Описание расширения для меню
		/// </summary>
		string Title { get; }

		/// <summary>
		/// Запуск приложения
		/// </summary>
		/// <param name="context">Контекст расширения</param>
		void Run(PdExtensionContext context);
	}

	public interface IPdClassifier : IClassifier
	{
		/// <summary>
		/// Adds a PRPD-specific classification on top of the vector-based IClassifier contract.
		/// </summary>
		ClassificationResult PrpdClass(TransferMatrix matrix);
	}

	/// <summary>
	/// Способ конвертации матрицы PRPD
	/// </summary>
	public enum MatricConversionType : byte
	{
		/// <summary>
		/// Backed by byte; Pulse is 0 and so is the default conversion.
		/// </summary>
		Pulse = 0,
		Matrix
	}

	/// <summary>
	/// Backed by byte, so any member must stay within 0..255.
	/// </summary>
	internal enum OperatorType : byte
	{
		Boolean = 0,
		Double,
		None
	}

	/// <summary>
	/// Тип параметра
	/// </summary>
	public enum ParameterType : int
	{
		/// <summary>
		/// Количество импульсов
		/// </summary>
		TotalCount = 0,

		/// <summary>
		/// Зажатая энергия в анализируемом периоде
		/// </summary>
		TotalPower,

		/// <summary>
		/// Зажатая энергия допустимых зарядов
		/// </summary>
		Power,

		/// <summary>
		/// Q02
		/// </summary>
		Q02,

		/// <summary>
		/// Фазный центр масс
		/// </summary>
		PhasePowerCenter = 5,

		/// <summary>
		/// Амплитудный центр масс
		/// </summary>
		AmpPowerCenter,

		/// <summary>
		/// Мощность, 50%
		/// </summary>
		P15Cm,

		/// <summary>
		/// Мощность, 50%, первый временной интервал
		/// </summary>
		P15CMz0,

		/// <summary>
		/// Мощность, 50%, второй временной интервал
		/// </summary>
		P15CMz1,

		/// <summary>
		/// Мощность, 50%, третий временной интервал
		/// </summary>
		P15CMz2,

		/// <summary>
		/// Мощность, 50%, четвертый временной интервал
		/// </summary>
		P15CMz3,

		/// <summary>
		/// Плановые релейные 15% (период 1)
		/// </summary>
		AC1,
		/// <summary>
		/// Фазное распределение ЧР для плановых релейных 15% (период 1)
		/// </summary>
		PC1,

		/// <summary>
		/// Плановые релейные 15% (период 2)
		/// </summary>
		AC2,
		/// <summary>
		/// Фазное распределение ЧР для плановых релейных 15% (период 2)
		/// </summary>
		PC2,

		/// <summary>
		/// Плановые релейные 15% (период 3)
		/// </summary>
		AC3,
		/// <summary>
		/// Фазное распределение ЧР для плановых релейных 15% (период 3)
		/// </summary>
		PC3,

		/// <summary>
		/// Плановые релейные 15% (период 4)
		/// </summary>
		AC4,
		/// <summary>
		/// Фазное распределение ЧР для плановых релейных 15% (период 4)
		/// </summary>
		PC4,

		/// <summary>
		/// Мощность для плановых релейных 15% (период 1)
		/// </summary>
		PWCM1,

		/// <summary>
		/// Мощность для плановых релейных 15% (период 2)
		/// </summary>
		PWCM2,

		/// <summary>
		/// Мощность для плановых релейных 15% (период 3)
		/// </summary>
		PWCM3,

		/// <summary>
		/// Мощность для плановых релейных 15% (период 4)
		/// </summary>
		PWCM4,

		/// <summary>
		/// Sum zone values into one value
		/// <remarks>Applicable for multilevel controls</remarks>
		/// </summary>
		Count,

		/// <summary>
		/// Сумма зарядов в первом и третьем временных зонах
		/// </summary>
		TotalIn_0_2,

		/// <summary>
		/// Сумма зарядов во втором и четвертом временных зонах
		/// </summary>
		TotalIn_1_3,

		/// <summary>
		/// Fake type, to calucalte group values
		/// </summary>
		Group_Freq
	}

	/// <summary>
	/// Степень опасности дефекта
	/// </summary>
	public enum PdDefectSeverity
	{
		/// <summary>
		/// Values rise with danger (NonDangerous 0, Light 1, Dangerous 2), so severities can be
		/// compared numerically; keep that order when adding levels.
		/// </summary>
		Dangerous = 2,
		Light = 1,
		NonDangerous = 0
	}

	/// <summary>
	/// Тип результата ЧР
	/// </summary>
	public enum PdDefectSource
	{
		/// <summary>
		/// Любой
		/// </summary>
		ANY = 0,

		/// <summary>
		/// ВЧ
		/// </summary>
		HF = 1,

		/// <summary>
		/// УВЧ
		/// </summary>
		UHF = 2
	}

	public enum Polarity
	{
		/// <summary>
		/// Negative is 0, so an unset polarity reads as Negative rather than Any.
		/// </summary>
		Negative = 0,
		Positive,
		Any
	}

	/// <summary>
	/// Тип контроля
	/// </summary>
	public enum ProcessingMode : byte
	{
		/// <summary>
		/// Backed by byte; Matrix is 0 and so is the default mode.
		/// </summary>
		Matrix = 0,
		MatrixSum
	}

	/// <summary>
	/// Тип преобразования для этализации
	/// </summary>
	public enum PDMatrixScaleType : byte
	{
		/// <summary>
		/// Backed by byte; Linear is 0 and so is the default scale.
		/// </summary>
		Linear = 0,
		Log,
	}

	/// <summary>
	/// Способ рассчета Q02 для спец дефекта
	/// </summary>
	public enum Q02CalculationMode
	{
		/// <summary>
		/// PositiveAbs is 0 and so is the default mode.
		/// </summary>
		PositiveAbs = 0,
		NegativeAbs,
		BothHF,
		BothUhf
	}

	public enum ReportChannelType : byte
	{
		/// <summary>
		/// Values are fixed at 0 and 1, so renumbering changes what stored values mean.
		/// </summary>
		Hf = 0,
		Uhf = 1
	}

	public enum RuleGroupRelation
	{
		/// <summary>
		/// Members start at 1, so a default value of 0 matches no relation.
		/// </summary>
		And = 1,
		Or = 2,
		InnerAnd = 3,
		InnerOr = 4
	}

	public delegate void SetProgressEventHandler(object sender, SetProgressEventArgs e);

	/// <summary>
	/// Спектральная составляющая сигнала
	/// </summary>
	public enum SpectrumComponent
	{
		/// <summary>
		/// None is 0, so an unset value means no spectral component.
		/// </summary>
		None = 0,
		Component50Hz,
		Component100Hz,
		AnyOf50Or100Hz
	}

	public enum SplitMode
	{
		/// <summary>
		/// Half is 0, so a default SplitMode means Half, not None.
		/// </summary>
		Half = 0,
		None = 1
	}

	/// <summary>
	/// Зона применения порогов
	/// </summary>
	public enum ThresholdUsage : byte
	{
		/// <summary>
		/// Members are explicit; Default (0) is the usage of a classifier that serves any source;
		/// Undefined sits at 255, the top of the byte range.
		/// </summary>
		Default = 0,
		UHF = 1,
		HF = 2,
		AA = 3,
		AE = 4,
		TEV = 5,
		Type6 = 6,
		Type7 = 7,
		Type8 = 8,
		Type9 = 9,
		Type10 = 10,
		Type11 = 11,
		Type12 = 12,
		Type13 = 13,
		Type14 = 14,
		Type15 = 15,
		Type16 = 16,
		Undefined = 255
	}
}
