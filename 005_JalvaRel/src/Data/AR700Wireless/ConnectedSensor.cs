namespace JalvaRel.Data.AR700Wireless
{
    /// <summary>
    /// Подключенные датчики
    /// </summary>
    public enum ConnectedSensor: byte
    {
        /// <summary>
        /// Нет датчиков
        /// </summary>
        NO_AS = 0,
        
        /// <summary>
        /// R-изм датчик
        /// </summary>
        RFCT_AS = 1,
        
        /// <summary>
        /// ТЭВ-19 датчик
        /// </summary>
        TEV_AS = 2,
        
        /// <summary>
        /// Встроенный аккустический датчик
        /// </summary>
        Internal_Aco_AS = 3,
        
        /// <summary>
        /// Пассивный аккустический датчик
        /// </summary>
        Passie_Aco_AS = 4,
        
        /// <summary>
        /// АД активный аккустический датчик с питанием от батареи 28 В
        /// </summary>
        V28_Aco_AS = 5,
        
        /// <summary>
        /// Активный аккустический датчик с питанием от AР900Wl 5 В
        /// </summary>
        V5_Aco_AS = 6,

        /// <summary>
        /// 	С параболической мембраной 
        /// </summary>
        SACParabolic = 7,

        /// <summary>
        /// 	С гибкой мембраной
        /// </summary>
        SACFlexible = 8
    }
}
