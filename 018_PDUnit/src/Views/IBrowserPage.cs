using JalvaRel.IO;

namespace PDUnit.Views
{
    /// <summary>
    /// Visibility flags are settable so the owning view model can show or hide the gain, scale,
    /// panel and filter controls.
    /// </summary>
    interface IBrowserPage
    {
        /// <summary>
        /// Monitor state reset
        /// </summary>
        void ResetMeasurementModeState();

        /// <summary>
        /// Извещение страницы об изменении схемы обработки
        /// данных в сервисе PD Expert
        /// </summary>
        void RefreshData();

        /// <summary>
        /// Visibility of the gain controls.
        /// </summary>
        bool IsGainVisible { get; set; }

        /// <summary>
        /// Visibility of the scale controls.
        /// </summary>
        bool IsScaleVisible { get; set; }

        bool IsPanelVisible { get; set; }

        bool IsFilterVisible { get; set; }

        /// <summary>
        /// Returns current player
        /// </summary>
        RuntimePlayer CurrentPlayer { get; set; }
    }
}
