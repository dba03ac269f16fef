/*
 * Passes a star index from rareEndCtr to the handler that CutController assigns.
 */
using UnityEngine;
using UnityEngine.UI;

public class RareController : MonoBehaviour
{
    public delegate void rareEnd(int starNum);
    public rareEnd rareEndDelegate;

    public void rareEndCtr(int starNum)
    {
        rareEndDelegate(starNum);
    }
}
