/*
 * Binds a Java listener callback, beforeWrite, which takes one 64-bit value and returns nothing,
 * so .NET code can implement or receive it.
 */
using System;
using Android.Runtime;

namespace Com.Coremedia.Iso.Boxes;

[Register("com/coremedia/iso/boxes/WriteListener", "", "Com.Coremedia.Iso.Boxes.IWriteListenerInvoker")]
public interface IWriteListener : IJavaObject, IDisposable
{
    [Register("beforeWrite", "(J)V", "GetBeforeWrite_JHandler:Com.Coremedia.Iso.Boxes.IWriteListenerInvoker, Yasea")]
    void BeforeWrite(long p0);
}
