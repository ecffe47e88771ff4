using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Audio;

namespace JalvoTra.ContentPipeline
{
    /// <summary>
    /// Imports a .silence file (its text is a length in seconds) as silent audio, generated at build time;
    /// built with SongProcessor it gives a placeholder song.
    /// </summary>
    [ContentImporter(".silence", DisplayName = "Silent Audio Importer - JalvoTra", DefaultProcessor = "SongProcessor")]
    public class SilentAudioImporter : ContentImporter<AudioContent>
    {
        public override AudioContent Import(string filename, ContentImporterContext context)
        {
            float seconds = float.Parse(File.ReadAllText(filename).Trim(), CultureInfo.InvariantCulture);
            string wave = SilentWave.Write(context.IntermediateDirectory, Path.GetFileNameWithoutExtension(filename), seconds);
            return new AudioContent(wave, AudioFileType.Wav);
        }
    }
}
