/*
 * Streams raw PCM audio chunks to the device through an AudioTrack, and plays bundled asset files
 * through a MediaPlayer. Start releases any existing track, then builds and starts a new one.
 * Append then writes each chunk's bytes to the track, and Dispose releases the track and clears
 * IsEnabled. All three share one lock on the track. Failures are swallowed so that audio errors
 * never propagate to callers.
 */
using Android.Content.Res;
using Android.Media;
using System;
using System.Text;
using System.Threading.Tasks;
using PDUnit;

using PDUnit.Communication;

using YaseaPlugin;

namespace PDUnit.Droid
{
    public class AndroidAudioService : IAudioService, IDisposable
    {
        /// <summary>
        /// Serializes access to audioTrack across Append, Dispose and the creation step in Start.
        /// </summary>
        readonly object _lock = new object();

        private AudioTrack audioTrack;

        public int BPS { get => 8; }
        public int FREQ { get => 22050; }
        public bool IsEnabled { get; set; }

        public void Append(AudioChunk chunk)
        {
            lock (_lock)
            {
                try
                {
                    // Chunks that arrive before Start, or after Dispose, are silently dropped.
                    if (audioTrack != null && chunk != null)
                    {
                        audioTrack.Write(chunk.Raw, 0, chunk.Raw.Length);
                    }
                }
                catch
                {
                    // Never let it crash the app!
                }
            }
        }

        private void AppendAsync(object state)
        {
        }

        public void Dispose()
        {
            lock (_lock)
            {
                try
                {
                    // When no track exists this throws and the exception is swallowed, but the
                    // finally block still clears IsEnabled.
                    audioTrack.Dispose();
                    audioTrack = null;
                }
                catch
                {
                    // Never let it crash the app!
                }
                finally
                {
                    IsEnabled = false;
                }
            }
        }

        public void Start()
        {
            try
            {
                Dispose();
                lock (_lock)
                {
                    // The buffer is FREQ * 2 = 44100 bytes, which is one second of mono 16-bit
                    // samples at 22050 Hz.
                    audioTrack = new AudioTrack(Stream.Music, FREQ, ChannelOut.Mono, Android.Media.Encoding.Pcm16bit, FREQ * 2, AudioTrackMode.Stream);
                    audioTrack.Play();
                    IsEnabled = true;
                }
            }
            catch
            {
                // If creating or playing the track fails, this leaves no track and IsEnabled
                // false.
                Dispose();
            }
        }

        MediaPlayer MediaPlayer {get; set;}

        public async Task PlayFile(string path)
        {
            try
            {
                // Only the first call loads path; later calls restart the existing player and
                // ignore path.
                if(MediaPlayer == null)
                {
                    MediaPlayer = new MediaPlayer();
                    AssetFileDescriptor afd = Android.App.Application.Context.Assets.OpenFd(path);
                    // Playback begins from this handler once Prepare completes.
                    MediaPlayer.Prepared += (s,e)=>{ MediaPlayer.Start(); };
                    await MediaPlayer.SetDataSourceAsync(afd.FileDescriptor, afd.StartOffset, afd.Length);
                    MediaPlayer.Prepare();
                }
                else
                {
                    MediaPlayer.Start();
                }
            }
            catch
            {
            }
        }
    }
}
