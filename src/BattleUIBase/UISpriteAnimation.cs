namespace BattleUIBase
{
    using UnityEngine;

    // A sprite animation asset (Resources "SpriteAnimations/..."): its frames, shown interval seconds each.
    public class UISpriteAnimation : ScriptableObject
    {
        public Sprite[] frames = new Sprite[0];
        public float interval = 1.0f / 30.0f;
    }
}
