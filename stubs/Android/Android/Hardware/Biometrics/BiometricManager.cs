// Stands in for Mono.Android's Android.Hardware.Biometrics.BiometricManager. Named only by a using line.
namespace Android.Hardware.Biometrics
{
	public partial class BiometricManager : Java.Lang.Object
	{
	}
}
