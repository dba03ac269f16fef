/*
 * Hands out AudioChannels from a pool kept on one manager object. Play scans the pool once. With
 * tExclusive it returns the channel already playing the same clip; otherwise it takes the first
 * channel that has finished. Only when none has finished does it add another AudioSource, so the
 * pool grows to the largest number of clips heard at once. StopAll stops the channels but keeps
 * them for reuse.
 */
namespace BattleUIBase
{
    using System.Collections.Generic;

    using UnityEngine;

    // Plays clips (the battle's voices) on as many channels as are needed at once. It lives on an object named
    // "AudioManager" that outlasts scene loads; it is made on first use.
    public class AudioManager : MonoBehaviour
    {
        private static AudioManager mInstance = null;

        private List<AudioChannel> mChannelList = new List<AudioChannel>();

        void Awake()
        {
            // A manager placed in a scene registers itself here, so the lazy getter finds it
            // instead of making another.
            mInstance = this;
        }

        private static AudioManager instance
        {
            get
            {
                if (mInstance == null)
                {
                    GameObject tObject = new GameObject("AudioManager");
                    DontDestroyOnLoad(tObject);
                    mInstance = tObject.AddComponent<AudioManager>();
                }
                return mInstance;
            }
        }

        // tExclusive: a clip that is still playing is not started again
        public static AudioChannel Play(AudioClip tClip, bool tExclusive)
        {
            if (tClip == null)
            {
                return null;
            }

            AudioManager tManager = instance;
            AudioChannel tFreeChannel = null;
            foreach (AudioChannel tChannel in tManager.mChannelList)
            {
                // Exclusive playback hands back the playing channel instead of starting the same
                // clip a second time.
                if (tChannel.isPlaying == true)
                {
                    if ((tExclusive == true) && (tChannel.clip == tClip))
                    {
                        return tChannel;
                    }
                }
                else if (tFreeChannel == null)
                {
                    tFreeChannel = tChannel;
                }
            }

            if (tFreeChannel == null)
            {
                tFreeChannel = new AudioChannel(tManager.gameObject.AddComponent<AudioSource>());
                tManager.mChannelList.Add(tFreeChannel);
            }
            tFreeChannel.Play(tClip);
            return tFreeChannel;
        }

        public static void StopAll()
        {
            // Does not create the manager; with none there is nothing to stop.
            if (mInstance == null)
            {
                return;
            }

            foreach (AudioChannel tChannel in mInstance.mChannelList)
            {
                tChannel.Stop();
            }
        }
    }
}
