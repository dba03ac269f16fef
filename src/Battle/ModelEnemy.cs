/*
 * Builds an enemy's visual model as a coroutine. It sizes the 2D collider, instantiates the model
 * prefab, wires its animator to a motion callback, gathers renderers and materials, and attaches
 * attack, skill and finisher effects that stay hidden until ShowEffect turns one on and HideEffect
 * turns them off. Each resource path keeps only the text before its first ';'. Animation events
 * come back through EventCallback, which toggles trails or shows the player-hit effect held by the
 * Space. Load has to finish before the animator, renderers or effects are used.
 */
namespace Battle;

using System;
using System.Collections;
using UnityEngine;

public class ModelEnemy : ModelBase
{
	/// <summary>
	/// Size from the enemy's master data; it stretches the collider upward in Load and chooses the
	/// width returned by _w.
	/// </summary>
	private float mSize;

	private GameObject effectAttack;

	private GameObject effectSkill;

	private GameObject effectFinisher;

	public string cameraBoss;

	public IEnumerator Load(Space tSpace, UnitEnemy tUnit)
	{
		mSpace = tSpace;
		cameraBoss = tUnit.cameraBossPath;
		// Keeps only the first ';'-separated entry of the unique effect path; a null or empty path
		// gives null, which skips the unique-effect step at the end of Load.
		string tPath_UniqueEffect = ((!string.IsNullOrEmpty(tUnit.uniqueEffectPath)) ? tUnit.uniqueEffectPath.Split(';')[0] : null);
		if (tUnit != null)
		{
			base.number = tUnit.number;
		}
		mSize = (float)Convert.ToDouble(tUnit.master["size"]);
		BoxCollider2D tCollider = GetComponent<BoxCollider2D>();
		if (tCollider != null)
		{
			// Raising the offset by half the added height keeps the collider's bottom edge in
			// place; for example, size 2 adds 2 to the height and 1 to the offset y.
			tCollider.offset = new Vector2(tCollider.offset.x, tCollider.offset.y + mSize * 0.5f);
			tCollider.size = new Vector2(tCollider.size.x, tCollider.size.y + mSize);
		}
		ResourceRequest tR = Resources.LoadAsync<GameObject>(tUnit.modelPath.Split(';')[0]);
		// Yielding the request suspends the coroutine until the asset has finished loading.
		yield return tR;
		if (tR.isDone)
		{
			GameObject tModel_Prefab = tR.asset as GameObject;
			Transform temp = AddPrefab<Transform>(tModel_Prefab, base.transform);
			if (temp != null)
			{
				// Places the model at the unit's z offset and turns it 180 degrees about y.
				temp.localPosition = new Vector3(0f, 0f, tUnit.axis_z);
				temp.Rotate(new Vector3(0f, 180f, 0f));
				mAnimator = temp.GetComponentInChildren<Animator>();
				if (mAnimator != null)
				{
					// The callback component sits on the animator's own object so that animation
					// events reach it, and it forwards them to EventCallback.
					mMotionCallback = mAnimator.gameObject.AddComponent<ModelMotionCallback>();
					mMotionCallback.callback = EventCallback;
					RuntimeAnimatorController runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(tUnit.animatorPath.Split(';')[0]);
					mAnimator.runtimeAnimatorController = runtimeAnimatorController;
				}
				MeshRenderer[] tMeshRenderer = temp.GetComponentsInChildren<MeshRenderer>();
				int i;
				if (tMeshRenderer != null)
				{
					i = 0;
					int count = tMeshRenderer.Length;
					while (i < count)
					{
						mRenderer.Add(tMeshRenderer[i]);
						i++;
					}
				}
				SkinnedMeshRenderer[] tSkinnedMeshRenderer = temp.GetComponentsInChildren<SkinnedMeshRenderer>();
				if (tMeshRenderer != null)
				{
					i = 0;
					int count = tSkinnedMeshRenderer.Length;
					while (i < count)
					{
						mRenderer.Add(tSkinnedMeshRenderer[i]);
						i++;
					}
				}
				if (mRenderer.Count > 0)
				{
					i = 0;
					int count2 = mRenderer.Count;
					while (i < count2)
					{
						// Reading .material gives each renderer its own material instance, stored
						// in the same order as mRenderer.
						mMaterial.Add(mRenderer[i].material);
						i++;
					}
				}
				mTrail = temp.GetComponentsInChildren<TrailRenderer>();
				if (mTrail != null)
				{
					SetTrail(b: false);
				}
				// When the prefab root has exactly one child, the effects below are parented under
				// that child instead of the root.
				if (temp.childCount == 1)
				{
					temp = temp.GetChild(0);
				}
				if (tUnit.effectAttackPath != null)
				{
					tR = Resources.LoadAsync<GameObject>(tUnit.effectAttackPath.Split(';')[0]);
					yield return tR;
					if (tR.isDone)
					{
						GameObject tEffectAttack_Prefab = tR.asset as GameObject;
						if (tEffectAttack_Prefab != null)
						{
							Transform tEffectAttack = AddPrefab<Transform>(tEffectAttack_Prefab, temp);
							if (tEffectAttack != null)
							{
								effectAttack = tEffectAttack.gameObject;
								effectAttack.SetActive(value: false);
							}
						}
					}
				}
				if (tUnit.effectSkillPath != null)
				{
					tR = Resources.LoadAsync<GameObject>(tUnit.effectSkillPath.Split(';')[0]);
					yield return tR;
					if (tR.isDone)
					{
						GameObject tEffectSkill_Prefab = tR.asset as GameObject;
						if (tEffectSkill_Prefab != null)
						{
							Transform tEffectSkill = AddPrefab<Transform>(tEffectSkill_Prefab, temp);
							if (tEffectSkill != null)
							{
								effectSkill = tEffectSkill.gameObject;
								effectSkill.SetActive(value: false);
							}
						}
					}
				}
				if (tUnit.effectFinisherPath != null)
				{
					tR = Resources.LoadAsync<GameObject>(tUnit.effectFinisherPath.Split(';')[0]);
					yield return tR;
					if (tR.isDone)
					{
						GameObject tEffectFinisher_Prefab = tR.asset as GameObject;
						if (tEffectFinisher_Prefab != null)
						{
							Transform tEffectFinisher = AddPrefab<Transform>(tEffectFinisher_Prefab, temp);
							if (tEffectFinisher != null)
							{
								effectFinisher = tEffectFinisher.gameObject;
								effectFinisher.SetActive(value: false);
							}
						}
					}
				}
			}
		}
		if (tPath_UniqueEffect != null)
		{
			tR = Resources.LoadAsync<GameObject>(tPath_UniqueEffect);
			yield return tR;
			GameObject tUniqueEffect_Prefab = null;
			if (tR.isDone)
			{
				tUniqueEffect_Prefab = tR.asset as GameObject;
			}
			if (tUniqueEffect_Prefab != null)
			{
				// Puts the unique effect under the first descendant named "_Loc" in any letter
				// case, reset to that descendant's local origin.
				Transform transformByName = GetTransformByName(base.transform, "_Loc");
				if (transformByName != null)
				{
					transformByName = AddPrefab<Transform>(tUniqueEffect_Prefab, transformByName);
					if (transformByName != null)
					{
						transformByName.transform.localPosition = Vector3.zero;
					}
				}
			}
			else
			{
				// Without a prefab at the plain path, numbered variants path_01, path_02 and so on
				// go under descendants effect1, effect2 and so on. A missing variant reuses the
				// last one found, and the loop stops once a lookup fails with none found yet, an
				// effectN child is missing, or instantiation fails. For example, with only path_01
				// and children effect1 to effect3, all three receive path_01.
				int vnum = 1;
				GameObject go = null;
				while (true)
				{
					tR = Resources.LoadAsync<GameObject>(tPath_UniqueEffect + "_" + vnum.ToString("D2"));
					yield return tR;
					GameObject tNumberedEffect_Prefab = null;
					if (tR.isDone)
					{
						tNumberedEffect_Prefab = tR.asset as GameObject;
					}
					if (tNumberedEffect_Prefab != null)
					{
						go = tNumberedEffect_Prefab;
					}
					else if (go == null)
					{
						break;
					}
					Transform transformByName2 = GetTransformByName(base.transform, "effect" + vnum.ToString("D"));
					if (transformByName2 == null)
					{
						break;
					}
					transformByName2 = AddPrefab<Transform>(go, transformByName2);
					if (transformByName2 == null)
					{
						break;
					}
					transformByName2.transform.localPosition = Vector3.zero;
					transformByName2.transform.localRotation = Quaternion.identity;
					vnum++;
				}
			}
		}
		SetActive(active: false);
		yield return null;
	}

