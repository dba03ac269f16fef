/*
 * Fills an extra unit panel with a battle-type icon and the unit's name. ShowState reads
 * battle_type from the unit's master table and loads the texture whose path ends in that value
 * minus one, padded to two digits (battle_type 1 gives 00). It wraps the texture in a sprite and
 * only then sets the name, so a missing texture leaves both icon and name unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using BattleUIBase;

namespace Battle
{
    public class UIWindowPlayerExt : UIView
    {
        public Image _BattleType;
        public Text _name;

        public Image battleType
        {
            get { return _BattleType; }
        }

        public Text Name
        {
            get { return _name; }
        }

        public void ShowState(UnitBase tUnit)
        {
            int cTexture = (int)tUnit.master["battle_type"];
            string pass = string.Format( "images/ic090000990{0:D2}", (cTexture-1) );
            Texture2D tex = Resources.Load( pass ) as Texture2D;
            if( tex == null )
            {
                Debug.Log( pass + " is not found" );
                return;
            }

            Sprite cS = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
            if (cS == null)
            {
                Debug.Log(cS + " is null");
                return;
            }
            battleType.sprite = cS;
            Name.text = tUnit.name;
        }

    }
}
