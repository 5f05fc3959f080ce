/*
 * Binds the Java RTMP publisher contract. Connect and Publish each take a string and report
 * success as a bool. PublishAudioData and PublishVideoData each take a byte array and two ints,
 * and Close takes nothing. Read-only properties expose server details and a frame counter. Each
 * Register attribute pairs a member with its Java method name, its JNI signature and the handler
 * lookup on the invoker type.
 */
using System;
using Android.Runtime;
using Java.Util.Concurrent.Atomic;

namespace Com.Github.Alnerex.Simplertmp;

[Register("com/github/alnerex/simplertmp/RtmpPublisher", "", "Com.Github.Alnerex.Simplertmp.IRtmpPublisherInvoker")]
public interface IRtmpPublisher : IJavaObject, IDisposable
{
    int ServerId
    {
        [Register("getServerId", "()I", "GetGetServerIdHandler:Com.Github.Alnerex.Simplertmp.IRtmpPublisherInvoker, Yasea")]
        get;
    }

    string ServerIpAddr
    {
        [Register("getServerIpAddr", "()Ljava/lang/String;", "GetGetServerIpAddrHandler:Com.Github.Alnerex.Simplertmp.IRtmpPublisherInvoker, Yasea")]
        get;
    }

    int ServerPid
    {
        [Register("getServerPid", "()I", "GetGetServerPidHandler:Com.Github.Alnerex.Simplertmp.IRtmpPublisherInvoker, Yasea")]
        get;
    }

    /// <summary>
    /// The getter returns a Java AtomicInteger object rather than an int, so the count is read
    /// through that object's own accessors.
    /// </summary>
    AtomicInteger VideoFrameCacheNumber
    {
        [Register("getVideoFrameCacheNumber", "()Ljava/util/concurrent/atomic/AtomicInteger;", "GetGetVideoFrameCacheNumberHandler:Com.Github.Alnerex.Simplertmp.IRtmpPublisherInvoker, Yasea")]
        get;
    }

    [Register("close", "()V", "GetCloseHandler:Com.Github.Alnerex.Simplertmp.IRtmpPublisherInvoker, Yasea")]
    void Close();

    [Register("connect", "(Ljava/lang/String;)Z", "GetConnect_Ljava_lang_String_Handler:Com.Github.Alnerex.Simplertmp.IRtmpPublisherInvoker, Yasea")]
    bool Connect(string p0);

    [Register("publish", "(Ljava/lang/String;)Z", "GetPublish_Ljava_lang_String_Handler:Com.Github.Alnerex.Simplertmp.IRtmpPublisherInvoker, Yasea")]
    bool Publish(string p0);

    /// <summary>
    /// The signature "([BII)V" means a byte array followed by two ints, with no return value.
    /// </summary>
    [Register("publishAudioData", "([BII)V", "GetPublishAudioData_arrayBIIHandler:Com.Github.Alnerex.Simplertmp.IRtmpPublisherInvoker, Yasea")]
    void PublishAudioData(byte[] p0, int p1, int p2);

    [Register("publishVideoData", "([BII)V", "GetPublishVideoData_arrayBIIHandler:Com.Github.Alnerex.Simplertmp.IRtmpPublisherInvoker, Yasea")]
    void PublishVideoData(byte[] p0, int p1, int p2);

    [Register("setVideoResolution", "(II)V", "GetSetVideoResolution_IIHandler:Com.Github.Alnerex.Simplertmp.IRtmpPublisherInvoker, Yasea")]
    void SetVideoResolution(int p0, int p1);
}
