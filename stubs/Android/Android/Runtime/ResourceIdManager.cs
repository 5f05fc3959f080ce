// Stands in for Mono.Android's Android.Runtime.ResourceIdManager: the generated Resource classes call it to
// update their ids; the host has no resource table, so the ids stay as generated.
namespace Android.Runtime
{
	public static class ResourceIdManager
	{
		public static void UpdateIdValues ()
		{
		}
	}
}
