/*
 * Assembles a player model from resource prefabs named by its UnitPlayer: the body goes under this
 * object, the face and hair go under the body's head point, and the weapon goes under the body.
 * Load must run before the play coroutines, which read mUnit and mSpace. Animation events coming
 * through ModelMotionCallback turn trails on and off or call Hit. Hit turns on the Space's hit
 * effect and clears both of the Space's wait flags; the play methods also call Hit directly. Each
 * action shows the model on the Space's layer and attaches at most one effect. PlaySkill and
 * PlayFinisher1 leave the model visible, while PlaySkillEnd and PlayFinisher2 hide it.
 */
using System.Collections;
using UnityEngine;

namespace Battle
{
	// 味方の3Dモデル：体・顔・髪・武器をプレハブから組み立てる
	public class ModelPlayer : ModelBase
	{
		/// <summary>
		/// Only PlayPinchMotion sets this value.
		/// </summary>
		public bool mIsPinch;

		private UnitPlayer mUnit;
		/// <summary>
		/// This holds the one attached effect instance; ShowEffect destroys the old one before
		/// adding a new one.
		/// </summary>
		private GameObject mEffect;

		// 向き（Y軸の回転角）
		public float _yaw
		{
			get { return transform.localEulerAngles.y; }
			set { Vector3 e = transform.localEulerAngles; e.y = value; transform.localEulerAngles = e; }
		}

		public void RotateY(float tAngle)
		{
			_yaw += tAngle;
		}

		public void ModifyScale(float tScale)
		{
			// The scale is set directly and replaces the current one. StartPopAnimation grows the
			// model toward whatever scale is set when it starts.
			transform.localScale = new Vector3(tScale, tScale, tScale);
		}

		// モデル読み込み（名前が "Point" で終わる子以外がモデル本体）
		public IEnumerator Load(Space tSpace, UnitPlayer tUnit)
		{
			mSpace = tSpace;
			mUnit = tUnit;
			number = tUnit.number;

			Transform tBody = Attach(tUnit.modelBodyPath, transform);
			if (tBody != null)
			{
				tBody.Rotate(new Vector3(0f, 180f, 0f));
				// The search is depth-first for "_Loc_head" in the body. If it is not found, the
				// face and hair attach to the body itself.
				Transform tHead = FindPoint(tBody, "_Loc_head") ?? tBody;
				Transform tFace = Attach(tUnit.modelFacePath, tHead);
				Attach(tUnit.modelHairPath, tHead);
				Transform tWeapon = Attach(tUnit.modelWeaponPath, tBody);
				// weaponR is null when there is no weapon path or no prefab.
				tUnit.weaponR = tWeapon != null ? tWeapon.gameObject : null;

				mAnimator = tBody.GetComponentInChildren<Animator>();
				if (mAnimator != null)
				{
					mAnimator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(tUnit.animatorPath);
					// The callback component sends Animator events into EventCallback.
					mMotionCallback = mAnimator.gameObject.AddComponent<ModelMotionCallback>();
					mMotionCallback.callback = EventCallback;
				}
				if (tFace != null)
				{
					Animator tFaceAnimator = tFace.GetComponentInChildren<Animator>();
					if (tFaceAnimator != null)
					{
						tFaceAnimator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(tUnit.animatorFacePath);
					}
					// An empty path skips the load. The texture goes on each face renderer's own
					// material instance.
					Texture tTexture = string.IsNullOrEmpty(tUnit.textureFacePath) ? null : Resources.Load<Texture>(tUnit.textureFacePath);
					if (tTexture != null)
					{
						foreach (Renderer r in tFace.GetComponentsInChildren<Renderer>())
						{
							r.material.mainTexture = tTexture;
						}
					}
				}

				// Both lists are cleared and refilled together from the body's renderers, so they
				// stay in step.
				mRenderer.Clear();
				mMaterial.Clear();
				foreach (Renderer r in tBody.GetComponentsInChildren<Renderer>())
				{
					mRenderer.Add(r);
					mMaterial.Add(r.material);
				}
				mTrail = tBody.GetComponentsInChildren<TrailRenderer>();
				// Trails stay off until a TrailOn event arrives.
				SetTrail(b: false);
			}
			// The model is hidden even when no body loaded. Show makes it visible again.
			SetActive(false);
			yield return null;
		}

		private Transform Attach(string tPath, Transform tParent)
		{
			if (string.IsNullOrEmpty(tPath))
			{
				return null;
			}
			// If the prefab is missing, the result is null.
			return AddPrefab<Transform>(Resources.Load<GameObject>(tPath), tParent);
		}

		private void EventCallback(ModelMotionCallback.Event tEvent)
		{
			if (tEvent == ModelMotionCallback.Event.TrailOn)
			{
				SetTrail(b: true);
			}
			else if (tEvent == ModelMotionCallback.Event.TrailOff)
			{
				SetTrail(b: false);
			}
			else if (tEvent == ModelMotionCallback.Event.Hit)
			{
				Hit();
			}
		}

