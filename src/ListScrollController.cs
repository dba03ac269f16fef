/*
 * Fills a UI container with placeholder rows when the component starts: one inspector string picks
 * the layout, and each branch clones the same row prefab a fixed number of times under this
 * object's transform. The three icon lists load a sprite whose path is built from the loop index
 * and hide it when no asset matches. The other branches write fixed or index-based text into the
 * row's Text components, and most of them also set icons at fixed positions in the row's Image
 * array.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListScrollController : MonoBehaviour
{
    /// <summary>
    /// Row template cloned for every entry; each branch indexes into its Text and Image children,
    /// so the prefab's child layout must match the branch chosen by Selectprefab.
    /// </summary>
    [SerializeField]
    private RectTransform prefab;

    /// <summary>
    /// Compared by exact, case-sensitive equality against each branch's literal; a value that
    /// matches none of them leaves the container without rows.
    /// </summary>
    public string Selectprefab;

	// Use this for initialization
	void Start () {
	    // Start runs once per component, and rows are appended to whatever children already exist;
	    // nothing here removes earlier rows.
	    if(Selectprefab == "SaviorList")
	    {
	        // Fifty rows for the three icon lists and Status, fifteen for every other branch; the
	        // counts are fixed and don't depend on how many assets exist.
	        for (int i = 0; i < 50; i++)
	        {
	            var listElement = Instantiate(prefab);
	            // Passing false keeps the prefab's local position, rotation and scale, so the row
	            // is placed relative to the container instead of keeping its world placement.
	            listElement.SetParent(transform, false);

	            // Returns the first active Image found depth-first, including one on the row root
	            // itself; a prefab without any Image makes the next line throw.
	            var image = listElement.GetComponentInChildren<Image>();
	            // The index is written in decimal between two fixed parts, so the name grows with
	            // it: i = 3 gives "Images/saber000130", while i = 12 gives "Images/saber0001120".
	            image.sprite = Resources.Load<Sprite>("Images/saber0001"+i+"0");
	            // Resources.Load yields null when no sprite exists at that path; the Image is then
	            // disabled, so the row shows no empty graphic in that slot.
	            if (image.sprite == null)
	            {
	                image.color = new Color(1f, 1f, 1f, 1f);
	                image.enabled = false;
	            }
	        }
	    }
	    else if(Selectprefab == "EquipmentList")
	    {
	        for (int i = 0; i < 50; i++)
	        {
	            var listElement = Instantiate(prefab);
	            listElement.SetParent(transform, false);

	            var image = listElement.GetComponentInChildren<Image>();
	            // Same pattern with a different stem: i = 7 loads "Images/Dressicon000070", and a
	            // missing asset hides the image as above.
	            image.sprite = Resources.Load<Sprite>("Images/Dressicon0000" + i + "0");
	            if (image.sprite == null)
	            {
	                image.color = new Color(1f, 1f, 1f, 1f);
	                image.enabled = false;
	            }
	        }
	    }
	    else if (Selectprefab == "ItemList")
	    {
	        for (int i = 0; i < 50; i++)
	        {
	            var listElement = Instantiate(prefab);
	            listElement.SetParent(transform, false);

	            var image = listElement.GetComponentInChildren<Image>();
	            // Here i = 0 loads "Images/item000000" and i = 10 loads "Images/item0000100".
	            image.sprite = Resources.Load<Sprite>("Images/item0000"+i+"0");
	            if (image.sprite == null)
	            {
	                image.color = new Color(1f, 1f, 1f, 1f);
	                image.enabled = false;
	            }
	        }
	    }
	    else if(Selectprefab == "Achievement")
	    {
	        // Text-only rows: the first Text in the row gets a fixed label with the index
	        // appended, so row 4 ends its label with "4".
	        for (int i = 0; i < 15; i++)
	        {
	            var listElement = Instantiate(prefab);
	            listElement.SetParent(transform, false);

	            var text = listElement.GetComponentInChildren<Text>();
	            text.text = "実績内容" + i;
            }
	    }
	    else if (Selectprefab == "Album")
	    {
	        for (int i = 0; i < 15; i++)
	        {
	            var listElement = Instantiate(prefab);
	            listElement.SetParent(transform, false);

	            var text = listElement.GetComponentInChildren<Text>();
	            text.text = "解放条件" + i;
	        }
	    }
	    else if (Selectprefab == "DiamondList")
	    {
	        for (int i = 0; i < 15; i++)
	        {
	            var listElement = Instantiate(prefab);
	            listElement.SetParent(transform, false);

	            // GetComponentsInChildren returns the row's Text components in hierarchy order, so
	            // indexes 0 to 3 are positional; a prefab with fewer than four Text components
	            // throws IndexOutOfRangeException.
	            var text = listElement.GetComponentsInChildren<Text>();
	            text[0].text = "ダイヤ";
	            text[1].text = "1個";
	            text[2].text = "￥120";
	            text[3].text = "";

	            var image = listElement.GetComponentsInChildren<Image>();
	            // Index 0 is the first Image in hierarchy order, which counts an Image on the row
	            // root if one exists, so the icon goes to the second position; every row gets the
	            // same sprite.
	            image[1].sprite = Resources.Load<Sprite>("Images/shop000010");
	        }
	    }
	    else if(Selectprefab == "Epic")
	    {
	        for (int i = 0; i < 15; i++)
	        {
	            var listElement = Instantiate(prefab);
	            listElement.SetParent(transform, false);

	            var text = listElement.GetComponentInChildren<Text>();
	            text.text = "第" + i + "話";
	        }
	    }
	    else if (Selectprefab == "BattleFriend")
	    {
	        for (int i = 0; i < 15; i++)
	        {
	            var listElement = Instantiate(prefab);
	            listElement.SetParent(transform, false);

	            var text = listElement.GetComponentsInChildren<Text>();
	            text[0].text = "Name" + i;
	            // Both numeric fields show the loop index, so row i shows the same number twice.
	            text[1].text = i.ToString();
	            text[2].text = i.ToString();

	            var image = listElement.GetComponentsInChildren<Image>();
	            // Needs at least two Image components in the row; only the one at position 1 is
	            // changed.
	            image[1].sprite = Resources.Load<Sprite>("Images/f_icon000010");
	        }
	    }
	    else if (Selectprefab == "FriendSearch")
	    {
	        for (int i = 0; i < 15; i++)
	        {
	            var listElement = Instantiate(prefab);
	            listElement.SetParent(transform, false);

	            var text = listElement.GetComponentsInChildren<Text>();
	            text[0].text = "Name" + i;
	            text[1].text = "申請日時 ○月○日○○時○○分";
	            text[2].text = "申請中";

	            var image = listElement.GetComponentsInChildren<Image>();
	            image[1].sprite = Resources.Load<Sprite>("Images/frd000010");
	        }
	    }
	    else if (Selectprefab == "FriendSearch1")
	    {
	        for (int i = 0; i < 15; i++)
	        {
	            var listElement = Instantiate(prefab);
	            listElement.SetParent(transform, false);

	            var text = listElement.GetComponentsInChildren<Text>();
	            text[0].text = "Name" + i;
	            // Same as the FriendSearch layout except for the status text in the third field.
	            text[1].text = "申請日時 ○月○日○○時○○分";
	            text[2].text = "承認待ち";

	            var image = listElement.GetComponentsInChildren<Image>();
	            image[1].sprite = Resources.Load<Sprite>("Images/frd000010");
	        }
	    }
	    else if (Selectprefab == "Friend")
	    {
	        for (int i = 0; i < 15; i++)
	        {
	            var listElement = Instantiate(prefab);
	            listElement.SetParent(transform, false);

	            var text = listElement.GetComponentsInChildren<Text>();
	            text[0].text = "Name" + i;
	            // The number before the fixed suffix is the loop index, so row 5 starts that field
	            // with "5".
	            text[1].text =i + "分前";
	            var image = listElement.GetComponentsInChildren<Image>();
	            image[1].sprite = Resources.Load<Sprite>("Images/frd000010");
	        }
	    }
	    else if (Selectprefab == "GiftFriend")
	    {
	        for (int i = 0; i < 15; i++)
	        {
	            var listElement = Instantiate(prefab);
	            listElement.SetParent(transform, false);

	            var text = listElement.GetComponentsInChildren<Text>();
	            text[0].text = "Name" + i;
	            text[1].text = "ギフトだけの限定素材";
	            var image = listElement.GetComponentsInChildren<Image>();
	            image[1].sprite = Resources.Load<Sprite>("Images/frd000010");
	        }
	    }
	    else if (Selectprefab == "Item")
	    {
	        for (int i = 0; i < 15; i++)
	        {
	            var listElement = Instantiate(prefab);
	            listElement.SetParent(transform, false);

	            var text = listElement.GetComponentsInChildren<Text>();
	            text[0].text = "魔法の実";
	            text[1].text = "魔力をUPする";
	            var image = listElement.GetComponentsInChildren<Image>();
	            image[1].sprite = Resources.Load<Sprite>("Images/frd000120");
	        }
	    }
	    else if (Selectprefab == "Present")
	    {
	        for (int i = 0; i < 15; i++)
	        {
	            var listElement = Instantiate(prefab);
	            listElement.SetParent(transform, false);

	            var text = listElement.GetComponentsInChildren<Text>();
	            text[0].text = "ダイヤ";
	            text[1].text = "キャンペーン ○月○日～○月○日";
	            var image = listElement.GetComponentsInChildren<Image>();
	            image[1].sprite = Resources.Load<Sprite>("Images/mp000051");
	            // Two icons are set, at positions 1 and 2 of the Image array, so the prefab needs
	            // at least three Image components.
	            image[2].sprite = Resources.Load<Sprite>("Images/mp000070");
	        }
	    }
	    else if (Selectprefab == "Receive")
	    {
	        for (int i = 0; i < 15; i++)
	        {
	            var listElement = Instantiate(prefab);
	            listElement.SetParent(transform, false);

	            var text = listElement.GetComponentsInChildren<Text>();
	            text[0].text = "カイジ";
	            text[1].text = "欲しいアイテム";
	            var image = listElement.GetComponentsInChildren<Image>();
	            image[1].sprite = Resources.Load<Sprite>("Images/frd000010");
                // Like Present, this writes to both the second and third Images, with a separate
                // sprite for each.
                image[2].sprite = Resources.Load<Sprite>("Images/frd000170");
	        }
	    }
	    else if (Selectprefab == "Status")
	    {
	        // Status builds fifty rows and needs six Text components per row: labels at even
	        // indexes and values at odd ones, with only the level value taken from i.
	        for (int i = 0; i < 50; i++)
	        {
	            var listElement = Instantiate(prefab);
	            listElement.SetParent(transform, false);

	            var text = listElement.GetComponentsInChildren<Text>();
	            text[0].text = "Lv.";
	            text[1].text = i.ToString();
	            text[2].text = "HP";
	            text[3].text = "9999";
	            text[4].text = "MP";
	            text[5].text = "9999";
	        }
	    }
	    else if (Selectprefab == "UseItem")
	    {
	        for (int i = 0; i < 15; i++)
	        {
	            var listElement = Instantiate(prefab);
	            listElement.SetParent(transform, false);

	            var text = listElement.GetComponentsInChildren<Text>();
	            text[0].text = "ダイヤ";
	            text[1].text = "ダイヤ消費";
	            text[2].text = "ドーピングアイテム";
	            var image = listElement.GetComponentsInChildren<Image>();
	            // Uses the same sprite path as the DiamondList branch, again placed in the second
	            // Image of each row.
	            image[1].sprite = Resources.Load<Sprite>("Images/shop000010");
	        }
	    }
	}
}
