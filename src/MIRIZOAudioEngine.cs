/*
 * Plays short sound cues by name and reports how many copies of a cue are still sounding.
 * PlaySound loads a cue's WAV once, caches it and starts a new instance on each call.
 * HowManyActive disposes and drops the instances that have stopped before it counts the rest.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace TimeGuy
{
    /// <summary>
    /// Singleton that plays the sound cues by name and counts how many of each are playing. Each
    /// cue is a WAV in Content/Sounds, loaded the first time it is played.
    /// </summary>
    public class MIRIZOAudioEngine
    {
        private static MIRIZOAudioEngine instance;

        private Dictionary<string, SoundEffect> sounds = new Dictionary<string, SoundEffect>();
        private Dictionary<string, List<SoundEffectInstance>> playing = new Dictionary<string, List<SoundEffectInstance>>();

        public static MIRIZOAudioEngine GetInstance()
        {
            if (instance == null)
            {
                instance = new MIRIZOAudioEngine();
            }
            return instance;
        }

        private MIRIZOAudioEngine()
        {
        }

        public void PlaySound(string name)
        {
            if (!sounds.ContainsKey(name))
            {
                using (Stream stream = TitleContainer.OpenStream("Content/Sounds/" + name + ".wav"))
                {
                    sounds[name] = SoundEffect.FromStream(stream);
                }
                // Made together with the cached sound, so playing[name] exists whenever sounds has
                // the name.
                playing[name] = new List<SoundEffectInstance>();
            }

            SoundEffectInstance sound = sounds[name].CreateInstance();
            sound.Play();
            playing[name].Add(sound);
        }

        public int HowManyActive(string name)
        {
            if (!playing.ContainsKey(name))
            {
                // A cue that was never played has no list.
                return 0;
            }

            // Pruning happens only here, so a cue's stopped instances stay in its list until
            // someone asks for that cue's count.
            playing[name].RemoveAll(sound =>
            {
                if (sound.State != SoundState.Stopped)
                {
                    return false;
                }
                sound.Dispose();
                return true;
            });
            return playing[name].Count;
        }
    }
}
