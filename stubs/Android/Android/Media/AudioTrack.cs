// Stands in for Mono.Android's Android.Media.AudioTrack and its enums. The host has no speaker: a playing track
// takes the PCM bytes written to it and counts them.
using System;
using Android.Runtime;

namespace Android.Media
{
	[Register ("android/media/AudioTrack", DoNotGenerateAcw = true)]
	public partial class AudioTrack : Java.Lang.Object
	{
		public AudioTrack (Stream streamType, int sampleRateInHz, ChannelOut channelConfig, Encoding audioFormat, int bufferSizeInBytes, AudioTrackMode mode)
		{
			if (sampleRateInHz <= 0 || bufferSizeInBytes <= 0)
				throw new Java.Lang.IllegalArgumentException ("Invalid audio track parameters");
			SampleRate = sampleRateInHz;
		}

		public int SampleRate { get; }

		public PlayState PlayState { get; private set; } = PlayState.Stopped;

		public long BytesWritten { get; private set; }

		public void Play () => PlayState = PlayState.Playing;

		public void Stop () => PlayState = PlayState.Stopped;

		public int Write (byte[] audioData, int offsetInBytes, int sizeInBytes)
		{
			if (offsetInBytes < 0 || sizeInBytes < 0 || offsetInBytes + sizeInBytes > audioData.Length)
				throw new ArgumentOutOfRangeException (nameof (sizeInBytes));
			BytesWritten += sizeInBytes;
			return sizeInBytes;
		}
	}

	public enum Stream
	{
		VoiceCall = 0,
		System = 1,
		Ring = 2,
		Music = 3,
		Alarm = 4,
		Notification = 5,
	}

	[Flags]
	public enum ChannelOut
	{
		Mono = 4,
		Stereo = 12,
	}

	public enum Encoding
	{
		Default = 1,
		Pcm16bit = 2,
		Pcm8bit = 3,
		PcmFloat = 4,
	}

	public enum AudioTrackMode
	{
		Static = 0,
		Stream = 1,
	}

	public enum PlayState
	{
		Stopped = 1,
		Paused = 2,
		Playing = 3,
	}
}
