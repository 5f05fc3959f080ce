using PDUnit.Communication.TORROZO;
using PDUnit.DataModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PDUnit.Providers
{
    /// <summary>
    /// Raised through ITaskProvider.TaskReceived after a task set has been received from the
    /// outside system.
    /// </summary>
    public delegate void TaskReceivedEventHandler(object sender, TaskReceivedEventArgs e);

    /// <summary>
    /// Интерфейс для провайдера получения заданий на измерение из сторонней системы
    /// </summary>
    public interface ITaskProvider
    {
        /// <summary>
        /// Возвращает или задает текст, представляющий путь к локальному файлу задания для его загрузки
        /// </summary>
        string FilePath { get; set; }

        /// <summary>
        /// Возвращает текст, предоставляющий форму заголовка у страницы настроек соединения для данного провайдера
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Выполняет завершающую обработку результатов задания.
        /// </summary>
        /// <param name="results"></param>
        void ResolveDiagnosticResults(IEnumerable<MeasurementTaskDiagnosticResult> results);

        /// <summary>
        /// Возвращает набор параметров соединения, предлагаемый провайдером для конфигурирования
        /// </summary>
        /// <returns></returns>
        KeyValueSettingsCollection DefaultSettings();

        /// <summary>
        /// Выполняет асинхронную отправку завершенных заданий на измерения для последующей обработки сторонней системой 
        /// </summary>
        /// <param name="tasks">Список завершенных заданий на измерения</param>
        /// <param name="settings">Параметры соединения для стороннего провайдера</param>
        /// <param name="selected">Выбранные измерительные точки в задании</param>
        /// <param name="control">Сервис отмены операций передачи данных в SD</param>
        /// <returns>Список заданий на измерения, не выгруженных сторонней системе</returns>
        Task<List<MeasurementTask>> UploadTasks(MeasurementTaskList tasks, KeyValueSettingsCollection settings, List<MeasurementTask> selected, CommCancellationToken control);

        /// <summary>
        /// Выполняет асинхронное получение задания на измерения от стороннего провайдера
        /// </summary>
        /// <param name="settings">Параметры соединения для стороннего провайдера</param>
        /// <param name="control">Сервис отмены получения заданий из SD</param>
        /// <returns>Набор заданий на измерения или null, если отмена с учетом control</returns>
        Task<MeasurementTaskList> QueryTasksAsync(KeyValueSettingsCollection settings, CommCancellationToken control);

        /// <summary>
        /// Выдается после успешного получения задания
        /// от стороннего провайдера
        /// </summary>
        event TaskReceivedEventHandler TaskReceived;

        /// <summary>
        /// Выполняет показ формы настроек для провайдера
        /// </summary>
        /// <param name="owner"> Presentation page for settings. Could be null </param>
        /// <param name="settings"></param>
        /// <returns></returns>
        Task ShowSettings(Page owner, KeyValueSettingsCollection settings);

        /// <summary>
        /// Возвращает флаг подтверждения пользователя об отправке данных из прибора во внешнюю систему
        /// </summary>
        bool UserConfirmationNeeded { get; }

        /// <summary>
        /// Выполняется в качестве реакции на команду прерывания работы коннектора
        /// </summary>
        /// <returns></returns>
        Task Abort();

        /// <summary>
        /// Возвращает действие, выполняемое после успешной выгрузки заданий
        /// </summary>
        PostUploadAction PostUploadAction { get; }
    }

    /// <summary>
    /// Реакции на запрос от коннектора при выгрузке заданий
    /// </summary>
    public enum PostUploadAction
    {
        /// <summary>
        /// Продолжить обмен с прибором
        /// </summary>
        None,

        /// <summary>
        /// Завершить работу ПО
        /// </summary>
        Exit
    }
}
