/*
 * Wraps one AudioSource and notes when its current clip should end, so AudioManager can reuse the
 * channel once that time has passed.
 */
namespace BattleUIBase
{
    using UnityEngine;

    // One AudioSource of the AudioManager; it is free again when its clip has played through.
    public class AudioChannel
    {
        private AudioSource mSource = null;
        private float mEndTime = 0;

        public AudioChannel(AudioSource tSource)
        {
            mSource = tSource;
        }

        public AudioClip clip
        {
            get
            {
                return mSource.clip;
            }
        }

        public bool isPlaying
        {
            get
            {
                // Needs both the source playing and the end time not yet reached.
                // realtimeSinceStartup counts real time and is unaffected by Time.timeScale.
                return (mSource != null) && mSource.isPlaying && (Time.realtimeSinceStartup < mEndTime);
            }
        }

        public void Play(AudioClip tClip)
        {
            mSource.clip = tClip;
            mSource.Play();
            mEndTime = Time.realtimeSinceStartup + tClip.length;
        }

        public void Stop()
        {
            if (mSource != null)
            {
                mSource.Stop();
            }
        }
    }
}
