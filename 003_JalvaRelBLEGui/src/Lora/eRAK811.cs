namespace JalvaRel.Lora
{
    /// <summary>
    /// RAK811 LoRa module parameters as the sensors store them (one byte each).
    /// </summary>
    public enum eRAK811_PackType : byte
    {
        RAK811_PT_Unconf = 0,
        RAK811_PT_Confirm = 1
    }

    public enum eRAK811_ADRStatus : byte
    {
        RAK811_ADR_Off = 0,
        RAK811_ADR_On = 1
    }

    public enum eRAK811_DataRate : byte
    {
        RAK811_DR0 = 0,
        RAK811_DR1 = 1,
        RAK811_DR2 = 2,
        RAK811_DR3 = 3,
        RAK811_DR4 = 4,
        RAK811_DR5 = 5
    }
}
