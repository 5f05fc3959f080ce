/*
 * 16-bit message command codes for the protocol stack, plus codes that describe what a stream
 * carries.
 */
using System;

namespace PDUnit.Communication
{
    public enum StackCommand : UInt16
    {
        /// <summary>
        /// Codes 0x0 to 0xa form the low block; the rest start at 1000.
        /// </summary>
        DataFlow = 0x0,
        Start = 0x1,
        Stop = 0x2,
        Confirmation = 0x3,
        Ping = 0x4,
        Console = 0x5,
        File = 0x6,
        FileCrc = 0x7,
        GetSetup = 0x8,
        Waveform = 0x9,
        FirFilterSettings = 0xa,
        /// <summary>
        /// Members without a value continue by one, so FileStructureResponse is 1001 and
        /// BroadcastServerHearbeat is 1007. Explicit values resume at 1009, so no member has 1008.
        /// </summary>
        FileStructureRequest = 1000,
        FileStructureResponse,
        FileReqyest,
        FileResponse,
        FilePushPrepare,
        FilePush,
        BroadcastClientHearbeat,
        BroadcastServerHearbeat,
        RSARequest = 1009,
        RSAResponse = 1010,
        AuthRequest = 1011,
        AuthResponse = 1012,
        TaskRequest = 1013,
        TaskResponse = 1014,
        RemoveRequest = 1015,
        RemoveResponse = 1016,
        Stream = 1017,
        StreamSubscribe = 1018,
        StreamInfo = 1019,
        StreamInfoResponse = 1020,
        Heartbeat = 1021,
        TransportCommand = 1022,
        NetworkParameterRequest = 1023,
        NetworkParameterResponse = 1024,
        CalculatedDelays = 1025,
        CloudSettingsRequest = 1026,
        CloudSettingsResponse = 1027,
        CloudSettingsApply = 1028,
        ServerInfoRequest = 1029,
        ServerInfoResponse = 1030,
        SetStreamLink = 1031,
        RemoveStreamLink = 1032,
        MethodInvoke = 1033,
        /// <summary>
        /// Error takes the largest UInt16 value, 0xffff, which is 65535.
        /// </summary>
        Error = 0xffff
    }

    /// <summary>
    /// 16-bit codes for the content carried in a stream.
    /// </summary>
    public enum StreamContentDescription : UInt16
    {
        RawPdu = 0x0000,
        TwoContentDescriptionAndId = 0x1,
        Video = 0x2
    }
}
