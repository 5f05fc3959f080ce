namespace JalvaRel.PdExpert
{
	/// <summary>
	/// The sensor set of a location measurement. Its presence alone tells the expert that a
	/// location was asked for.
	/// </summary>
	public class PDSensorPack
	{
	}
}
