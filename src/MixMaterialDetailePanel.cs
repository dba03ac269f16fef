/*
 * Shows one mix material's icon, name and description from its "mix_material_mst" hashtable. It
 * registers OnBack with GameManager so that going back destroys this panel.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MixMaterialDetailePanel : OHBehaviour
{

	void Start ()
	{
	}

	void Update ()
	{
	}

	public void Init(Hashtable materialData)
	{
		GameManager.SetBack(OnBack);

		var icon_image		= transform.FindChild("IconImg").GetComponent<Image>();
		var name_txt		= transform.FindChild("DescriptionImg/NameTxt").GetComponent<Text>();
		var descriptiom_txt	= transform.FindChild("DescriptionImg/DescriptionText").GetComponent<Text>();	
		var mixMaterialMst	= (Hashtable)materialData["mix_material_mst"];


		// The 1-based id becomes a zero-based index printed with at least two digits, e.g. id 5
		// gives index 4 and the file name ending "ic01000099904.png".
		var index = (int)mixMaterialMst["mix_material_id"] - 1;

		icon_image.sprite   = GetSprite(string.Format("image/icon/unit/00/ic010000999{0:D2}.png", index));
		name_txt.text = mixMaterialMst["mix_material_name"].ToString();
		descriptiom_txt.text = mixMaterialMst["description"].ToString();
	}

	public void OnBack()
	{
		Destroy(gameObject);
	}
}
