/*
 * Binds a Java annotation type. It extends IAnnotation, and its two elements appear as methods:
 * ObjectTypeIndication returns one int, and Tags returns an int array, as the signature "()[I"
 * shows.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Googlecode.Mp4parser.Boxes.Mp4.Objectdescriptors;

[Register("com/googlecode/mp4parser/boxes/mp4/objectdescriptors/Descriptor", "", "Com.Googlecode.Mp4parser.Boxes.Mp4.Objectdescriptors.IDescriptorInvoker")]
public interface IDescriptor : Java.Lang.Annotation.IAnnotation, IJavaObject, IDisposable, IJavaPeerable
{
    [Register("objectTypeIndication", "()I", "GetObjectTypeIndicationHandler:Com.Googlecode.Mp4parser.Boxes.Mp4.Objectdescriptors.IDescriptorInvoker, Yasea")]
    int ObjectTypeIndication();

    [Register("tags", "()[I", "GetTagsHandler:Com.Googlecode.Mp4parser.Boxes.Mp4.Objectdescriptors.IDescriptorInvoker, Yasea")]
    int[] Tags();
}
