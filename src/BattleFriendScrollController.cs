/*
 * At start, adds 15 instances of the serialized prefab under this transform and sets each one's
 * child Text to a fixed prefix followed by its index, 0 to 14.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleFriendScrollController : MonoBehaviour
{
	[SerializeField]
	RectTransform prefab;

	void Start()
	{
		for (var i = 0; i < 15; ++i)
		{
			RectTransform item = Instantiate(prefab);
			item.SetParent(transform, false);
			Text label = item.GetComponentInChildren<Text>();
			label.text = "解放条件" + i.ToString();
		}
	}
}
