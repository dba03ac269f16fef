/*
 * Wraps the Image component for sprite, color and fill type. Sprites can be switched by name from
 * the serialized atlas array, without loading anything.
 */
namespace BattleUIBase
{
    using UnityEngine;
    using UnityEngine.UI;

    // A view that shows an Image; its sprites can be picked by name from the view's atlas.
    [RequireComponent(typeof(Image))]
    public class UIImage : UIView
    {
        public Sprite[] atlas = new Sprite[0];
        public MaterialType materialType = MaterialType.Default;
        public float materialValue = 0;

        public Sprite sprite
        {
            get
            {
                return _image.sprite;
            }

            set
            {
                _image.sprite = value;
            }
        }

        public Color color
        {
            get
            {
                return _image.color;
            }

            set
            {
                _image.color = value;
            }
        }

        public Image.Type type
        {
            get
            {
                return _image.type;
            }

            set
            {
                _image.type = value;
            }
        }

        private Sprite GetAtlasSprite(string tName)
        {
            // A linear search by name that skips null slots. With duplicate names, the first in
            // array order wins.
            foreach (Sprite tSprite in atlas)
            {
                if ((tSprite != null) && (tSprite.name == tName))
                {
                    return tSprite;
                }
            }
            return null;
        }

        public void SetAtlasSprite(string tName)
        {
            Sprite tSprite = GetAtlasSprite(tName);
            // An unknown name leaves the current sprite as it is instead of clearing it.
            if (tSprite != null)
            {
                _image.sprite = tSprite;
            }
        }

        public float GetAtlasSpriteWidth(string tName)
        {
            Sprite tSprite = GetAtlasSprite(tName);
            if (tSprite == null)
            {
                // Gives 0 for an unknown name; otherwise it gives the width in pixels of the
                // sprite's rect in its texture.
                return 0;
            }
            return tSprite.rect.width;
        }
    }
}
