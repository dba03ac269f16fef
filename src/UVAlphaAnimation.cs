/*
 * Animates the main texture offset (U and V) and the color alpha of the renderer's shared
 * material, using a keyframe list for each channel. Each KeyData step adds additiveValue over
 * durationTime, either as a linear ramp or as a jump when the step ends. Update advances a scaled
 * clock, held at zero during the delay, and GetState turns that time into a channel value wrapped
 * into 0 to 1. Because sharedMaterial is changed, every renderer using that material is affected.
 */
using UnityEngine;

public class UVAlphaAnimation : MonoBehaviour
{
	// オブジェクトの表示直後のウェイト
	public float delay;
	[System.Serializable]
	public class KeyData
	{
		/// <summary>
		/// When true, the step's value ramps linearly across its duration. When false, the step's
		/// change appears only once the step has finished.
		/// </summary>
		public bool interpolation;
		public float additiveValue = 1.0f;
		public float durationTime = 1.0f;

		public KeyData(float v, float t, bool i)
		{
			additiveValue = v;
			durationTime = t;
			interpolation = i;
		}
	}

	public bool offsetU_Enabled = true;
	public KeyData[] offsetU_Data = new KeyData[]
	{
		new KeyData(0.25f, 0.25f, false),
	};

	public bool offsetU_Loop = true;

	/// <summary>
	/// This applies only when looping. When true, each completed loop adds the channel's total
	/// change, so the value keeps drifting instead of restarting from the initial value.
	/// </summary>
	public bool offsetU_Overflow = true;

	public float offsetU_Initial;

	public bool offsetU_FoldOut = true;


	public bool offsetV_Enabled = true;
	public KeyData[] offsetV_Data = new KeyData[]
	{
		new KeyData(0.25f, 0.50f, false),
	};

	public bool offsetV_Loop = true;

	public bool offsetV_Overflow = true;

	public float offsetV_Initial;

	public bool offsetV_FoldOut = true;


	public bool alpha_Enabled = true;

	public float alpha_Initial = 1.0f;
	public KeyData[] alpha_Data = new KeyData[]
	{
		new KeyData(-1.0f, 1.0f, true),
		new KeyData(1.0f, 1.0f, true),
	};

	public bool alpha_Loop = true;

	public bool alpha_Overflow;

	public bool alpha_FoldOut = true;



	public float timeScale = 1.0f;
	private Renderer mRenderer;
	private float mTime;

	//----------------------------------------------------------------
	private void Start()
	{
		mRenderer = GetComponent<Renderer>();
		mTime = 0.0f;
	}

	//----------------------------------------------------------------
	private void Update()
	{
		if (mRenderer == null)
		{
			return;
		}

		mTime += Time.deltaTime * timeScale;
		// The clock is held at 0 until delay has passed, then counts up from 0.
		float time = mTime - delay;
		if (mTime < delay){
			time = 0.0f;
		}
		// The offset is read, changed and written back, so a disabled channel keeps its current
		// component.
		Vector2 v = mRenderer.sharedMaterial.mainTextureOffset;

		// UV X
		if (offsetU_Enabled && offsetU_Data != null && offsetU_Data.Length > 0)
		{
			v.x = GetState(offsetU_Data, offsetU_Loop, offsetU_Overflow, offsetU_Initial, time);
		}

		// UV Y
		if (offsetV_Enabled && offsetV_Data != null && offsetV_Data.Length > 0)
		{
			v.y = GetState(offsetV_Data, offsetV_Loop, offsetV_Overflow, offsetV_Initial, time);
		}

		mRenderer.sharedMaterial.mainTextureOffset = v;

		// Alpha
		if (alpha_Enabled && alpha_Data != null && alpha_Data.Length > 0)
		{
			Color cc = mRenderer.sharedMaterial.color;
			cc.a = GetState(alpha_Data, alpha_Loop, alpha_Overflow, alpha_Initial, time);
			mRenderer.sharedMaterial.color = cc;
		}
	}

	private float GetState(KeyData[] tKeyData, bool tLoop, bool tOverflow, float tInitialValue, float tTime)
	{
		int count = tKeyData.Length;

		float durationTimeAll = 0.0f;
		float additiveValueAll = 0.0f;

		for (int i = 0; i < count; ++i)
		{
			additiveValueAll += tKeyData[i].additiveValue;

			durationTimeAll += tKeyData[i].durationTime;
		}


		//パターン外なら早期リターンする。
		if (tTime >= durationTimeAll)
		{
			// Without looping, the value stays at the end total. Totals above 1 are clamped to 1,
			// and negative totals wrap, so -0.25 becomes 0.75.
			if (tLoop == false)
			{
				float result = tInitialValue + additiveValueAll;

				if (result > 1.0f)
				{
					result = 1.0f;
				}
				else if (result < 0.0f)
				{
					result = result % 1.0f + 1.0f;
				}

				return result;
			}
			else
			{
				if (tOverflow == true)
				{
					// With the default U track (one step of +0.25 over 0.25 s) at time 0.6,
					// loopCount is 2, the start value becomes 0.5, and the time into the current
					// loop is 0.1.
					int loopCount = (int)(tTime / durationTimeAll);
					tInitialValue += additiveValueAll * loopCount;

					if (tInitialValue > 1.0f)
					{
						tInitialValue = tInitialValue % 1.0f;
					}
					else if (tInitialValue < 0.0f)
					{
						tInitialValue = tInitialValue % 1.0f + 1.0f;
					}
				}

				tTime = tTime % durationTimeAll;
			}
		}

		// 索引するfor()のindexを求める
		// 必要な変数は index, tKeyData, tTime,

		int j = 0;

		float tWorkTime = tTime;
		// This finds step j, which contains the current time, and leaves tWorkTime as the time
		// elapsed inside that step.
		for (j = 0; j < count; ++j)
		{
			if (tWorkTime < tKeyData[j].durationTime)
			{
				break;
			}
			tWorkTime -= tKeyData[j].durationTime;
		}

		// 内挿する値を決める
		// 必要な変数は index, tKeyData, tInitialValue
		float work1 = tInitialValue;

		for (int k = 0; k < j; ++k)
		{
			work1 += tKeyData[k].additiveValue;
		}

		if (tKeyData[j].interpolation == true)
		{
			// With the default alpha track (start 1, then -1 over 1 s, then +1 over 1 s, both
			// ramped), t = 0.5 gives 1 - 0.5 = 0.5, and t = 1.5 gives 1 - 1 + 0.5 = 0.5.
			float timeRatio = tWorkTime / tKeyData[j].durationTime;

			work1 += (tKeyData[j].additiveValue * timeRatio);
		}

		// The result wraps into range, so 1.25 becomes 0.25 and -0.25 becomes 0.75, while exactly
		// 1.0 is kept.
		if (work1 > 1.0f)
		{
			work1 = work1 % 1.0f;
		}
		else if (work1 < 0.0f)
		{
			work1 = work1 % 1.0f + 1.0f;
		}

		return work1;
	}
}
