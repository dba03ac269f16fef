/*
 * Sets up one entry of the turn strip. The first entry always uses frame 0, while later entries
 * use frame 1 for side 0 and frame 2 for any other side. The width follows the chosen atlas
 * sprite, and entries stack 68 apart starting at -8, so index 2 sits at -144. The code label shows
 * only when its text is non-empty.
 */
using UnityEngine;
using BattleUIBase;

namespace Battle
{
	public class UIWindowTurnElement : UIBase
	{
		public UIImage face;
		public UIText code;

		public void Set(int tIndex, int tSide, Sprite tFace, string tCode )
		{
			UIImage cImage = this.view as UIImage;
			string cAtlas;
			if (tIndex == 0)
			{
				cAtlas = "UIWindowTurn_Frame_0";
			}
			else if (tSide == 0)
			{
				cAtlas = "UIWindowTurn_Frame_1";
			}
			else
			{
				cAtlas = "UIWindowTurn_Frame_2";
			}
			cImage.SetAtlasSprite(cAtlas);
			view._w = cImage.GetAtlasSpriteWidth(cAtlas);
			view._y = -8 -(tIndex * 68);

            face.sprite = tFace;
			face._x = 0f;
			face._y = 0f;

            if (!string.IsNullOrEmpty(tCode))
			{
				code.SetActive(true);
                code.text = tCode;
			}
			else
			{
                code.SetActive(false);
                code.text = string.Empty;
			}
		}
		void Start()
		{
		}
		void Update()
		{
		}
	}
}
