/*
 * Plays and stops a ParticleSystem; speed values are ignored, so the speed commands simply restart
 * the effect.
 */
using UnityEngine;

/// <summary>
/// コンポーネント:Particle版
/// </summary>
public class AniStParticle:AniStation{
	public ParticleSystem particle;
	
	public override void play(AniParameter pm){
		base.play(pm);
		particle.Play();
	}
	
	public override void stop(){
		base.stop();
		particle.Stop();
	}
	
	public override void reverseplay(string move, AniParameter pm){
		base.reverseplay(move,pm);
		this.play(pm);
	}
}
