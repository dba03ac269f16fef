/*
 * Builds the battle's 3D space under this object and moves its camera. Background and effect
 * prefabs are loaded from Resources as children, and each side is made as a Space_Player or
 * Space_Enemy around this object and loaded by its own coroutine. Hit effects are placed and
 * hidden ahead of time. Camera moves share mCameraPosition and mCameraMoved: the first zoom or pan
 * records where the camera started, and ReturnCameraPosition eases back there. LoadEnemy has to
 * finish before any call that indexes enemy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	// バトルの3D空間：カメラ、背景、敵・味方のモデル、ヒットエフェクト
	public class Space : MonoBehaviour
	{
		public Camera spaceCamera;
		public Camera characterCamera;

		public GameObject _ModelEnemy_Prefab;
		public GameObject _ModelPlayer_Prefab;

		public Space_Player player;
		public Space_Enemy enemy;

		// 味方の攻撃が当たったときに表示（ModelPlayer）
		public GameObject effectHit;
		// 敵の攻撃が当たったときに表示（ModelEnemy）
		public GameObject effectHitPlayer;

		// 命中・射撃まで待つ間 true
		public bool effectHitWaitting;
		public bool effectShootWaitting;

		private Vector3 mCameraPosition;
		private bool mCameraMoved;

		// プレハブをこの空間の子として追加
		public T AddPrefab<T>(GameObject prefab) where T : Component
		{
			if (prefab == null)
			{
				return null;
			}
			GameObject tObject = Instantiate(prefab, transform);
			// Gives null when the copy has no T, and the copy stays in the scene either way.
			return tObject.GetComponent<T>();
		}

		private GameObject AddPrefab(string tPath, Transform tParent)
		{
			if (string.IsNullOrEmpty(tPath))
			{
				return null;
			}
			// A missing path and a missing resource both give null with nothing instantiated, so
			// LoadBackground can be passed an empty effect path.
			GameObject prefab = Resources.Load<GameObject>(tPath);
			return prefab != null ? Instantiate(prefab, tParent) : null;
		}

		// 背景とその演出
		public IEnumerator LoadBackground(string tPath, string tEffectPath)
		{
			AddPrefab(tPath, transform);
			AddPrefab(tEffectPath, transform);
			yield return null;
		}

		public IEnumerator LoadPlayer(List<UnitPlayer> tUnit)
		{
			player = new Space_Player(this);
			yield return StartCoroutine(player.Load(tUnit));
		}

		public IEnumerator LoadEnemy(List<UnitEnemy> tUnit)
		{
			enemy = new Space_Enemy(this);
			yield return StartCoroutine(enemy.Load(tUnit));
		}

		// 味方の攻撃のヒットエフェクトを敵の位置に用意（表示は命中時）
		public IEnumerator LoadEffectHit(int tTarget, string tPath, bool tWait)
		{
			// Only one player-side hit effect exists at a time, because the previous one is
			// destroyed before the new one takes its place.
			if (effectHit != null)
			{
				Destroy(effectHit);
			}
			effectHit = AddPrefab(tPath, transform);
			if (effectHit != null)
			{
				effectHit.transform.localPosition = enemy[tTarget].transform.localPosition;
				effectHit.SetActive(false);
			}
			// Stays false when no effect was made, whatever tWait asks.
			effectHitWaitting = tWait && effectHit != null;
			yield return null;
		}

		// 敵の攻撃のヒットエフェクトを味方のステータス上に用意（表示は命中時）
		public IEnumerator LoadEffectStatus(int tTarget, string tPath, UIWindowPlayer tWindow)
		{
			if (effectHitPlayer != null)
			{
				Destroy(effectHitPlayer);
			}
			effectHitPlayer = AddPrefab(tPath, tWindow != null ? tWindow.transform : transform);
			if (effectHitPlayer != null)
			{
				effectHitPlayer.SetActive(false);
			}
			yield return null;
		}

		private void SaveCameraPosition()
		{
			// Only the first move of a sequence records the position, so later zooms and pans
			// still return to the starting point, not to the last target.
			if (!mCameraMoved)
			{
				mCameraPosition = spaceCamera.transform.localPosition;
				mCameraMoved = true;
			}
		}

		private IEnumerator MoveCamera(Vector3 tTo, float tDuration)
		{
			Transform tTrans = spaceCamera.transform;
			Vector3 tFrom = tTrans.localPosition;
			for (float t = 0f; t < tDuration; t += Time.deltaTime)
			{
				// With easeOutQuad, at half the duration the factor is -0.5*(0.5-2) = 0.75, so
				// three quarters of the way is covered. A zero duration skips the loop.
				tTrans.localPosition = BattleUIBase.UITween.GetValue(tFrom, tTo, t / tDuration, BattleUIBase.UITween.ProcessType.Ease, BattleUIBase.UITween.EaseType.easeOutQuad);
				yield return null;
			}
			tTrans.localPosition = tTo;
		}

		// 敵モデルへズーム（tZ は元のカメラ位置からの前後）
		public IEnumerator ZoomEnemyModel(int tTarget, float tTime, float tZ)
		{
			SaveCameraPosition();
			// The offset is from the saved z, not the current one: saved z -10 with tZ 4 gives z
			// -6.
			yield return StartCoroutine(MoveCamera(new Vector3(enemy[tTarget]._x, mCameraPosition.y, mCameraPosition.z + tZ), tTime));
		}

		// 敵モデルの前へカメラを移動（tZ はカメラの z）
		public void PanEnemyModel(int tTarget, float tZ)
		{
			SaveCameraPosition();
			// Jumps at once, and here tZ is an absolute z rather than an offset.
			spaceCamera.transform.localPosition = new Vector3(enemy[tTarget]._x, mCameraPosition.y, tZ);
		}

		public IEnumerator ReturnCameraPosition()
		{
			// Does nothing when there has been no zoom or pan since the last return.
			if (mCameraMoved)
			{
				yield return StartCoroutine(MoveCamera(mCameraPosition, 0.3f));
				mCameraMoved = false;
			}
		}
	}
}
