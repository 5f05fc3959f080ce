/*
 * Two 16-bit enums: the channel a wireless device measures on, where 0 switches it off, and the
 * UHF filter band choice.
 */
namespace JalvaRel.Data.AR700Wireless
{
    public enum T_Channel : ushort
    {
        OFF_Channel = 0,  

        UHF_Channel = 1,   

        ACO_Channel = 2,   
        
        HF_Channel = 3    
    }
    
    public enum T_UHFFilter : ushort
    {
        F440_1500_UHFFilter = 0,
        
        F1000_1500_UHFFilter = 1,
        
        F440_700_UHFFilter = 2      
    }    
}
