using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// サーヴァント一覧の並び替えダイアログ (SortDialogPanel)
/// 並び順(sort_no)と絞り込み(sort_filter)を選び、決定で保存して一覧を並べ替える
/// </summary>
public class SortPanel : MonoBehaviour
{
	public Toggle[] sortToggles;		// 並び順: レベル, LP, SP, ATK, DEF, SPD, レアリティ, 入手 (sort_no の順)
	public Toggle[] filterToggles;		// 絞り込み: お気に入り, タイプ1～4 (sort_filter の順)

	/// <summary>
	/// 今の並び替え設定をダイアログに映す
	/// </summary>
	public void InitSortSetting()
	{
		for (int i = 0; i < sortToggles.Length; i++)
		{
			sortToggles[i].isOn = (i == GameManager.sort_no);
		}
		for (int i = 0; i < filterToggles.Length; i++)
		{
			filterToggles[i].isOn = (GameManager.sort_filter[i] == 1);
		}
	}

	/// <summary>
	/// 決定: ダイアログの設定を保存し、ダイアログを閉じて一覧を並べ替える
	/// </summary>
	public void OnDecide()
	{
		for (int i = 0; i < sortToggles.Length; i++)
		{
			if (sortToggles[i].isOn)
			{
				GameManager.sort_no = i;
			}
		}
		PlayerPrefs.SetInt("sort_no", GameManager.sort_no);
		for (int i = 0; i < filterToggles.Length; i++)
		{
			GameManager.sort_filter[i] = filterToggles[i].isOn ? 1 : 0;
			PlayerPrefs.SetInt("sort_filter" + i, GameManager.sort_filter[i]);
		}

		ChangeSavior changeSavior = GameObject.Find("Canvas").GetComponent<ChangeSavior>();
		changeSavior.SortDialogEndPage();
		changeSavior.SortSaviorList();
	}
}
