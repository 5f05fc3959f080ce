// Stands in for Mono.Android's Java.Lang.Annotation.IAnnotation (java.lang.annotation.Annotation).
using Android.Runtime;

namespace Java.Lang.Annotation
{
	[Register ("java/lang/annotation/Annotation", "", "Java.Lang.Annotation.IAnnotationInvoker")]
	public interface IAnnotation : IJavaObject
	{
	}
}
