namespace JalvaRel.Data.CDM30
{
    //структура с параметрами ЧР измерении во время скачка 
    public struct stJumpParameters
    {
        /// <summary>
        /// ЧР во время скачка с 0 до 180 градусов
        /// </summary>
        public uint JumpPDI; // PDI во время скачка фаз(180 градусов), с 0-180 знак +

        /// <summary>
        /// ЧР во время скачка с 180 до 0 градусов
        /// </summary>
        public uint JumpPDI2; // PDI во время скачка фаз(180 градусов), с 180-0 знак -

        /// <summary>
        /// Q02 во время скачка с 0 до 180 градусов
        /// </summary>
        public uint JumpQ02; // QO2 во время скачка фаз(180 градусов), с 0-180 знак +

        /// <summary>
        /// Q02 во время скачка с 180 до 0 градусов
        /// </summary>
        public uint JumpQ022; // QO2 во время скачка фаз(180 градусов), с 180-0 знак -
    };
}
