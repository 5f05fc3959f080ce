// Stands in for Mono.Android's Org.W3c.Dom.IDocument (org.w3c.dom.Document).
using Android.Runtime;

namespace Org.W3c.Dom
{
	[Register ("org/w3c/dom/Document", "", "Org.W3c.Dom.IDocumentInvoker")]
	public interface IDocument : IJavaObject
	{
	}
}
