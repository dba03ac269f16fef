/*
 * Builds a scrollable grid of the player's owned saviors, followed by their mix materials. Init
 * loads savior and deck rows, marks each savior as in the deck or not, and sorts them. It then
 * appends the materials and, unless isSort is set, hands itself to the InfiniteScrollGrid. The
 * grid calls back into OnPostSetupItems to size the content and into OnUpdateItem to fill each
 * recycled button. Taps go through OnBtnTap, which either opens a prisoner dialog or plays a sound
 * before forwarding to the caller's callback. The list and max fields hold the shared state, and
 * setSortList can replace both.
 */
using UnityEngine;
using KeyItem = System.Collections.Hashtable;
using System;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(InfiniteScrollGrid))]
public class SaviorListScroll : UnityEngine.EventSystems.UIBehaviour, IInfiniteScrollSetup {
	/// <summary>
	/// Init always sets this to OnTapSe, so the caller's callback stored in onclickse only runs
	/// after the sound and wait in OnTapSeCo.
	/// </summary>
	protected System.Action<KeyItem> onclick;
	public System.Action<KeyItem> onclickse;
	public Scrollbar scrollbar;
	public float nodeStartPos;
	public bool isSort;
	protected bool isSimpleDb;

	private void OnTapSe (KeyItem ht) {
		StartCoroutine(OnTapSeCo(ht));
	}

	/// <summary>
	/// Shows the connecting indicator while WaitTapSe runs, then invokes onclickse and hides the
	/// indicator, so Init must have run before any tap.
	/// </summary>
	private IEnumerator OnTapSeCo(KeyItem ht)
	{
		GameManager.playSe("se00");
		GameManager.ShowConnecting();

		yield return StartCoroutine(GameManager.WaitTapSe());
		onclickse(ht);

		GameManager.ShowConnecting(false);
	}
	
	/// <summary>
	/// The range limits only the inspector value; Init and setSortList overwrite it with the item
	/// count, and OnUpdateItem hides every slot at or beyond it.
	/// </summary>
	[SerializeField, Range(1,999)]
	protected int max = 30;
	
	public List<KeyItem> list = new List<KeyItem>();
	
	public virtual void Init (System.Action<KeyItem> onclick, bool simpledb) {
		isSimpleDb = simpledb;

		this.onclick = OnTapSe;
		this.onclickse = onclick;
		
		List<KeyItem> data = new List<KeyItem>();
		this.list = new List<KeyItem>();

		List<KeyItem> savior;
		List<KeyItem> deck;
		// The simple database path names its columns explicitly, while the other path uses GetSql
		// with the same query names and ordering.
		if (isSimpleDb)
		{
			// シンプルデータベースで取得
			savior = GameManager.SimpleSqlSelect(
				"get_savior",
				"_id,user_savior_id,savior_id,unit_id,level,class,awake,battle_type,prisoner,prison_release_time,weapon_id,dress_id,hp,ap,atk,def,agl,vit,mnd,str,con,dex,int,favorite",
				null,
				"order by user_savior_id",
				0, 0);
			deck = GameManager.SimpleSqlSelect("get_deck", "user_savior_id", null, "order by disp_order", 0, 0);
		}
		else
		{
			savior = GameManager.GetSql("get_savior", null, "order by user_savior_id", 0, 0);
			deck = GameManager.GetSql("get_deck", null, "order by disp_order", 0, 0);
		}

		foreach(KeyItem temp in savior){
			// Both ids pass through Convert.ToInt64, so the match is by numeric value even if the
			// boxed types differ; the deck is scanned once per savior.
			if(deck.Where(d => (Convert.ToInt64(d["user_savior_id"]) == Convert.ToInt64(temp["user_savior_id"])) ).Any()){
				temp["is_material"] = false;
				temp["in_deck"] = true;
			}else{
				temp["is_material"] = false;
				temp["in_deck"]= false; 
			}
			data.Add(temp);
		}
		
		// Sorted by level, then class, then unit_id, all descending, before materials are
		// appended, so materials always follow saviors in mix_material_id order.
		data = data.OrderByDescending(d => (int)d["level"]).ThenByDescending(d => (int)d["class"]).ThenByDescending(d => (int)d["unit_id"]).ToList();
		
		var mixmaterial = GameManager.GetSql("get_mix_material",null,"order by mix_material_id", 0, 0);
		
		foreach(KeyItem temp in mixmaterial){
			temp["is_material"] = true;
			temp["in_deck"] = false;
			// Materials reuse user_savior_id and get favorite and prisoner set to 0, so shared
			// code reading those keys works and OnBtnTap treats them as ordinary taps.
			temp["user_savior_id"] = temp["user_mix_material_id"];
			temp["favorite"] = 0;
			temp["prisoner"] = 0;
			data.Add(temp);
		}
		
		this.list = data;
		max = data.Count;
		// With isSort set, the grid is not initialized here.
		if(!isSort)GetComponent<InfiniteScrollGrid>().Init(onclick,this);
	}
	
