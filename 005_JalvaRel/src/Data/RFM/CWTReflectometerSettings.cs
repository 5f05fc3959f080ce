/*
 * Holds CWTReflectometer options: CWT parameters, starting as a fresh CWTSettings, a
 * time-determination mode, and an integer Dt defaulting to 10.
 */
using netExtensionLib.Wavelet.Utils;

namespace JalvaRel.Data.RFM
{
  public class CWTReflectometerSettings
  {
    public CWTSettings CwtSettings
    {
      get => _cwtSettings;
      set => _cwtSettings = value;
    }

    private CWTSettings _cwtSettings = new CWTSettings();

    public TimeDetermineType TimeDetermination
    {
      get => _timeDetermination;
      set => _timeDetermination = value;
    }

    private TimeDetermineType _timeDetermination;

    public int Dt
    {
      get => _dt;
      set => _dt = value;
    }

    private int _dt = 10;
  }
}
