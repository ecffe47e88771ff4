/*
 * Keeps sound effects per owner object and plays one background song through MediaPlayer, all
 * through a singleton that is created on first use. AddSound or AddSoundResources records each
 * resource by ID under its owner. Effects flagged Instance also get one reusable
 * SoundEffectInstance. PlaySound, StopSound, PauseSound and ResumeSound find these by owner and
 * ID. PlaySong queues song changes and Update finishes them, so Update must be called every frame
 * with the elapsed seconds to drive the one-second fades. Initialise must run before any song is
 * loaded or disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using VallaTo.ResourceComponent;
using VallaTo.Common;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace VallaTo.Audio
{
    public class AudioManager
    {
        /// <summary>
        /// Length of a fade in seconds. Update divides the elapsed timer by it, so at 0.25 s per
        /// frame a fade ends on the fourth frame.
        /// </summary>
        private const float FadeTime = 1.0f;
        /// <summary>
        /// Volatile so the unlocked null test in Instance sees a fully built object from another
        /// thread.
        /// </summary>
        private static volatile AudioManager instance;
        /// <summary>
        /// Seconds elapsed in the current fade; it is reset to 0 whenever a fade or a song switch
        /// starts.
        /// </summary>
        private float mFadeTimer;
        private ContentManager mContent;
        /// <summary>
        /// Both master volumes start at 0, so nothing is audible until they are set through their
        /// setters or MuteEffects.
        /// </summary>
        private float mMasterEffectsVolume;
        private float mMasterMusicVolume;
        private bool mMuteEffects;
        private bool mMuteMusic;
        /// <summary>
        /// Every registered resource, grouped per owner and keyed by ResourceID. Owners are matched
        /// by Equals and GetHashCode, so later calls must pass an equal owner.
        /// </summary>
        private Dictionary<object, Dictionary<string, AudioResource>> mSounds;
        /// <summary>
        /// The one reusable instance kept for each resource flagged Instance. Repeated plays of
        /// such a resource adjust this instance instead of layering new ones.
        /// </summary>
        private Dictionary<object, Dictionary<string, SoundEffectInstance>> mInstances;
        private string mCurrentSongFile;
        /// <summary>
        /// Song queued to replace the current one; a non-empty value makes Update fade out and
        /// switch.
        /// </summary>
        private string mNextSongFile;
        private Song mCurrentSong;
        /// <summary>
        /// Set by FadeCurrentSong; Update only acts on it while no next song is queued.
        /// </summary>
        private bool mFadeCurrentSong;
        /// <summary>
        /// Owner of the queued or playing song; calling DisposeAudio for this owner also disposes
        /// the song.
        /// </summary>
        private object mSongOwner;

        /// <summary>
        /// Copied into MediaPlayer.IsRepeating only when a song starts, so a change here affects
        /// the next song, not the one playing.
        /// </summary>
        public bool RepeatMusic;
        
        private AudioManager()
        {
            mSounds = new Dictionary<object, Dictionary<string, AudioResource>>();
            mInstances = new Dictionary<object, Dictionary<string, SoundEffectInstance>>();
        }

        /// <summary>
        /// Double-checked locking: the outer test skips the lock once the manager exists, and the
        /// inner test stops two threads from both constructing it. Dispose clears the field, so the
        /// next access builds a fresh manager that has not been initialised.
        /// </summary>
        public static AudioManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock(syncRoot)
                    {
                        if (instance == null)
                            instance = new AudioManager();
                    }
                }
                return instance;
            }
        }

        public float MasterEffectsVolume
        {
            get { return mMasterEffectsVolume; }
        }

        public float MasterMusicVolume
        {
            get { return mMasterMusicVolume; }
        }

        /// <summary>
        /// Returns null when either the owner or the ID is unknown, so the play, stop, pause and
        /// resume methods quietly ignore sounds that were never registered.
        /// </summary>
        private AudioResource GetResource(object owner, string resourceId)
        {
            Dictionary<string, AudioResource> ownedResource;
            AudioResource audioResource;

            if (mSounds.TryGetValue(owner, out ownedResource))
            {
                if (ownedResource.TryGetValue(resourceId, out audioResource))
                {
                    return audioResource;
                }
            }
            return null;
        }

        private Dictionary<string, SoundEffectInstance> GetAllInstances(object owner)
        {
            Dictionary<string, SoundEffectInstance> ownersInstances;

            if (mInstances.TryGetValue(owner, out ownersInstances))
                return ownersInstances;

            return null;
        }

        private SoundEffectInstance GetInstance(object owner, string resourceId)
        {
            Dictionary<string, SoundEffectInstance> ownersInstances;
            SoundEffectInstance sInstance;

            if (mInstances.TryGetValue(owner, out ownersInstances))
            {
                if (ownersInstances.TryGetValue(resourceId, out sInstance))
                {
                    return sInstance;
                }
            }
            return null;
        }

        /// <summary>
        /// Stops playback only if the game controls the media player. It then clears the song
        /// fields and unloads everything mContent has loaded, so Initialise must have run first.
        /// Clearing mCurrentSongFile lets the same file be played again.
        /// </summary>
        public void DisposeSong()
        {
            if (MediaPlayer.GameHasControl)
                MediaPlayer.Stop();
            if (mCurrentSong != null)
            {
                mCurrentSong.Dispose();
                mCurrentSong = null;
                mCurrentSongFile = string.Empty;
            }
            mContent.Unload();
        }

        public void Dispose()
        {
            // ToList copies the keys because DisposeAudio removes each owner from mSounds, and
            // changing a dictionary while enumerating its live key collection throws.
            foreach (object o in mSounds.Keys.ToList())
            {
                DisposeAudio(o);
            }
            DisposeSong();

            instance = null;
        }

        public void Initialise(GameServiceContainer services)
        {
            // Paths given to PlaySong are resolved under the Content root.
            mContent = new ContentManager(services);
            mContent.RootDirectory = "Content";
        }

        /// <summary>
        /// Muting sets the master effects volume to 0 and unmuting sets it to 1, and both rescale
        /// all instances. The flag also makes SetInstanceVolumePitch and ResumeSound refuse to make
        /// sound.
        /// </summary>
        public void MuteEffects(bool mute)
        {
            mMuteEffects = mute;

            if ( mMuteEffects )
                SetMasterEffectsVolume(0);
            else
                SetMasterEffectsVolume(1);

        }

        public void MuteMusic(bool mute)
        {
            // If music is disallowed or the game lacks media player control, nothing changes, not
            // even the stored flag.
            if (!PELRIVIKGlobal.NoMusicAllowed && MediaPlayer.GameHasControl)
            {
                mMuteMusic = mute;

                if (mMuteMusic)
                    MediaPlayer.Volume = 0;
                else
                    MediaPlayer.Volume = mMasterMusicVolume;
            }
        }

        public void SetMasterEffectsVolume(float volume)
        {
            mMasterEffectsVolume = volume;

            // Set the volume of any effects
            for (int x = 0; x < mSounds.Count; x++)
            {
                object o = mSounds.Keys.ElementAt(x);
                // SetEffectsVolume scales the given full volume by the master, so 0.5 gives
                // instances 0.5.
                SetEffectsVolume(o, 1);
            }
        }

        /// <summary>
        /// Only stores the value. MediaPlayer.Volume picks it up at the next song start, unmute or
        /// fade frame.
        /// </summary>
        public void SetMasterMusicVolume(float volume)
        {
            mMasterMusicVolume = volume;
        }

        public void AddSoundResources(object owner, ResourceManager res)
        {
            foreach (var kvp in res.AudioResources)
            {
                AddSound(owner, kvp.Value);
            }
        }

        /// <summary>
        /// Songs, and effects not flagged Instance, are only recorded in mSounds. An ID this owner
        /// already has is left alone, so the first resource registered under an ID wins in both
        /// maps.
        /// </summary>
        public void AddSound(object owner, AudioResource soundRes)
        {
            // Setup instances
            if (soundRes.Instance && soundRes.Song == null)
            {
                Dictionary<string, SoundEffectInstance> ownersInstances;
                
                // An unknown owner first gets a null placeholder; the new inner dictionary
                // replaces it once an entry is stored.
                if (!mInstances.TryGetValue(owner, out ownersInstances))
                    mInstances.Add(owner, null);
                if (ownersInstances == null)
                    ownersInstances = new Dictionary<string, SoundEffectInstance>();

                SoundEffectInstance sInstance = null;
                if (!ownersInstances.TryGetValue(soundRes.ResourceID, out sInstance))
                {
                    // The instance starts with the resource's loop, volume and pitch; PlaySound
                    // overwrites volume and pitch on every play.
                    sInstance = soundRes.Effect.CreateInstance();
                    sInstance.IsLooped = soundRes.Loop;
                    sInstance.Volume = soundRes.Volume;
                    sInstance.Pitch = soundRes.Pitch;

                    ownersInstances.Add(soundRes.ResourceID, sInstance);
                    mInstances[owner] = ownersInstances;
                }
            }

            //Setup Sounds
            {
                Dictionary<string, AudioResource> ownersSounds;
                if (!mSounds.TryGetValue(owner, out ownersSounds))
                    mSounds.Add(owner, null);
                if (ownersSounds == null)
                    ownersSounds = new Dictionary<string, AudioResource>();

                AudioResource audioRes;
                if (!ownersSounds.TryGetValue(soundRes.ResourceID, out audioRes))
                {
                    ownersSounds.Add(soundRes.ResourceID, soundRes);
                    mSounds[owner] = ownersSounds;
                }
            }
        }

        public SoundEffectInstance GetSoundInstance(object owner, string resourceId)
        {
            return GetInstance(owner, resourceId);
        }

        /// <summary>
        /// While effects are muted, a non-zero volume is ignored entirely, pitch included. Muted
        /// with 0.5 returns at once, but muted with 0 sets the pitch and a volume of 0. The volume
        /// is applied as given, without the master scaling PlaySound uses.
        /// </summary>
        public void SetInstanceVolumePitch(SoundEffectInstance sfInstance, float volume, float pitch)
        {
            if (mMuteEffects && volume > 0)
                return;
            sfInstance.Pitch = pitch;

            if (mMuteEffects && volume == 0 || !mMuteEffects)
                sfInstance.Volume = volume;
        }

        public void PlaySong(string songFile)
        {
            PlaySong(songFile, false);
        }

        public void PlaySong(string songFile, bool immediateLoad)
        {
            PlaySong(songFile, immediateLoad, null);
        }

        /// <summary>
        /// mSongOwner is updated even when the call returns early because the song is already
        /// current or music is muted.
        /// </summary>
        public void PlaySong(string songFile, bool immediateLoad, object owner)
        {
            mSongOwner = owner;
            if (mCurrentSongFile == songFile || mMuteMusic)
                return;

            if (!PELRIVIKGlobal.NoMusicAllowed && MediaPlayer.GameHasControl)
            {
                // While a song is playing and no immediate load is asked for, the new file is only
                // queued. Update fades the old song out over FadeTime and then starts the new one.
                if (mCurrentSong != null && !immediateLoad)
                {
                    mNextSongFile = songFile;
                    mFadeTimer = 0;
                }
                else
                {
                    // An InvalidOperationException from loading or playing is swallowed.
                    // mCurrentSong is set only after Play succeeds, so a failure leaves the song
                    // fields as they were.
                    try
                    {
                        Song s = mContent.Load<Song>(songFile);
                        MediaPlayer.IsRepeating = RepeatMusic;
                        MediaPlayer.Volume = mMasterMusicVolume;
                        MediaPlayer.Play(s);
                        mCurrentSong = s;
                        mCurrentSongFile = songFile;
                        mNextSongFile = null;
                        mFadeCurrentSong = false;
                    }
                    catch (InvalidOperationException) { }
                }
            }
        }

        /// <summary>
        /// Fades out the current song over the course of 1s.
        /// </summary>
        public void FadeCurrentSong()
        {
            mFadeCurrentSong = true;
            mFadeTimer = 0;
        }

        public void PlaySound(object owner, string resourceId)
        {
            // -1 and -2 are markers telling the overload to derive volume and pitch from the
            // resource; -2 is used for pitch because -1 is a valid pitch.
            PlaySound(owner, resourceId, -1, -2);
        }

        public void PlaySound(object owner, string resourceId, float volume, float pitch)
        {
            AudioResource audioRes = GetResource(owner, resourceId);
            if (audioRes != null && !audioRes.IsSong)
            {
                // Example: a Volume of 0.8 plus a variant draw of 0.3 gives 1.1, which is clamped
                // to 1. Pitch is clamped to -1..1, the range SoundEffect accepts.
                if (volume == -1)
                    volume = MathHelper.Clamp(audioRes.Volume + RandomHelper.NextFloat(audioRes.MinVolumeVariant, audioRes.MaxVolumeVariant), 0, 1);

                if (pitch == -2)
                    pitch = MathHelper.Clamp(audioRes.Pitch + RandomHelper.NextFloat(audioRes.MinPitchVariant, audioRes.MaxPitchVariant), -1, 1);
                
                // Instanced sounds never overlap themselves. A stopped instance is restarted,
                // while a playing or paused one only gets its volume and pitch updated.
                if (audioRes.Instance)
                {
                    SoundEffectInstance instance = GetInstance(owner, resourceId);
                    if (instance.State == SoundState.Stopped)
                    {
                        instance.Volume = volume * mMasterEffectsVolume;
                        instance.Pitch = pitch;
                        // Looping is only ever switched on here, never off.
                        if (!instance.IsLooped && audioRes.Loop)
                            instance.IsLooped = true;
                        
                        instance.Play();
                    }
                    else
                    {
                        instance.Volume = volume * mMasterEffectsVolume;
                        instance.Pitch = pitch;
                    }
                }
                else
                {
                    // Sounds without an instance are played and forgotten with a centred pan, so
                    // several copies can overlap and none can be stopped later.
                    audioRes.Effect.Play(volume * mMasterEffectsVolume, pitch, 0f);
                }
            }
        }

        /// <summary>
        /// Stop, pause and resume act only on instanced resources; calls for any other resource do
        /// nothing.
        /// </summary>
        public void StopSound(object owner, string resourceId)
        {
            AudioResource audioRes = GetResource(owner, resourceId);
            if ( audioRes != null && audioRes.Instance)
            {
                SoundEffectInstance instance = mInstances[owner][resourceId];
                if (instance.State != SoundState.Stopped)
                    instance.Stop();
            }
        }

        public void PauseSound(object owner, string resourceId)
        {
            AudioResource audioRes = GetResource(owner, resourceId);
            if (audioRes != null && audioRes.Instance)
            {
                SoundEffectInstance instance = mInstances[owner][resourceId];
                instance.Pause();
            }
        }

        public void ResumeSound(object owner, string resourceId)
        {
            // Muted effects stay silent, so a paused instance stays paused.
            if (mMuteEffects)
                return;

            AudioResource audioRes = GetResource(owner, resourceId);
            if (audioRes != null && audioRes.Instance)
            {
                SoundEffectInstance instance = mInstances[owner][resourceId];
                
                // A stopped instance is played from the start, so this also starts sounds that
                // were never played.
                if (instance.State == SoundState.Paused)
                    instance.Resume();
                else if (instance.State == SoundState.Stopped)
                    instance.Play();
            }
        }

        /// <summary>
        /// Each instance ends up at volume times the master: 0.5 with a master of 0.8 gives 0.4.
        /// Only instanced sounds are touched.
        /// </summary>
        public void SetEffectsVolume(object owner, float volume)
        {
            Dictionary<string, SoundEffectInstance> ownersInstances = GetAllInstances(owner);

            if (ownersInstances != null)
            {
                foreach (var sEffect in ownersInstances)
                {
                    sEffect.Value.Volume = volume * mMasterEffectsVolume;
                }
            }
        }

        /// <summary>
        /// The manager disposes each registered resource's Effect or Song here, along with the
        /// instances, so none of them can be replayed afterwards.
        /// </summary>
        public void DisposeAudio(object owner)
        {
            if (mSongOwner != null && mSongOwner.Equals(owner))
            {
                DisposeSong();
            }
            if (mInstances.ContainsKey(owner))
            {
                foreach (var sEffect in mInstances[owner])
                {
                    sEffect.Value.Dispose();
                }
                mInstances[owner].Clear();
                mInstances.Remove(owner);
            }
            if (mSounds.ContainsKey(owner))
            {
                foreach (var aEffect in mSounds[owner])
                {
                    if (aEffect.Value.IsSong)
                        aEffect.Value.Song.Dispose();
                    else
                        aEffect.Value.Effect.Dispose();
                }
                mSounds[owner].Clear();
                mSounds.Remove(owner);
            }
        }

        public void Update(float dt)
        {
            // A queued song takes priority over a plain fade-out. Both share mFadeTimer and lower
            // the volume from the master to 0, so halfway through at a master of 0.8 the volume is
            // 0.4.
            if (!string.IsNullOrEmpty(mNextSongFile))
            {
                mFadeTimer += dt;
                float fadeAmount = Math.Min(1f, mFadeTimer / FadeTime);

                if (MediaPlayer.GameHasControl && !mMuteMusic)
                    MediaPlayer.Volume = mMasterMusicVolume * (1f - fadeAmount);
 
                // Math.Min caps fadeAmount at exactly 1, so this equality is reached once the
                // timer passes FadeTime.
                if (fadeAmount == 1f)
                {
                    DisposeSong();
                    // Uses immediateLoad false. This still loads at once because DisposeSong
                    // cleared mCurrentSong. The owner that queued the song keeps it, and a song
                    // that fails to start is not tried again on every frame.
                    PlaySong(mNextSongFile, false, mSongOwner);
                    mNextSongFile = null;
                }
            }
            else if (mFadeCurrentSong)
            {
                mFadeTimer += dt;
                float fadeAmount = Math.Min(1f, mFadeTimer / FadeTime);
                if (MediaPlayer.GameHasControl && !mMuteMusic)
                    MediaPlayer.Volume = mMasterMusicVolume * (1f - fadeAmount);
                
                if (fadeAmount == 1f)
                {
                    // Cleared before disposal so the fade-out does not run again on the next
                    // frame.
                    mFadeCurrentSong = false;
                    DisposeSong();
                }
            }
        }

        private static object syncRoot = new Object();
    }
}