	/// <summary>
	/// Same build as the other overload, but always through GetSql.
	/// </summary>
	public virtual void Init (System.Action<KeyItem> onclick) {
		this.onclick = OnTapSe;
		this.onclickse = onclick;
		
		List<KeyItem> data = new List<KeyItem>();
		this.list = new List<KeyItem>();
		
		var savior = GameManager.GetSql("get_savior",null,"order by user_savior_id", 0, 0);
		var deck = GameManager.GetSql("get_deck",null,"order by disp_order", 0, 0);

		foreach(KeyItem temp in savior){
			var sv = GameManager.GetSql("savior_mst","savior_id = " + Convert.ToInt64(temp["savior_id"]), null, 0, 1)[0];
			if(deck.Where(d => (Convert.ToInt64(d["user_savior_id"]) == Convert.ToInt64(temp["user_savior_id"])) ).Any()){
				temp["is_material"] = false;
				temp["in_deck"] = true;
			}else{
				temp["is_material"] = false;
				temp["in_deck"]= false; 
			}
			data.Add(temp);
		}
		
		data = data.OrderByDescending(d => (int)d["level"]).ThenByDescending(d => (int)d["class"]).ThenByDescending(d => (int)d["unit_id"]).ToList();
		
		var mixmaterial = GameManager.GetSql("get_mix_material",null,"order by mix_material_id", 0, 0);
		
		foreach(KeyItem temp in mixmaterial){
			temp["is_material"] = true;
			temp["in_deck"] = false;
			temp["user_savior_id"] = temp["user_mix_material_id"];
			temp["favorite"] = 0;
			temp["prisoner"] = 0;
			data.Add(temp);
		}
		
		this.list = data;
		max = data.Count;
		if(!isSort)GetComponent<InfiniteScrollGrid>().Init(onclick,this);
	}

	
	public virtual void OnPostSetupItems () {
		scrollbar.value = 1;
		InfiniteScrollGrid list = GetComponent<InfiniteScrollGrid>();
		list.onUpdateItem.AddListener(OnUpdateItem);
		GetComponentInParent<ScrollRect>().movementType = ScrollRect.MovementType.Clamped;
		RectTransform tr = GetComponent<RectTransform>();
		Vector2 v = tr.sizeDelta;
		// Row count is the ceiling of max / gritNum, with a minimum of one. For example, max 31
		// with gritNum 5 gives 6 rows plus 1 for the remainder, so the height is 7 * ItemScale + 7
		// * spacing + nodeStartPos.
		int num = max / list.gritNum;
		if(max % list.gritNum != 0)++num;
		if(num == 0)++num;
		v.y = list.ItemScale * num + num * list.spacing + nodeStartPos;
		tr.sizeDelta = v;
	}

