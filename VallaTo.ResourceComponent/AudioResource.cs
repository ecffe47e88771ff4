/*
 * Holds the settings of one sound as data-contract members, alongside a loaded SoundEffect or Song
 * that is not serialized. IsSong decides which payload applies: the content reader fills SongURI
 * for songs and Effect otherwise. Copy builds a fresh instance from the serialized settings.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using System.Runtime.Serialization;

namespace VallaTo.ResourceComponent
{
    [DataContract]
    public class AudioResource
    {
        [DataMember]
        public string ResourceID;
        [DataMember]
        public string SoundFilenameWithPath;
        [DataMember]
        public string SoundFilename;

        SoundEffect mEffect;
        Song mSong;

        /// <summary>
        /// This is not a data member, so data-contract serialization drops it; the content reader
        /// sets it only when IsSong is true.
        /// </summary>
        public string SongURI;
        [DataMember]
        public bool Loop, Instance, IsSong;
        [DataMember]
        public float Volume, Pitch;
        [DataMember]
        public float MinPitchVariant, MaxPitchVariant, MinVolumeVariant, MaxVolumeVariant;
        [DataMember]
        public int MaxInstances;

        public static string GetTypeName
        {
            get { return "Audio"; }
        }

        public AudioResource()
        {
        }


        public SoundEffect Effect
        {
            get { return mEffect; }
            set { mEffect = value; }
        }

        public Song Song
        {
            get { return mSong; }
            set { mSong = value; }
        }

        /// <summary>
        /// Copies every data-member field one by one, while Effect, Song and SongURI stay unset on
        /// the result and must be assigned separately; a null source throws NullReferenceException
        /// on the first access.
        /// </summary>
        public static AudioResource Copy(AudioResource source)
        {
            AudioResource target = new AudioResource();
            
            target.ResourceID = source.ResourceID;
            target.SoundFilenameWithPath = source.SoundFilenameWithPath;
            target.SoundFilename = source.SoundFilename;
            target.MinPitchVariant = source.MinPitchVariant;
            target.MaxPitchVariant = source.MaxPitchVariant;
            target.MinVolumeVariant = source.MinVolumeVariant;
            target.MaxVolumeVariant = source.MaxVolumeVariant;
            target.MaxInstances = source.MaxInstances;
            target.Volume = source.Volume;
            target.Pitch = source.Pitch;
            target.Loop = source.Loop;
            target.Instance = source.Instance;
            target.IsSong = source.IsSong;

            return target;
        }
    }
}
