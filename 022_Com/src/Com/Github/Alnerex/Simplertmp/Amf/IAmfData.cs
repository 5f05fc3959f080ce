/*
 * Exposes a Java AMF data contract to .NET: a value reports its size and can be read from or
 * written to a stream. Each Register attribute maps a member to its Java name and JNI signature,
 * and the java.io stream types appear in .NET as System.IO.Stream.
 */
using System;
using System.IO;
using Android.Runtime;

namespace Com.Github.Alnerex.Simplertmp.Amf;

[Register("com/github/alnerex/simplertmp/amf/AmfData", "", "Com.Github.Alnerex.Simplertmp.Amf.IAmfDataInvoker")]
public interface IAmfData : IJavaObject, IDisposable
{
    int Size
    {
        [Register("getSize", "()I", "GetGetSizeHandler:Com.Github.Alnerex.Simplertmp.Amf.IAmfDataInvoker, Yasea")]
        get;
    }

    [Register("readFrom", "(Ljava/io/InputStream;)V", "GetReadFrom_Ljava_io_InputStream_Handler:Com.Github.Alnerex.Simplertmp.Amf.IAmfDataInvoker, Yasea")]
    void ReadFrom(Stream p0);

    [Register("writeTo", "(Ljava/io/OutputStream;)V", "GetWriteTo_Ljava_io_OutputStream_Handler:Com.Github.Alnerex.Simplertmp.Amf.IAmfDataInvoker, Yasea")]
    void WriteTo(Stream p0);
}
