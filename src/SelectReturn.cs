/*
 * Routes return buttons to another scene or page according to a stored back-contents string, read
 * from ClickDecision or ChangeMyRoom. Each public method reads that string once, then either loads
 * a scene through FadeManager or calls a page method on ChangeMyRoom.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SelectReturn : MonoBehaviour
{
    /// <summary>
    /// 呼び出し用アタッチ
    /// </summary>
    public GameObject  SelectScript;

    /// <summary>
    /// Holds the last string read by whichever Select method ran; it is only used within that call.
    /// </summary>
    private string resultBackContents;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SelectShopReturn()
    {
        resultBackContents = ClickDecision.getBackContents();

        // Purchase_Btn returns to Gatya. When GameManager.isRetry is set, it instead clears
        // BackContents to "Null" and fades to battle through this object's FadeScript, if one
        // exists. Any other value goes to Shop.
        if (resultBackContents == "Purchase_Btn")
        {
            if (GameManager.isRetry)
            {
                GameManager.BackContents = "Null";
                FadeScript currenFade = GetComponent<FadeScript>();
                if (currenFade != null) currenFade.FadeBattle();
            }
            else
            {
                //ガチャ専用待機画面へ
                FadeManager.Instance.LoadLevel("Gatya", 0f);
            }
        }
        else
        {
            //ショップシーンへ(ゴールドのみ)
            FadeManager.Instance.LoadLevel("Shop", 0f);
        }
    }

    public void SelectPartyPage()
    {
        resultBackContents = ClickDecision.getBackContents();

        // Both button names load Battle and differ only in the BackContents value they leave for
        // it; any other value goes to MyRoom.
        if (resultBackContents == "PartyOrganization_Btn")
        {
            GameManager.BackContents = "Party1";
            FadeManager.Instance.LoadLevel("Battle", 0f);
        }
        else if (resultBackContents == "ChangeBattle_Btn")
        {
            GameManager.BackContents = "Null";
            FadeManager.Instance.LoadLevel("Battle", 0f);
        }
        else
        {
            FadeManager.Instance.LoadLevel("MyRoom", 0f);
        }
    }

    public void SelectChange()
    {
        resultBackContents = ChangeMyRoom.getBackContents();

        // SelectScript must carry a ChangeMyRoom component; values other than these two do
        // nothing.
        if (resultBackContents == "SaviorEvolutionUp")
        {
            ChangeMyRoom selectScript = SelectScript.GetComponent<ChangeMyRoom>();

            if (selectScript != null)
            {
                selectScript.SaviorEvolutionUpPage();
            }
            else
            {
                Debug.LogWarning("set Script!");
            }

        }
        else if (resultBackContents == "SaviorLevelUp")
        {
            ChangeMyRoom selectScript = SelectScript.GetComponent<ChangeMyRoom>();

            if (selectScript != null)
            {
                selectScript.SaviorLevelUpPage();
            }
            else
            {
                Debug.LogWarning("set Script!");
            }
        }
    }

    /// <summary>
    /// Reads GameManager.BackContents, which SelectShopReturn and SelectPartyPage may overwrite.
    /// </summary>
    static public string getBackContents()
    {
        return GameManager.BackContents;
    }
}
