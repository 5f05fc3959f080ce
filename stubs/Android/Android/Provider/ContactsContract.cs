// Stands in for Mono.Android's Android.Provider.ContactsContract. Named only by a "using static" line.
namespace Android.Provider
{
	public partial class ContactsContract : Java.Lang.Object
	{
	}
}
