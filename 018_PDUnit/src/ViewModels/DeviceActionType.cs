namespace PDUnit.ViewModels
{
	/// <summary>
	/// Действие, выполняемое над устройством
	/// </summary>
	public enum DeviceActionType
	{
		/// <summary>
		/// Выбор папки для чтения данных с устройств UHF по умолчанию
		/// </summary>
		UHFRoot,
		
		/// <summary>
		/// Выбор папки для чтения данных с устройств AC по умолчанию
		/// </summary>
		ACRoot,
		
		/// <summary>
		/// Выбор папки для чтения данных с устройств TEV по умолчанию
		/// </summary>
		TEVRoot,
		
		/// <summary>
		/// Формирование произвольного архива из списка данных на основе результатов
		/// </summary>
		Archive,
		
		/// <summary>
		/// Вызов страницы с параметрами подключения к устройству
		/// </summary>
		Settings,
		
		/// <summary>
		/// Обновление программного обеспечения прибора
		/// </summary>
		FirmwareUpdate,

		/// <summary>
		/// Выбор папки для чтения данных с устройств HF по умолчанию
		/// </summary>
		HFRoot,

		/// <summary>
		/// Смена режима работы ПО
		/// </summary>
		TestMode,
		
		/// <summary>
		/// Значение по умолчанию 
		/// </summary>
		None,

		/// <summary>
		/// Запуск процедуры самотестирования
		/// </summary>
		SelfCheck,
	}
}
