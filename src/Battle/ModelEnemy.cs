namespace Battle;

using System;
using System.Collections;
using UnityEngine;

public class ModelEnemy : ModelBase
{
	private float mSize;

	private GameObject effectAttack;

	private GameObject effectSkill;

	private GameObject effectFinisher;

	public string cameraBoss;

	public IEnumerator Load(Space tSpace, UnitEnemy tUnit)
	{
		mSpace = tSpace;
		cameraBoss = tUnit.cameraBossPath;
		string tPath_UniqueEffect = ((!string.IsNullOrEmpty(tUnit.uniqueEffectPath)) ? tUnit.uniqueEffectPath.Split(';')[0] : null);
		if (tUnit != null)
		{
			base.number = tUnit.number;
		}
		mSize = (float)Convert.ToDouble(tUnit.master["size"]);
		BoxCollider2D component = GetComponent<BoxCollider2D>();
		if (component != null)
		{
			component.offset = new Vector2(component.offset.x, component.offset.y + mSize * 0.5f);
			component.size = new Vector2(component.size.x, component.size.y + mSize);
		}
		ResourceRequest tR = Resources.LoadAsync<GameObject>(tUnit.modelPath.Split(';')[0]);
		yield return tR;
		if (tR.isDone)
		{
			GameObject tModel_Prefab = tR.asset as GameObject;
			Transform temp = AddPrefab<Transform>(tModel_Prefab, base.transform);
			if (temp != null)
			{
				temp.localPosition = new Vector3(0f, 0f, tUnit.axis_z);
				temp.Rotate(new Vector3(0f, 180f, 0f));
				mAnimator = temp.GetComponentInChildren<Animator>();
				if (mAnimator != null)
				{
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
				SkinnedMeshRenderer[] array = temp.GetComponentsInChildren<SkinnedMeshRenderer>();
				if (tMeshRenderer != null)
				{
					i = 0;
					int num = array.Length;
					while (i < num)
					{
						mRenderer.Add(array[i]);
						i++;
					}
				}
				if (mRenderer.Count > 0)
				{
					i = 0;
					int count2 = mRenderer.Count;
					while (i < count2)
					{
						mMaterial.Add(mRenderer[i].material);
						i++;
					}
				}
				mTrail = temp.GetComponentsInChildren<TrailRenderer>();
				if (mTrail != null)
				{
					SetTrail(b: false);
				}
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
						GameObject gameObject = tR.asset as GameObject;
						if (gameObject != null)
						{
							Transform transform = AddPrefab<Transform>(gameObject, temp);
							if (transform != null)
							{
								effectAttack = transform.gameObject;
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
						GameObject gameObject2 = tR.asset as GameObject;
						if (gameObject2 != null)
						{
							Transform transform2 = AddPrefab<Transform>(gameObject2, temp);
							if (transform2 != null)
							{
								effectSkill = transform2.gameObject;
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
						GameObject gameObject3 = tR.asset as GameObject;
						if (gameObject3 != null)
						{
							Transform transform3 = AddPrefab<Transform>(gameObject3, temp);
							if (transform3 != null)
							{
								effectFinisher = transform3.gameObject;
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
			GameObject gameObject4 = null;
			if (tR.isDone)
			{
				gameObject4 = tR.asset as GameObject;
			}
			if (gameObject4 != null)
			{
				Transform transformByName = GetTransformByName(base.transform, "_Loc");
				if (transformByName != null)
				{
					transformByName = AddPrefab<Transform>(gameObject4, transformByName);
					if (transformByName != null)
					{
						transformByName.transform.localPosition = Vector3.zero;
					}
				}
			}
			else
			{
				int vnum = 1;
				GameObject go = null;
				while (true)
				{
					tR = Resources.LoadAsync<GameObject>(tPath_UniqueEffect + "_" + vnum.ToString("D2"));
					yield return tR;
					GameObject gameObject5 = null;
					if (tR.isDone)
					{
						gameObject5 = tR.asset as GameObject;
					}
					if (gameObject5 != null)
					{
						go = gameObject5;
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

	public Vector3 GetAttackPoint(float zpos)
	{
		Vector3 result = base.transform.localPosition;
		result.z = zpos;
		return result;
	}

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