	/// <summary>
	/// Searches depth-first and case-insensitively through the descendants of tTransform, but not
	/// tTransform itself. It tests each child before that child's subtree and returns the first
	/// match, or null.
	/// </summary>
	private Transform GetTransformByName(Transform tTransform, string tName)
	{
		tName = tName.ToLower();
		int i = 0;
		int childCount = tTransform.childCount;
		for (; i < childCount; i++)
		{
			Transform child = tTransform.GetChild(i);
			if (child.name.ToLower() == tName)
			{
				return child;
			}
			if (child.childCount > 0)
			{
				child = GetTransformByName(child, tName);
				if (child != null)
				{
					return child;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Trail events switch the trails, Hit shows the Space's player-hit effect when one is set, and
	/// Go is ignored.
	/// </summary>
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
		else if (tEvent == ModelMotionCallback.Event.Hit && mSpace.effectHitPlayer != null)
		{
			mSpace.effectHitPlayer.SetActive(value: true);
		}
	}

	/// <summary>
	/// Returns the model's local position with only z replaced by zpos.
	/// </summary>
	public Vector3 GetAttackPoint(float zpos)
	{
		Vector3 result = base.transform.localPosition;
		result.z = zpos;
		return result;
	}

	/// <summary>
	/// Width is 3 only when the size is exactly 1, otherwise 4.5; for example, size 1.5 gives 4.5.
	/// </summary>
	public override float _w
	{
		get
		{
			if (!(mSize == 1f))
			{
				return 4.5f;
			}
			return 3f;
		}
	}

	/// <summary>
	/// Activates only the effect that matches the motion; other motions and unloaded effects do
	/// nothing. The effect stays active until HideEffect is called.
	/// </summary>
	public void ShowEffect(ModelBase.Motion mt)
	{
		switch (mt)
		{
		case ModelBase.Motion.Attack:
			if (effectAttack != null)
			{
				effectAttack.SetActive(value: true);
			}
			break;
		case ModelBase.Motion.AttackSkill:
			if (effectSkill != null)
			{
				effectSkill.SetActive(value: true);
			}
			break;
		case ModelBase.Motion.Finisher:
			if (effectFinisher != null)
			{
				effectFinisher.SetActive(value: true);
			}
			break;
		}
	}

	public void HideEffect()
	{
		if (effectAttack != null)
		{
			effectAttack.SetActive(value: false);
		}
		if (effectSkill != null)
		{
			effectSkill.SetActive(value: false);
		}
		if (effectFinisher != null)
		{
			effectFinisher.SetActive(value: false);
		}
	}
}
