using JalvaRel.Data;

namespace PDUnit.DataModel
{
    /// <summary>
    /// Drawing style for the histogram.
    /// </summary>
    public enum PRPDMode
    {
        Regular,
        Grid,
        Matrix
    }


    /// <summary>
    /// Values are fixed numbers that are stored, so existing members must never be renumbered.
    /// </summary>
    public enum TaskMeasurement
    {
        /// <summary>
        /// Рудименты.
        /// </summary>
        GIS_acoustic = 2,

        /// <summary>
        /// Рудименты
        /// </summary>
        GIS_UHF = 3,

        /// <summary>
        /// Представляет или (PT32) реле подстанций.
        /// </summary>
        Switchgear_acoustic = 4,

        /// <summary>
        /// Представляет или РЭ реле подстанций.
        /// </summary>
        Switchgear_TEV = 5,

        /// <summary>
        /// Рудименты (Трансформаторы UHF)
        /// </summary>
        TransformerUHF = 6,

        /// <summary>
        /// Трансформаторы AE
        /// </summary>
        TransformerAE = 7,

        /// <summary>
        /// Рудименты
        /// </summary>
        TransformerHF = 8,

        /// <summary>
        /// Кабельная HF (Сосредоточенные кабели)
        /// </summary>
        CableHF = 9,

        /// <summary>
        /// Панели AA
        /// </summary>
        PanelAA = 252,

        /// <summary>
        /// Кабельная HF (Направляющие кабели)
        /// </summary>
        HF0 = 253,

        /// <summary>
        /// Рудименты (Только для работы программы, использовать задачи типа Other)
        /// </summary>
        HF = 254,



        /// <summary>
        /// Все остальные задачи
        /// </summary>
        Other = 255,

        /// <summary>
        /// 0 and 1 sit outside the task range 2..255.
        /// </summary>
        Unused = 1,

        None = 0,
    }

    /// <summary>
    /// Tree node kind.
    /// </summary>
    public enum StorageEntryType
    {
        /// <summary>
        /// Узел-папка.
        /// </summary>
        Folder,

        /// <summary>
        /// Файл с данными.
        /// </summary>
        File

    }

    /// <summary>
    /// Kinds of data attached to a storage entry.
    /// </summary>
    public enum StorageEntryBindingType
    {
        Photo,
        Text,
        Highlight,
        PhaseShift,
        MSTag,
        SuspiciousPattern
    }

    /// <summary>
    /// Measurement kind of a storage entry.
    /// </summary>
    public enum StorageEntryMeasurement
    {
        HF,
        UHF,
        AC,
        TEV
    }


    /// <summary>
    /// Levels of the task hierarchy, from the top level down.
    /// </summary>
    public enum TaskGroup
    {
        MainGrpup,   ///Имя подстанции или движка (подземная дорога)
        SubGroup,   ///группа оборудования - рудименты в движ.
        EqGroup,    ///Оборудование - Рудименты в движке
        PointGroup,     ///Рудименты в движке
    }

    /// <summary>
    /// Explicit values are stored, so they must be kept unchanged.
    /// </summary>
    public enum TaskType
    {
        /// <summary>
        /// Обычное (не шумовое) задание.
        /// </summary>
        Default = 0,

        /// <summary>
        /// Задание типа "Шумы"
        /// </summary>
        Noise = 1,
    }

    /// <summary>
    /// Default or mandatory task priority.
    /// </summary>
    public enum TaskPriority
    {
        Default,
        Mandatory
    }
}
