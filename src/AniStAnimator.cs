/*
 * Drives an Animator on one registered object: play and stop set its speed and motion parameter.
 * Each frame, Update watches layer 0 and either raises endEventDelegate at the end of a
 * non-looping clip or halts a looping clip that was not asked to loop.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// コンポーネント:Animator版
/// </summary>
public class AniStAnimator:AniStation,IPointerClickHandler {
	
	public Animator animator;
	public clickAction clickActionDelegate;
	public delegate void clickAction(string gobjName);
	
	//ステータス情報取得
	public void Start () {
		state.isLoop = this.animator.GetCurrentAnimatorStateInfo(0).loop;
		this.setLoop(state);
	}
	
	/// <summary>
	/// アニメーションを見て、endEventを作動させる/止める
	/// </summary>
	public void Update () {
		float normalizedTime;
		AnimatorStateInfo animinfo = this.animator.GetCurrentAnimatorStateInfo(0);
		
		// Only the fraction of the current cycle counts: a normalizedTime of 2.97 gives 0.97,
		// which passes the 0.95 trigger. Clearing isPlay makes the end signal fire once until play
		// is called again.
		normalizedTime = animinfo.normalizedTime % 1.0f;
		
		// 再生時間：95％をトリガーに終了サインをだす
		if(normalizedTime >= 0.95f && isPlay){
			if(!animinfo.loop){
				if(endEventDelegate != null)
    				endEventDelegate(isDelegate);
				
				isPlay = false;
				state.isEndAnimation = true;
			}else if(!state.isLoop){
				this.stop();
			}
		}
	}
	
	//アニメーション再生
	public override void play(AniParameter pm){
		base.play(pm);
		// Animatorパラメーター
		state.motionVar	= pm.motionVar;		// Valiavleパラメーター
		state.motionId	= pm.motionId;		// Valiavleパラメーター
		state.speed		= pm.speed;			// 再生スピード
		
		// 999, the AniParameter default, leaves the motion parameter untouched.
		if(state.motionId != 999){
			animator.SetInteger(state.motionVar, state.motionId);
		}
		animator.speed = pm.speed;
	}
	
	//再生停止
	public override void stop(){
		base.stop();
		state.speed = 0f;
		animator.speed = state.speed;
	}
	
	//反転再生
	public override void reverseplay(string move, AniParameter pm){
		base.reverseplay(move,pm);
		this.play(pm);
	}
	
	//リセット処理
	public override void reset(AniParameter pm){
		//アニメーションをリセットして、ｍｏｔが0に戻す
		animator.Play(pm.stateName, 0, 0f);
		this.stop();
		pm.isEndAnimation = false;
		
		base.reset(pm);
	}
	
		
	/// <summary>
	/// オブジェクトがクリックされた時に実行する
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnPointerClick(PointerEventData eventData){
	}
	
}
