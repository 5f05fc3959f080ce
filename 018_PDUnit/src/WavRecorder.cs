using System.IO;
using Xamarin.Forms;

namespace PDUnit
{
    /// <summary>
    /// Records the audio the device streams (AudioChunk raw PCM, format of the platform's
    /// IAudioService) into a WAV file under the temp folder. Filnalize writes the header and
    /// returns the file, or null when nothing was recorded.
    /// </summary>
    public class WavRecorder
    {
        public static WavRecorder Current { get; } = new WavRecorder();

        public WavFile File { get; set; }

        public void Append(AudioChunk chunk)
        {
            if (chunk?.Raw == null) return;
            if (File == null)
                File = new WavFile(Path.Combine(DataModel.FileService.TempPath, System.DateTime.Now.Ticks + ".wav"));
            using (var s = new FileStream(File.Path, FileMode.Append))
                s.Write(chunk.Raw, 0, chunk.Raw.Length);
            File.ChunkCount++;
            File.DataLength += chunk.Raw.Length;
        }

        public WavFile Filnalize()
        {
            var file = File;
            if (file == null || file.ChunkCount == 0 || file.Finalized) return null;
            var audio = DependencyService.Get<IAudioService>();
            var rate = audio?.FREQ ?? 44100;
            var bits = audio?.BPS ?? 16;
            var data = System.IO.File.ReadAllBytes(file.Path);
            using (var s = new FileStream(file.Path, FileMode.Create))
            using (var w = new BinaryWriter(s))
            {
                w.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
                w.Write(36 + data.Length);
                w.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt "));
                w.Write(16);
                w.Write((short)1);
                w.Write((short)1);
                w.Write(rate);
                w.Write(rate * bits / 8);
                w.Write((short)(bits / 8));
                w.Write((short)bits);
                w.Write(System.Text.Encoding.ASCII.GetBytes("data"));
                w.Write(data.Length);
                w.Write(data);
            }
            file.Finalized = true;
            return file;
        }
    }

    public class WavFile
    {
        public WavFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public int ChunkCount { get; set; }

        public long DataLength { get; set; }

        public bool Finalized { get; set; }
    }
}
