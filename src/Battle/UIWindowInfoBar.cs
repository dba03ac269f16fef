using UnityEngine;
using BattleUIBase;

namespace Battle
{
	public class UIWindowInfoBar : UIBase
	{
		// メッセージ
		public UIText message;

		/*
		 * メッセージ表示
		 * 
		 * @param		tText		文字
		 * @param		tDelay		表示遅延
		 * @param		tDuration	フェードイン時間
		 * 
		 */
		public void SetMessage( string tText, float tDelay=0.0f, float tDuration=0.25f )
		{
			if ( message != null )
			{
				message.StopAndResetTweenAll();
				message.text = tText;

				// テキストが空でなければフェードイン
				if ( string.IsNullOrEmpty( tText ) == false )
				{
					message.PlayTween( "FadeIn", tDelay, tDuration );
				}
			}
		}

		/*
		 * メッセージフェードアウト
		 * 
		 * @param		tDelay		表示遅延
		 * @param		tDuration	フェードアウト時間
		 * 
		 */
		public void FadeOutMessage( float tDelay=0.0f, float tDuration=0.25f )
		{
			if ( message != null )
			{
				message.PlayTween( "FadeOut", tDelay, tDuration );
			}
		}

		/*
		 * フェードイン
		 * 		フェードインと同じタイミングでメッセージも非表示にしておく
		 * 
		 * @param		tDelay			表示遅延
		 * @param		tDuration		演出時間
		 * @return		なし
		 * 
		 */
		public new void FadeIn( float tDelay=0.0f, float tDuration=0.1f )
		{
			if( message != null )
			{
				message.text = string.Empty;
			}

			base.FadeIn( tDelay, tDuration );

		}
	}
}
