/*
 * Feeds an InfiniteScrollGrid with the gacha entries whose period contains the current time, and
 * sizes the scroll area to fit them. Init keeps only rows with start_date <= now < end_date in
 * list, sets max to their count and hands itself to the grid. OnPostSetupItems then hooks
 * OnUpdateItem into the grid's update event and computes the content height from max. From then
 * on, OnUpdateItem fills each reused plate from list by index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// ガチャ infinite scroll view
public class GatyaListScrollSavior : SaviorListScroll 
{
    [SerializeField] RectTransform cautionPanel;

	public void Init(List<Hashtable> gatyaData)
    {
        list = new List<Hashtable>();
        foreach (Hashtable data in gatyaData)
        {
            long start = (int)data["start_date"];
            long end   = (int)data["end_date"];
            long now   = ChangeDataBase.Now();
            // An entry appears from its start second and drops out exactly at its end second,
            // because the end bound is exclusive.
            if (start <= now && now < end)
            {
                list.Add(data);
            }
        }
        // max is read later by OnPostSetupItems for the height and by OnUpdateItem to bound
        // indices.
        max = list.Count;

        base.GetComponent<InfiniteScrollGrid>().Init(null, this);
    }

    public override void OnPostSetupItems()
    {
        scrollbar.value = 1f;

        InfiniteScrollGrid infiiteScrollGridScript = this.GetComponent<InfiniteScrollGrid>();
        infiiteScrollGridScript.onUpdateItem.AddListener(OnUpdateItem);
        


        GetComponentInParent<ScrollRect>().movementType = ScrollRect.MovementType.Elastic;

        // スクロールエリアの拡張サイズを計算する
        RectTransform ScrollAreaRect = this.GetComponent<RectTransform>();
        Vector2 tmp = ScrollAreaRect.sizeDelta;  // 移動座標用
        


        // 高さを計算します
        int maybetate = max / infiiteScrollGridScript.gritNum;
        // The row count is the ceiling of max / gritNum: 7 entries with gritNum 3 give 2 + 1 = 3
        // rows.
        if ( max % infiiteScrollGridScript.gritNum != 0)
        {
            maybetate += 1;
        }
        if (maybetate == 0 ){
            maybetate += 1; // 表示数0でも0高さにならないよう補正        
        }
        
        // With 3 rows, ItemScale 200, spacing 10, nodeStartPos 0 and a 100-high caution panel, the
        // height is 600 + 30 + 0 + 100 = 730.
        tmp.y = infiiteScrollGridScript.ItemScale * maybetate + maybetate * infiiteScrollGridScript.spacing + nodeStartPos + cautionPanel.sizeDelta.y;
        // The caution panel sits just below the last row, at the total height minus its own
        // height.
        cautionPanel.anchoredPosition = new Vector2(this.GetComponent<InfiniteScrollGrid>().ItemScale, -(tmp.y - cautionPanel.sizeDelta.y));
        ScrollAreaRect.sizeDelta = tmp;
    }



    //アイテム更新時の処理
    public override void OnUpdateItem(int itemCount, GameObject obj)
    {
        // Indices outside 0..max-1 hide the plate instead of reading past list.
        if (itemCount < 0 || itemCount >= max)
        {
            obj.gameObject.SetActive(false);
            return;
        }
        obj.SetActive(true);

        GatyaPlate GatyaPlateData = obj.GetComponent<GatyaPlate>();
        GatyaPlateData.Init(list[itemCount],
            GameObject.Find("Canvas").GetComponent<ChangeGatya>().SaviorDetailPage,
            GameObject.Find("Canvas").GetComponent<ChangeGatya>().TollPanelPage);

        obj.name = "GatyaSaviorImg" + itemCount;
    }
    
}
