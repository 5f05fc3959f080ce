namespace PDUnit.Communication.Data
{
    /// <summary>
    /// Equipment structure item type.
    /// </summary>
    /// <remarks>
    /// For the Equipment Structure Tree VeiwModel.
    /// </remarks>
    public enum StructuralNodeType : byte
    {
        /// <summary>
        /// Группа компаний
        /// </summary>
        CompanyGroup = 0,

        /// <summary>
        /// Компания
        /// </summary>
        Company,

        /// <summary>
        /// Площадка
        /// </summary>
        Site,

        /// <summary>
        /// Группа
        /// </summary>
        EquipmentGroup,

        /// <summary>
        /// Оборудование
        /// </summary>
        Equipment,

        /// <summary>
        /// Пункт измерений
        /// </summary>
        TestPoint
    }
}
