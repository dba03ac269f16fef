/*
 * Registers Animator objects and forwards commands to them by name or, with the reserved name
 * "all", to every registered animator in order.
 */
using UnityEngine;

/// <summary>
/// AniController/Animator呼び出し用API
/// </summary>
public class AniCtrAnimator:AniController{
	
	public AniCtrAnimator(string evname = null):base(evname){

	}

	/// <summary>
	/// オブジェクトを追加します。
	/// </summary>
	public void add(GameObject childgobj, bool isugui = false){
		Animator ani = childgobj.GetComponent<Animator>();
		
		if(ani != null){
			// The station component is listed before setParent runs, so the wrapper's number is
			// the new 1-based count; for example, the third animator gets parentAnt3.
			AniStAnimator ss = childgobj.AddComponent<AniStAnimator>();
			ss.animator = ani;
			
			aniListStAnt.Add(ss);
			
			ss.setUGUI(isugui);
			
			// ユーザーインターフェース以外に使用する場合
			if(!isugui){
				setParent(childgobj, "Ant" + aniListStAnt.Count.ToString());
			}else{
				// UI animators get no wrapper and are set to loop.
				AniParameter st = new AniParameter();
				st.isLoop = true;
				ss.setLoop(st);
			}

		}else{
			nullOutputLog(childgobj.name+"<Animator>");
		}
	}
	
	/// <summary>
	/// Returns null when the name matches no animator.
	/// </summary>
	public AniStAnimator getAniStation(string name){
		setFind(name);
		return aniStAnt;
	}
	
	/// <summary>
	/// ・play	- オブジェクトと傾向の再生。すでに割り当たっている場合は再生
	/// ・stop	- 再生中のオブジェクトのアニメーションと傾向を停止
	/// ・playback	    - プロパティの速度に -1.0倍を掛けて再生
	/// ・playforward	- 2倍速もの再生処理プロパティの速度の２倍を掛ける
	/// ・skip	        - プロパティの速度に１００倍を掛けて再生
	/// ・visible	    - ゲームオブジェクトの表示/非表示
	/// ・loop		    - ループアニメーションの設定
	/// ・reset		    - ストーリーの傾向状態をリセット
	/// </summary>
	public override void action(string name, string ctr, AniParameter pm = null){
		base.action(name, ctr, pm);
		if(name == "all"){
			float speed = aniParam.speed;		// every object starts from the caller's speed
			foreach(AniStAnimator ss in aniListStAnt){
				aniParam.speed = speed;
				setAction<AniStAnimator>(ss, ctr);
			}

		}else if(setFind(name)){
			setAction<AniStAnimator>(aniStAnt, ctr);

		}
	}

}
