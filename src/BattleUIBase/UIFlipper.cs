namespace BattleUIBase
{
    using UnityEngine;
    using UnityEngine.UI;

    // Plays a UISpriteAnimation on the Image of its object over game time; UIView.GetFlipper finds it by its identity.
    // A one-shot effect takes itself away when its last frame has been shown.
    [RequireComponent(typeof(Image))]
    public class UIFlipper : MonoBehaviour
    {
        public string identity = null;
        public UISpriteAnimation spriteAnimation = null;
        public float delay = 0;
        public bool destroyOnFinish = true;

        private bool mPlaying = false;
        private float mTime = 0;

        // A negative delay keeps the flipper's own
        public void Play(float tDelay = -1)
        {
            if (tDelay >= 0)
            {
                delay = tDelay;
            }
            mTime = 0;
            mPlaying = true;
        }

        void Update()
        {
            if (mPlaying == false)
            {
                return;
            }

            mTime += Time.deltaTime;
            float tTime = mTime - delay;
            if (tTime < 0)
            {
                return;
            }

            int tFrame = 0;
            if ((spriteAnimation != null) && (spriteAnimation.interval > 0))
            {
                tFrame = (int)(tTime / spriteAnimation.interval);
            }
            if ((spriteAnimation == null) || (tFrame >= spriteAnimation.frames.Length))
            {
                mPlaying = false;
                if (destroyOnFinish == true)
                {
                    Destroy(gameObject);
                }
                return;
            }
            GetComponent<Image>().sprite = spriteAnimation.frames[tFrame];
        }
    }
}
