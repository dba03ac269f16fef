/*
 * Tracks how many of each owned item the user enters for use in a synthesis, keeping one useList
 * entry per item id and rejecting amounts above the owned count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class ItemDetailPanel: MonoBehaviour {

	public List<Hashtable> useList = new List<Hashtable>();

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	//合成に使われるアイテムが増えたときの処理
	public void ChangeNum(int id, string useNum, GameObject inputField){
		List<Hashtable>itemList = gameObject.GetComponent<ListPanelTrainingItem> ().GetList ();
		Hashtable data = null;

		data = new Hashtable ();
		data ["id"] = id;
		int parsedNum;
		// Text that does not parse restores the field to the amount last stored for this id, or 0
		// if none, and leaves useList unchanged.
		if (!int.TryParse (useNum, out parsedNum)) {
			Hashtable prev = useList.FirstOrDefault(con => (int)con["id"] == id);
			inputField.GetComponent<InputField>().text = prev != null ? prev["useNum"].ToString() : "0";
			return;
		}
		data ["useNum"] = parsedNum;
		// id also serves as an index into the training item list, so it must be a valid position
		// there.
		data ["num"] = itemList [id] ["num"];

		List<Hashtable> useData = useList.Where(con => (int)con["id"] == id).ToList();

		if(parsedNum <= (int)data["num"]){

			//使われていないアイテムが入力値を超えてたら
			if (useData.Count <= 0) {
				useList.Add(data);
			} else {
				useData[0]["useNum"] = useNum;
			}

		}else{

			ErrorDialog2 errdlg = GameManager.ErrorDialog(transform);
			StartCoroutine(errdlg.Show("所持数を超えた値を入力しています", "はい", null, null, null));
			if (useData.Count <= 0) {
				inputField.GetComponent<InputField>().text = "0";
			}else{
				inputField.GetComponent<InputField>().text = useData[0]["useNum"].ToString();
			}

		}

	}



}
