namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// FDM diagnostic grades (one byte each in T_FDM_DiagInfoToBt).
    /// </summary>
    public enum T_ECSDiagResults : byte
    {
        ECSDiagRes_NONE,
        ECSDiagRes_Excellent,
        ECSDiagRes_Good,
        ECSDiagRes_Moderate,
        ECSDiagRes_RBC,
        ECSDiagRes_TRBC,
        ECSDiagRes_MRBC,
        ECSDiagRes_MRBCIR,
        ECSDiagRes_NoFreq
    }

    public enum T_ECS_ECTR : byte
    {
        ECS_ECTR_NONE,
        ECS_ECTR_Good,
        ECS_ECTR_Bad,
        ECS_ECTR_NoFreq,
        ECS_ECTR_Undef
    }

    public enum T_ECS_CWSC : byte
    {
        ECS_CWSC_NONE,
        ECS_CWSC_Good,
        ECS_CWSC_Bad,
        ECS_CWSC_NoFreq,
        ECS_CWSC_Undef
    }

    public enum T_ECS_Bearing : byte
    {
        ECS_Bear_NONE,
        ECS_Bear_Good,
        ECS_Bear_Moderate,
        ECS_Bear_Bad,
        ECS_Bear_NoFreq,
        ECS_Bear_Undef
    }
}