		// 命中：ヒットエフェクトを表示して待ちを解除
		private void Hit()
		{
			// Without a Space, neither the hit effect nor the flag changes happen.
			if (mSpace == null)
			{
				return;
			}
			if (mSpace.effectHit != null)
			{
				mSpace.effectHit.SetActive(true);
			}
			// Both flags are cleared on every hit, even if the shoot flag was never set.
			mSpace.effectShootWaitting = false;
			mSpace.effectHitWaitting = false;
		}

		// エフェクト表示（前のものは消す）
		private void ShowEffect(string tPath)
		{
			HideEffect();
			Transform t = Attach(tPath, transform);
			mEffect = t != null ? t.gameObject : null;
		}

		private void HideEffect()
		{
			if (mEffect != null)
			{
				Destroy(mEffect);
				mEffect = null;
			}
		}

		// バトル空間に表示
		private void Show()
		{
			if (mSpace != null)
			{
				// SetLayer remembers the model's original layer the first time it is called.
				SetLayer(mSpace.gameObject.layer);
			}
			SetActive(true);
		}

		private IEnumerator Move(Vector3 tFrom, Vector3 tTo, float tDuration)
		{
			for (float t = 0f; t < tDuration; t += Time.deltaTime)
			{
				// Progress is elapsed time divided by tDuration and rises toward 1. The loop can
				// stop short, so the end position is set afterward.
				transform.localPosition = BattleUIBase.UITween.GetValue(tFrom, tTo, t / tDuration, BattleUIBase.UITween.ProcessType.Ease, BattleUIBase.UITween.EaseType.easeOutQuad);
				yield return null;
			}
			transform.localPosition = tTo;
		}

		// 通常攻撃：攻撃位置へ移動し、攻撃モーション、命中、元の位置へ戻る
		public IEnumerator PlayAttackMotion(int tDirection, float tSpeed, float tWait, Vector3 tPosition, float tAngle)
		{
			// The home position and yaw are saved so both can be restored after the return move.
			Vector3 tHome = transform.localPosition;
			float tYaw = _yaw;
			if (mUnit != null && mUnit.isShoot)
			{
				mSpace.effectShootWaitting = true;
			}
			Show();
			_yaw = tYaw + tAngle;
			// Each move lasts 1 / tSpeed seconds; for example, tSpeed 4 gives 0.25 seconds out and
			// 0.25 seconds back.
			yield return StartCoroutine(Move(tHome, tPosition, 1f / tSpeed));

			PlayMotion(Motion.Attack);
			if (mUnit != null && mUnit.isShoot)
			{
				ShowEffect(mUnit.effectAttackShoot);
			}
			yield return new WaitForSeconds(tWait);
			// Hit runs tWait seconds after the attack motion starts, whatever the animation events
			// do.
			Hit();
			yield return StartCoroutine(WaitMotion());
			HideEffect();

			PlayMotion(Motion.Exit);
			yield return StartCoroutine(Move(tPosition, tHome, 1f / tSpeed));
			_yaw = tYaw;
			// The model is hidden, but its layer is not reset.
			SetActive(false);
		}

		// スキル発動（0:攻撃スキル 1:補助 2:回復）
		public IEnumerator PlaySkill(int tType)
		{
			Show();
			PlayMotion(Motion.Skill);
			// tType 0 selects attack skill 1, 1 selects assist, and any other value selects
			// restore.
			ShowEffect(tType == 0 ? mUnit.effectSkillAttack1Path : tType == 1 ? mUnit.effectSkillAssistPath : mUnit.effectSkillRestorePath);
			yield return StartCoroutine(WaitMotion());
		}

		public IEnumerator PlaySkillEnd()
		{
			HideEffect();
			PlayMotion(Motion.Idle);
			SetActive(false);
			yield return null;
		}

		public IEnumerator PlayAttackSkill()
		{
			Show();
			PlayMotion(Motion.AttackSkill);
			ShowEffect(mUnit.effectSkillAttack2Path);
			yield return StartCoroutine(WaitMotion());
			Hit();
			HideEffect();
			SetActive(false);
		}

		public IEnumerator PlayFinisher1()
		{
			Show();
			PlayMotion(Motion.Finisher);
			ShowEffect(mUnit.effectFinisher1Path);
			yield return StartCoroutine(WaitMotion());
		}

		public IEnumerator PlayFinisher2()
		{
			ShowEffect(mUnit.effectFinisher2Path);
			// Hit comes after a fixed 0.5 seconds rather than waiting for a motion.
			yield return new WaitForSeconds(0.5f);
			Hit();
			HideEffect();
			SetActive(false);
		}

		// ピンチ状態のモーション
		public void PlayPinchMotion(bool isPinch)
		{
			mIsPinch = isPinch;
			PlayMotion(isPinch ? Motion.Pinch : Motion.Idle);
		}
	}
}
