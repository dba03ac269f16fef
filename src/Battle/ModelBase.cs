/*
 * Base component for the battle 3D models. It plays motions on an Animator by enum name and
 * remembers the last one, so state checks still work on a model with no Animator. Coroutines wait
 * for a motion to end, pop the model in, flash it or fade it out; the flash and fade work on
 * mMaterial, which a subclass fills. Layer changes go down the whole hierarchy, and the first
 * original layer is kept so it can be restored later. Screen positions come from the camera of
 * mSpace.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	// バトル3Dモデル（敵・味方）の基底
	public class ModelBase : MonoBehaviour
	{
		// モーション（Animator のステート名と同じ名前）
		public enum Motion
		{
			Idle,
			Attack,
			AttackSkill,
			Skill,
			Finisher,
			Guard,
			Damage,
			Exit,
			Pinch,
			Win0,
		}

		protected Space mSpace;
		protected Animator mAnimator;
		protected ModelMotionCallback mMotionCallback;
		/// <summary>
		/// mRenderer and mMaterial start empty, so Blank and FadeOut change nothing until a
		/// subclass adds materials.
		/// </summary>
		protected List<Renderer> mRenderer = new List<Renderer>();
		protected List<Material> mMaterial = new List<Material>();
		protected TrailRenderer[] mTrail;

		public int number;
		// 無効なモデルは常に非表示（Space_Base.SetActive）
		public bool invalid;

		/// <summary>
		/// This is the motion last asked for. IsState falls back to it, and WaitMotion checks that
		/// the Animator is still in this state.
		/// </summary>
		private Motion mMotion = Motion.Idle;
		private float mAnimationSpeed = 1f;
		/// <summary>
		/// A value of -1 means no layer has been captured yet. Because of this, repeated SetLayer
		/// calls keep the very first layer and do not overwrite it.
		/// </summary>
		private int mLayer = -1;

		// 横並びにしたときの幅
		public virtual float _w
		{
			get { return 3f; }
		}

		public float _x
		{
			get { return transform.localPosition.x; }
			set { Vector3 p = transform.localPosition; p.x = value; transform.localPosition = p; }
		}

		public bool isActive
		{
			get { return gameObject.activeSelf; }
		}

		protected T AddPrefab<T>(GameObject prefab, Transform parent) where T : Component
		{
			if (prefab == null)
			{
				return null;
			}
			GameObject tObject = (GameObject)Instantiate(prefab, parent);
			return tObject.GetComponent<T>();
		}

		public void SetActive(bool active)
		{
			gameObject.SetActive(active);
		}

		public void SetTrail(bool b)
		{
			if (mTrail == null)
			{
				return;
			}
			for (int i = 0; i < mTrail.Length; i++)
			{
				mTrail[i].enabled = b;
			}
		}

		// 子孫すべてのレイヤーを変更（最初の値は ResetLayer で戻す）
		public void SetLayer(int tLayer)
		{
			if (mLayer < 0)
			{
				mLayer = gameObject.layer;
			}
			SetLayer(transform, tLayer);
		}

		public void ResetLayer()
		{
			// If SetLayer was never called, this does nothing.
			if (mLayer >= 0)
			{
				SetLayer(transform, mLayer);
			}
		}

		private static void SetLayer(Transform tTransform, int tLayer)
		{
			tTransform.gameObject.layer = tLayer;
			for (int i = 0; i < tTransform.childCount; i++)
			{
				SetLayer(tTransform.GetChild(i), tLayer);
			}
		}

		public void SetAnimationSpeed(float tSpeed)
		{
			// The speed is stored because PlayMotion applies it again each time, even if the
			// Animator is replaced.
			mAnimationSpeed = tSpeed;
			if (mAnimator != null)
			{
				mAnimator.speed = tSpeed;
			}
		}

		public void PlayMotion(Motion tMotion)
		{
			mMotion = tMotion;
			if (mAnimator != null)
			{
				mAnimator.speed = mAnimationSpeed;
				// Each Motion name must match an Animator state name.
				mAnimator.Play(tMotion.ToString());
			}
		}

		// Animator が無いモデルは最後に再生したモーションのステートにいる
		public bool IsState(string stateName)
		{
			if (mAnimator == null)
			{
				return mMotion.ToString() == stateName;
			}
			return mAnimator.GetCurrentAnimatorStateInfo(0).IsName(stateName);
		}

		public bool IsPlayingMotion()
		{
			// This is true only while an Animator exists and the current layer-0 state has not
			// finished one pass. With no Animator it returns false, so WaitMotion ends after a
			// single frame.
			return mAnimator != null && mAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f;
		}

		// モーションが終わるまで待つ
		protected IEnumerator WaitMotion()
		{
			// Waiting one frame first lets the Animator enter the state that Play started before
			// the state is polled.
			yield return null;
			// The loop stops when the Animator leaves the motion's state or when normalizedTime
			// reaches 1.
			while (IsState(mMotion.ToString()) && IsPlayingMotion())
			{
				yield return null;
			}
		}

		// 登場演出（0から元の大きさへ）
		public IEnumerator StartPopAnimation()
		{
			Vector3 tScale = transform.localScale;
			SetActive(true);
			for (float t = 0f; t < 0.25f; t += Time.deltaTime)
			{
				float r = t / 0.25f;
				// The scale grows from 0 with an ease-out curve. For example, at r = 0.5 the
				// factor is 0.5 × 1.5 = 0.75 of the full size.
				transform.localScale = tScale * (r * (2f - r));
				yield return null;
			}
			// The loop stops before r reaches 1, so the exact starting scale is set here.
			transform.localScale = tScale;
		}

		// 被弾点滅（tColor は 0xAARRGGBB）
		public IEnumerator Blank(uint tColor, float tFactor, int tCount, float tChangeTime, float tNormalTime)
		{
			// Each channel is taken from the 32-bit value. For example, 0x80FF0000 gives r = 1, g
			// = 0, b = 0 and a = 128/255.
			Color c = new Color(((tColor >> 16) & 0xff) / 255f, ((tColor >> 8) & 0xff) / 255f, (tColor & 0xff) / 255f, ((tColor >> 24) & 0xff) / 255f);
			Color[] tBase = new Color[mMaterial.Count];
			for (int i = 0; i < tBase.Length; i++)
			{
				tBase[i] = mMaterial[i].color;
			}
			for (int n = 0; n < tCount; n++)
			{
				for (int i = 0; i < tBase.Length; i++)
				{
					// tFactor 0 keeps the base color and 1 gives the full flash color. Each flash
					// is undone from the colors captured above.
					mMaterial[i].color = Color.Lerp(tBase[i], c, tFactor);
				}
				yield return new WaitForSeconds(tChangeTime);
				for (int i = 0; i < tBase.Length; i++)
				{
					mMaterial[i].color = tBase[i];
				}
				yield return new WaitForSeconds(tNormalTime);
			}
		}

		// フェードアウトして非表示
		public IEnumerator FadeOut(float tTime)
		{
			Color[] tBase = new Color[mMaterial.Count];
			for (int i = 0; i < tBase.Length; i++)
			{
				tBase[i] = mMaterial[i].color;
			}
			for (float t = 0f; t < tTime; t += Time.deltaTime)
			{
				for (int i = 0; i < tBase.Length; i++)
				{
					Color c = tBase[i];
					// Alpha is scaled from the original value, not the current one. At half of
					// tTime, alpha is half of the original.
					c.a *= 1f - t / tTime;
					mMaterial[i].color = c;
				}
				yield return null;
			}
			SetActive(false);
		}

		// 画面上の位置（中央を0、幅・高さを1とした値）。"StatusPoint" / "EffectPoint" があればその位置
		public Vector3 GetScreenPosition(Space_Base.PositionType t = Space_Base.PositionType.Status)
		{
			if (mSpace == null || mSpace.spaceCamera == null)
			{
				// Without a Space or a camera, this returns the screen center.
				return Vector3.zero;
			}
			// The point name is the enum name plus "Point", for example Status gives
			// "StatusPoint". If no such child exists, the model's own root is used.
			Transform tPoint = FindPoint(transform, t.ToString() + "Point") ?? transform;
			Vector3 p = mSpace.spaceCamera.WorldToViewportPoint(tPoint.position);
			// The viewport x and y run from 0 to 1, so subtracting 0.5 puts the center at 0. z
			// stays as the viewport depth.
			return new Vector3(p.x - 0.5f, p.y - 0.5f, p.z);
		}

		/// <summary>
		/// This is a depth-first search: a child's subtree is searched before its later siblings,
		/// and the first match wins.
		/// </summary>
		protected static Transform FindPoint(Transform tTransform, string tName)
		{
			for (int i = 0; i < tTransform.childCount; i++)
			{
				Transform child = tTransform.GetChild(i);
				if (child.name == tName)
				{
					return child;
				}
				child = FindPoint(child, tName);
				if (child != null)
				{
					return child;
				}
			}
			return null;
		}
	}
}
