/*
 * Keeps each object's play flag and parameter record. Commands replace state with the caller's
 * AniParameter object rather than a copy, so later edits to that object show up in getState.
 */
using UnityEngine;

/// <summary>
/// アニメーションステートの基盤管理
/// </summary>
public class AniStation:MonoBehaviour {
	
	public delegate void endEvent(bool isAction);
	public endEvent endEventDelegate;
	
	protected bool isEndAnimation;
	public bool isDelegate = true;
	/// <summary>
	/// Starts true, so an animator's end check runs before any play call.
	/// </summary>
	protected bool isPlay = true;
	protected bool isUGUI;

	protected AniParameter state = new AniParameter();

	public virtual void setUGUI(bool isv){
		isUGUI = isv;
	}

	/// <summary>
	/// <para>再生処理用パラメーター</para>
	/// public bool isEndAnimation; - アニメーションが最後に達したらtrueになる
	/// public float speed = 1f;
	/// public string motionVar = "motion";
	/// public int motionId = 999;
	/// public string stateName = string.Empty;
	/// </summary>
	public virtual void play(AniParameter pm){
		state = pm;
		isPlay = true;
	}

	public virtual void stop(){
		isPlay = false;
	}
	
	/// <summary>
	///　反転表示 - playより上
	/// </summary>
	public virtual void reverseplay(string move, AniParameter pm){
		switch(move){
		case "LR":
			// Sets the wrapper's scale outright rather than toggling it, so repeating a flip keeps
			// it flipped; any other move string acts as LR.
			transform.parent.localScale = new Vector3(-1f,1f,1f);
			break;
		case "UD":
			transform.parent.localScale = new Vector3(1f,-1f,1f);
			break;
		case "UDLR":
			transform.parent.localScale = new Vector3(-1f,-1f,1f);
			break;
		default:
			transform.parent.localScale = new Vector3(-1f,1f,1f);
			break;
		}
	}

	public virtual void setVisible(AniParameter pm){
		state = pm;
		// An inactive object also stops receiving Update, so the end check pauses while the object
		// is hidden.
		this.gameObject.SetActive(pm.isVisible);
	}
	public virtual void setLoop(AniParameter pm){
		state = pm;
		state.isLoop = pm.isLoop;
	}
	public virtual void reset(AniParameter pm){
		state = pm;
	}

	/// <summary>
	/// 現在の状態を取得
	/// </summary>
	public virtual AniParameter getState(){
		state.isPlay = isPlay;
		state.isUGUI = isUGUI;
		return state;
	}
}