	public virtual void OnUpdateItem (int itemCount, GameObject obj) {
		// Recycled objects whose index falls outside 0 to max - 1 are hidden.
		if (itemCount < 0 || max <= itemCount) {
			obj.SetActive(false);
		} else {
			obj.SetActive(true);
			ListBtnIconSaviorSelect btn = obj.GetComponent<InfiniteBtnIconSaviorSelect>();
			btn.LayerLockMark.SetActive(false);
			
			if(!(bool)list[itemCount]["is_material"]){
				
				SaviorFunction.setButtonInfo(btn, list[itemCount], isSort);
				if((int)list[itemCount]["favorite"] == 1){
					btn.LayerLockMark.SetActive(true);
				}

				ChangeSavior changeScript = GameObject.Find("Canvas").GetComponent<ChangeSavior>();
				// Savior buttons are unmasked only when ChangeSavior exists and is not in
				// material-select mode; materials are masked and disabled in that same case.
				if(changeScript != null && !changeScript.isMixMaterialSelect){
					btn.LayerListBtnMask.SetActive(false);
					btn.LayerNotChoiceTxt.SetActive(false);
					obj.GetComponent<Button>().interactable = true;
				}

			}else{
				SaviorFunction.setMaterialInfo(btn, list[itemCount]);

				if(!GameObject.Find("Canvas").GetComponent<ChangeSavior>().isMixMaterialSelect){
					btn.LayerListBtnMask.SetActive(true);
					btn.LayerNotChoiceTxt.SetActive(true);
					obj.GetComponent<Button>().interactable = false;
				}

			}
			// The object is stored in the item so OnBtnTap can read the button's current
			// saviorData.
			list[itemCount]["GameObject"] = obj;
			InfiniteBtnIconSaviorSelect btn2 = obj.GetComponent<InfiniteBtnIconSaviorSelect>();
			btn2.Init(this,itemCount);
			btn2.SetSaviorData(list[itemCount]);
			obj.name = "SaviorListBtn" + (itemCount+1);
		}
	}

	public virtual void OnBtnTap (int id) {
		// 素材かどうか
		if(!(bool)list[id]["is_material"])
		{
			var btnObj = (GameObject)list[id]["GameObject"];
			var btnCr = btnObj.GetComponent<InfiniteBtnIconSaviorSelect>();
			// Refreshes prisoner from the button's data and records the list index before the
			// callback sees the item.
			list[id]["prisoner"] = btnCr.saviorData["prisoner"];
			list[id]["list_id"] = id;
		}

		// 牢獄かどうか
		if((int)list[id]["prisoner"] == 0)
		{
			onclick(list[id]);
		}
		else
		{
			// Prisoners get a PrisonerMainPanel instantiated under Canvas and registered with
			// ClickDecision instead of the normal click path.
			GameObject btnObj = (GameObject)Resources.Load("Prefabs/PrisonerMainPanel",typeof(GameObject));
			GameObject btnMasterObj = Instantiate(btnObj) as GameObject;
			btnMasterObj.transform.SetParent(GameObject.Find("Canvas").transform);
			GameObject.Find("Canvas").GetComponent<ClickDecision>().SetAddListener(btnMasterObj);
			btnMasterObj.GetComponent<PrisonerMainPanel>().PrisonerDialogPage(list[id]);
		}
	}
	
	/// <summary>
	/// A long press opens a savior or material detail under MainBodyPanel.
	/// </summary>
	public virtual void OnBtnLong (int id) {
		if(!(bool)list[id]["is_material"]){
			SaviorFunction.CreateSaviorDetail(list[id], GameObject.Find("MainBodyPanel"), true, null);
		}else{
			SaviorFunction.CreateMixMaterialDetail(list[id], GameObject.Find("MainBodyPanel"));
		}
	}
	
	public virtual void OnBtnRelease (int id) {}

	protected static Sprite GetSprite(string name) {
		return OHBehaviour.GetSprite(name);
	}

	public void setSortList(List<KeyItem> sort_list)
	{
		// The incoming list is copied and max is reset to its count, keeping OnUpdateItem's bounds
		// in step.
		this.list = new List<KeyItem>(sort_list);
		this.max = list.Count;
	}
}
