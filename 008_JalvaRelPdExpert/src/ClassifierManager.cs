namespace JalvaRel.PdExpert
{
	using System;
	using System.Collections.Generic;

	using JalvaRel.Data;

	/// <summary>
	/// Класс, обеспечивающий использование внешнего плагин - классификатора
	/// </summary>
	public static class ClassifierManager
	{
		/// <summary>
		/// Плагин-классификатор
		/// </summary>
		public static IClassifierPlugin Plugin { get; private set; }

		/// <summary>
		/// Свойство, позволяющее узнать, инициализирован ли плагин
		/// </summary>
		public static bool IsInitialized
		{
			// False both when no plugin was set and when the plugin's own initialization failed.
			get
			{
				return Plugin != null && Plugin.IsInitialized;
			}
		}

		/// <summary>
		/// Возвращает true, если есть плагин-классификатор и он инициализирован успешно
		/// </summary>
		public static bool CanUse => IsInitialized;

		/// <summary>
		/// Инициализирует плагин-классификатор
		/// </summary>
		/// <param name="plugin">Плагин-классификатор</param>
		/// <param name="claffifierType">Тип-классификатор</param>
		public static void Init(IClassifierPlugin plugin, Type claffifierType = null)
		{
			// plugin must not be null: its ClassifierType is set right away.
			ClassifierManager.Plugin = plugin;
			ClassifierManager.Plugin.ClassifierType = claffifierType;
		}

		/// <summary>
		/// Инициализация плагина с новыми настройками
		/// </summary>
		/// <param name="pdExpertSettings">Новые настройки</param>
		/// <param name="throwError">Проверять корректность</param>
		internal static void Init(PdExpertSettings pdExpertSettings, bool throwError = false)
		{
			// Does nothing when Init(plugin) has not been called yet.
			ClassifierManager.Plugin?.Init(pdExpertSettings, throwError);
		}

		internal static List<DefectDiagnosticResult> Analize(PDDomain domain, PdExpertSettings settings, TransferMatrix tm, ExpertUsage expertUsage)
		{
			// Returns null when no plugin is set; callers must handle that.
			return ClassifierManager.Plugin?.Analize(domain, settings, tm, expertUsage);
		}

		internal static PdExpertResult Analize(IPdDevice<IComplexPulse> pulses, PdExpertSettings settings, ProcessingMode actualMode, uint[] enabledChannels, bool useFilters)
		{
			// Returns null when no plugin is set.
			return ClassifierManager.Plugin?.Analize(pulses, settings, actualMode, enabledChannels, useFilters);
		}

		/// <summary>
		/// Сброс настроек
		/// </summary>
		public static void Reset()
		{
			ClassifierManager.Plugin?.Reset();
		}
	}
}
