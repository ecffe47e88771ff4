using System.IO;

namespace JalvoTra.ContentPipeline
{
    /// <summary>
    /// Writes a short silent 16-bit mono PCM wave file, the source of every placeholder sound.
    /// </summary>
    public static class SilentWave
    {
        public static string Write(string folder, string name, float seconds)
        {
            const int sampleRate = 44100;
            int dataLength = (int)(sampleRate * seconds) * 2;

            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name + ".wav");
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write("RIFF".ToCharArray());
                writer.Write(36 + dataLength);
                writer.Write("WAVEfmt ".ToCharArray());
                writer.Write(16);
                writer.Write((short)1);             // PCM
                writer.Write((short)1);             // mono
                writer.Write(sampleRate);
                writer.Write(sampleRate * 2);       // bytes per second
                writer.Write((short)2);             // block align
                writer.Write((short)16);            // bits per sample
                writer.Write("data".ToCharArray());
                writer.Write(dataLength);
                writer.Write(new byte[dataLength]);
            }
            return path;
        }
    }
}
