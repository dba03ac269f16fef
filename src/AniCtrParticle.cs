/*
 * Registers ParticleSystem objects, each wrapped by setParent with its rotation moved onto the
 * wrapper, and forwards commands to one of them by name or to all of them with "all".
 */
using UnityEngine;

/// <summary>
/// AniController/Particle呼び出し用API
/// </summary>
public class AniCtrParticle:AniController {

	/// <summary>
	/// No event system is looked up for particles.
	/// </summary>
	public AniCtrParticle():base(null){

	}

	/// <summary>
	/// オブジェクトを追加します。
	/// </summary>
	public void add(GameObject childgobj){
		ParticleSystem pat = childgobj.GetComponent<ParticleSystem>();

		if(pat != null){
			AniStParticle ss = childgobj.AddComponent<AniStParticle>();
			ss.particle = pat;

			aniListStPat.Add(ss);

			setParent(childgobj, "Ps" + aniListStPat.Count.ToString(), true);
		}else{
			nullOutputLog(childgobj.name+"<ParticleSystem>");
		}
	}

	/// <summary>
	/// Returns null when the name matches no registered particle.
	/// </summary>
	public AniStParticle getAniStaion(string name){
		setFind(name);
		return aniStPat;
	}

	/// <summary>
	/// ・play	- オブジェクトのパーティクルシステム再生
	/// ・stop	- オブジェクトのパーティクルシステム停止
	/// ・playback	    - プロパティの速度に -1.0倍を掛けて再生
	/// ・playforward	- 2倍速もの再生処理プロパティの速度の２倍を掛ける
	/// ・skip	        - プロパティの速度に１００倍を掛けて再生
	/// ・visible	    - ゲームオブジェクトの表示/非表示
	/// ・loop		    - ループアニメーションの設定
	/// ・reset		    - ストーリーの傾向状態をリセット
	/// </summary>
	public override void action(string name, string ctr , AniParameter param = null){
		// The base call stores the parameters that setAction reads.
		base.action(name, ctr, param);

		if(name != "all"){
			if(setFind(name)){
				setAction<AniStParticle>(aniStPat, ctr);
			}

		}else{
			float speed = aniParam.speed;		// every object starts from the caller's speed
			foreach(AniStParticle ss in aniListStPat){
				aniParam.speed = speed;
				setAction<AniStParticle>(ss, ctr);
			}
		}
	}
}
