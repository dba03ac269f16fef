/*
 * Shows text in a message window, either at once or one character every wait seconds, and lets
 * taps hurry it or close it. Play replaces the text and PlayAdd appends a line; both stop any
 * running display and start Process again. A first tap while typing shows the whole text. When
 * next is set, a later tap releases the wait. After that the delegate runs and the one-shot closed
 * flag is raised.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using BattleUIBase;

namespace Battle
{
	public class UIWindowMessage : UIBase
	{
		// メッセージウィンドウ
		public UIText _message;

		// 文章
		public string text;

		// 1文字表示の待ち
		public float wait;

		// 待ってから閉じる
		public bool next;

		// エンドキーを表示するビュー
		public UIImage _Arrow;


		// メッセージ処理終了、今文字表示していたらフラグは立たない
		private bool mIsFinished = false;

		// メッセージウィンドウをタップした
		private bool mIsClicked = false;

		// 閉じたことにする
		private bool mIsClosed = false;

		// ウィンドウをタップしたらおこなうイベント
		private Action mAction = null;

		// 実行中のメッセージ表示処理
		private Coroutine mProcess = null;

		/*
		 * 閉じたかどうかの判定
		 * 		参照したらフラグがおりるので、一回限り使える
		 */
		public bool isClosed
		{
			get
			{
				// Reading clears the flag, so only the first read after a finish returns true.
				bool r = mIsClosed;
				mIsClosed = false;
				return r;
			}
		}

		private IEnumerator Start()
		{
			// The click handler is registered here, and text set in the inspector plays at once
			// with next false.
			view.AddEventTriggerCallback( OnClick, EventTriggerType.PointerClick );
			_Arrow.SetActive( false );

			if ( string.IsNullOrEmpty( text ) == false ) { Play( text, wait ); }

			yield return null;
		}
		
		private void Update()
		{

		}

//==============================================
//==============================================

		/*
		 * メッセージ表示
		 * 
		 * @param		tText		表示するメッセージ
		 * @param		tWait		1文字表示の待ち
		 * @param		tNext		待ってから閉じる
		 * 
		 */
		public void Play( string tText="", float tWait=0, bool tNext=false )
		{
			// Turns literal backslash-n sequences into real line breaks.
			text = tText.Replace( "\\n", "\n" );
			wait = tWait;
			next = tNext;

			// Stopping the old Process means its delegate never runs and its closed flag is never
			// raised.
			if ( mProcess != null ) { StopCoroutine( mProcess ); _Arrow.SetActive( false ); }
			mProcess = StartCoroutine( Process() );
		}

		/*
		 * 追加メッセージ表示
		 */
		public void PlayAdd( string tText, float tWait = 0, bool tNext = false )
		{
			if ( string.IsNullOrEmpty( text ) == true )
			{
				text = tText.Replace( "\\n", "\n" );	// 改行文字置換
			}
			else
			{
				text += "\n" + tText.Replace( "\\n", "\n" );	// 改行文字置換
			}

			wait = tWait;
			next = tNext;

			if ( mProcess != null ) { StopCoroutine( mProcess ); _Arrow.SetActive( false ); }
			mProcess = StartCoroutine( Process() );
		}
		
		/*
		 * メッセージ表示処理
		 * 
		 * @return		なし
		 * 
		 */
		private IEnumerator Process()
		{
			mIsFinished = false;
			mIsClicked = false;
			mIsClosed = false;

			// A wait of 0 or empty text shows everything at once.
			if ( wait == 0 || string.IsNullOrEmpty( text ) == true )
			{
				_message.text = text;
			}
			else
			{
				_Arrow.SetActive( false );

				int l = text.Length;
				for ( int i = 0; i < l; ++i )
				{
					_message.text = text.Substring( 0, i+1 );
					yield return new WaitForSeconds( wait );

					// Checked after each wait, so a tap shows the full text at the next step.
					if ( mIsFinished )
					{
						// すぐに全文表示してしまう
						_message.text = text;
						break;
					}
				}
			}

			mIsFinished = true;

			if ( next )
			{
				_Arrow.SetActive( true );

				// Polls every frame until a tap comes after typing has ended.
				while( mIsClicked == false )
				{
					yield return null;
				}

				_Arrow.SetActive( false );
			}

			if ( mAction != null )
			{
				mAction();
			}

			mIsClosed = true;
		}

		public void SetOnClickDelegate( Action tAction )
		{
			mAction = tAction;
		}

		/*
		 * タップ処理
		 * 
		 * @return		なし
		 * 
		 */
		private void OnClick( string tIdentity, UIView tVew, EventTriggerType tType )
		{
			// The first tap ends typing; any later tap counts as the close tap.
			if ( mIsFinished == false )
			{
				mIsFinished = true;
			}
			else
			{
				mIsClicked = true;
			}
		}
	}
}
