/*
 * Manages the model sets of a battle scene. The base class applies visibility, render layer and
 * animation speed to every model in mModel and zooms the shared camera, while the enemy and player
 * subclasses fill mModel from unit lists inside coroutines. Load must have finished assigning
 * mModel before the loop methods run. Models are created hidden, so callers reveal them later with
 * SetActive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
	public class Space_Base
	{
		public    enum PositionType
		{
			Status,
			Effect,
		}

		protected Space         mSpace;
		protected ModelBase[]   mModel;
        
		public Space_Base ()
		{
		}

		/// <summary>
		/// Eases the camera 2 units forward along local z with easeOutQuad. With a 0.3 duration and
		/// 0.25 frames, the second frame gives a rate of 1.67, which is clamped to 1 so the camera
		/// stops exactly at tTo.
		/// </summary>
		public IEnumerator Zoom (float tDuration = 0.3f)
		{
			float				tTime = 0;
			Transform			tTrans = mSpace.spaceCamera.transform;
			Vector3				tFrom = tTrans.localPosition;
			Vector3				tTo = new Vector3(tFrom.x, tFrom.y, tFrom.z + 2);

			while (tTime < tDuration) {
				tTime += Time.deltaTime;

				float			tRate = tTime / tDuration;

				if (tRate > 1) {
					tRate = 1;
				}

				tTrans.localPosition = BattleUIBase.UITween.GetValue (tFrom, tTo, tRate, BattleUIBase.UITween.ProcessType.Ease, BattleUIBase.UITween.EaseType.easeOutQuad);

				yield return null;
			}
		}

		public void SetActive (bool tState)
		{
			for (int i = 0; i < mModel.Length; i++) {
                // Models marked invalid are always hidden, whatever tState says.
                if(mModel[i].invalid == false)
				    mModel[i].SetActive (tState);
                else
                    mModel[i].SetActive(false);
            }
		}

		public void SetLayer (int tLayer)
		{
			for (int i = 0; i < mModel.Length; i++) {
				mModel[i].SetLayer (tLayer);
			}
		}

		public void ResetLayer ()
		{
			for (int i = 0; i < mModel.Length; i++) {
				mModel[i].ResetLayer ();
			}
		}

		public void SetAnimationSpeed (float tSpeed)
		{
			for (int i = 0; i < mModel.Length; i++) {
				mModel[i].SetAnimationSpeed (tSpeed);
			}
		}
	}

	// 敵スペース
	public class Space_Enemy : Space_Base
	{
		public Space_Enemy (Space tSpace)
		{
			mSpace = tSpace;
		}

		// モデルアクセサ
		public ModelEnemy this[int tTarget]
		{
			get {
				// The as cast yields null if the stored model is not a ModelEnemy.
				return mModel[tTarget] as ModelEnemy;
			}
		}

		public IEnumerator Load (List<UnitEnemy> tUnit)
		{
			List<ModelEnemy> tModel = new List<ModelEnemy> ();

			int				l;
			int				i;

			// プレハブからモデルを読み込み
			l = tUnit.Count;
			for (i = 0; i < l; i++) {
				tModel.Add (mSpace.AddPrefab<ModelEnemy> (mSpace._ModelEnemy_Prefab));
				tModel[i].SetActive (false);
				// Each model's Load is awaited before the next prefab is added, so units load one
				// at a time.
				yield return mSpace.StartCoroutine (tModel[i].Load (mSpace, tUnit[i]));
			}

			// 横並びにしたときの幅を計算
			float			tw = 0;
			for (i = 0; i < l; i++) {
				float		w = tModel[i]._w;
				tw += w;
			}

			float			x = -tw * 0.5f;
			for (i = 0; i < l; i++) {
				// The horizontal position comes from the unit's own axis_x.
				tModel[i]._x = tUnit[i].axis_x;
				tModel[i].name = tUnit[i].name;
				// Only living units get the entry animation, and it is started without being
				// awaited.
				if (true == tUnit[i].exist && tUnit[i].hp > 0) {
					mSpace.StartCoroutine (tModel[i].StartPopAnimation ());
				}
			}

			// ListをArrayに変換しておく
			mModel = tModel.ToArray ();

			yield return null;
		}
	}

	// プレイヤースペース
	public class Space_Player : Space_Base
	{
		public Space_Player (Space tSpace)
		{
			mSpace = tSpace;
		}

		public ModelPlayer this[int tTarget]
		{
			get {
				return mModel[tTarget] as ModelPlayer;
			}
		}

		/// <summary>
		/// Unlike the enemy path, player models get no per-model Load and no positioning, only a
		/// name.
		/// </summary>
		public IEnumerator Load (List<UnitPlayer> tUnit)
		{
			List<ModelPlayer> tModel = new List<ModelPlayer> ();

			int				l;
			int				i;

			// プレハブからモデルを読み込み
			l = tUnit.Count;
			for (i = 0; i < l; i++) {
				tModel.Add (mSpace.AddPrefab<ModelPlayer> (mSpace._ModelPlayer_Prefab));
				tModel[i].SetActive (false);
			}

			for (i = 0; i < l; i++) {
				tModel[i].name = tUnit[i].name;
			}

			// ListをArrayに変換しておく
			mModel = tModel.ToArray ();

			yield return null;
		}
	}
}
