/*
 * Maps flick gestures to battle command pages. Each handler fetches ChangeBattle from the CScript
 * object and calls one BattleCommandPage method, logging a warning when that component is missing.
 * Suffixes 2 to 5 pick a variant: up calls page N3 and down calls page N4 (13 and 14 for the
 * unsuffixed pair), while every right flick calls BattleCommandPage15. No handler is called within
 * this class.
 */
using UnityEngine;

public class Player : MonoBehaviour {
    /// <summary>
    /// Must be assigned, because every handler calls GetComponent on it before its null check.
    /// </summary>
    public GameObject CScript;

    // Use this for initialization
    void Start()
    {
        
    }
    private void OnTouch()
    {

        
    }
    /// <summary>
    /// The check below catches a missing ChangeBattle component, not an unassigned CScript.
    /// </summary>
    private void OnFlickUp()
    {

        ChangeBattle obj = CScript.GetComponent<ChangeBattle>();
        if (obj != null)//インスタンスがあるかどうか確認
        {
            obj.BattleCommandPage13();
        }
        else
        {
            Debug.LogWarning("set Script!");
        }
    }
    private void OnFlickDown()
    {
        ChangeBattle obj = CScript.GetComponent<ChangeBattle>();
        if (obj != null)//インスタンスがあるかどうか確認
        {
            obj.BattleCommandPage14();
        }
        else
        {
            Debug.LogWarning("set Script!");
        }
    }
    /// <summary>
    /// The right flick calls page 15, as every numbered right handler does.
    /// </summary>
    private void OnFlickRight()
    {
        ChangeBattle obj = CScript.GetComponent<ChangeBattle>();
        if (obj != null)//インスタンスがあるかどうか確認
        {
            obj.BattleCommandPage15();
        }
        else
        {
            Debug.LogWarning("set Script!");
        }

    }
    /// <summary>
    /// Variant 2 pairs up and down with pages 23 and 24.
    /// </summary>
    private void OnFlickUp2()
    {

        ChangeBattle obj = CScript.GetComponent<ChangeBattle>();
        if (obj != null)//インスタンスがあるかどうか確認
        {
            obj.BattleCommandPage23();
        }
        else
        {
            Debug.LogWarning("set Script!");
        }
    }
    private void OnFlickDown2()
    {
        ChangeBattle obj = CScript.GetComponent<ChangeBattle>();
        if (obj != null)//インスタンスがあるかどうか確認
        {
            obj.BattleCommandPage24();
        }
        else
        {
            Debug.LogWarning("set Script!");
        }
    }
    /// <summary>
    /// Like the other right handlers, variant 2 goes to page 15 and not to a page numbered in the
    /// twenties.
    /// </summary>
    private void OnFlickRight2()
    {
        ChangeBattle obj = CScript.GetComponent<ChangeBattle>();
        if (obj != null)//インスタンスがあるかどうか確認
        {
            obj.BattleCommandPage15();
        }
        else
        {
            Debug.LogWarning("set Script!");
        }
    }
    /// <summary>
    /// Variant 3 pairs up and down with pages 33 and 34.
    /// </summary>
    private void OnFlickUp3()
    {

        ChangeBattle obj = CScript.GetComponent<ChangeBattle>();
        if (obj != null)//インスタンスがあるかどうか確認
        {
            obj.BattleCommandPage33();
        }
        else
        {
            Debug.LogWarning("set Script!");
        }
    }
    private void OnFlickDown3()
    {
        ChangeBattle obj = CScript.GetComponent<ChangeBattle>();
        if (obj != null)//インスタンスがあるかどうか確認
        {
            obj.BattleCommandPage34();
        }
        else
        {
            Debug.LogWarning("set Script!");
        }
    }
    private void OnFlickRight3()
    {
        ChangeBattle obj = CScript.GetComponent<ChangeBattle>();
        if (obj != null)//インスタンスがあるかどうか確認
        {
            obj.BattleCommandPage15();
        }
        else
        {
            Debug.LogWarning("set Script!");
        }
    }

    /// <summary>
    /// Variant 4 pairs up and down with pages 43 and 44.
    /// </summary>
    private void OnFlickUp4()
    {

        ChangeBattle obj = CScript.GetComponent<ChangeBattle>();
        if (obj != null)//インスタンスがあるかどうか確認
        {
            obj.BattleCommandPage43();
        }
        else
        {
            Debug.LogWarning("set Script!");
        }
    }
    private void OnFlickDown4()
    {
        ChangeBattle obj = CScript.GetComponent<ChangeBattle>();
        if (obj != null)//インスタンスがあるかどうか確認
        {
            obj.BattleCommandPage44();
        }
        else
        {
            Debug.LogWarning("set Script!");
        }
    }
    private void OnFlickRight4()
    {
        ChangeBattle obj = CScript.GetComponent<ChangeBattle>();
        if (obj != null)//インスタンスがあるかどうか確認
        {
            obj.BattleCommandPage15();
        }
        else
        {
            Debug.LogWarning("set Script!");
        }
    }
    /// <summary>
    /// Variant 5 pairs up and down with pages 53 and 54.
    /// </summary>
    private void OnFlickUp5()
    {

        ChangeBattle obj = CScript.GetComponent<ChangeBattle>();
        if (obj != null)//インスタンスがあるかどうか確認
        {
            obj.BattleCommandPage53();
        }
        else
        {
            Debug.LogWarning("set Script!");
        }
    }
    private void OnFlickDown5()
    {
        ChangeBattle obj = CScript.GetComponent<ChangeBattle>();
        if (obj != null)//インスタンスがあるかどうか確認
        {
            obj.BattleCommandPage54();
        }
        else
        {
            Debug.LogWarning("set Script!");
        }
    }
    private void OnFlickRight5()
    {
        ChangeBattle obj = CScript.GetComponent<ChangeBattle>();
        if (obj != null)//インスタンスがあるかどうか確認
        {
            obj.BattleCommandPage15();
        }
        else
        {
            Debug.LogWarning("set Script!");
        }
    }

}
