/*
 * Animates an Image's fill toward the current action-point ratio, now_act divided by max_act,
 * stepping 0.01 per frame. It saves each displayed value to PlayerPrefs under "nowTime". The saved
 * value is written here but never read back; the starting fill always comes from GameManager.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BarControl : MonoBehaviour
{
    private const string KEY_TIME = "nowTime";
    Image image;
    bool chk = false;
    public float SelectTime;
    float SetTime;


    // Use this for initialization
    void Start()
    {
        image = GetComponent<Image>();


        // A ratio outside (0,1], such as zero points or more than the maximum, starts the bar
        // empty.
        float defaultTime = GameManager.now_act / GameManager.max_act / 1f;
        if(0f < defaultTime && defaultTime <= 1f) {
            image.fillAmount = defaultTime;
            SelectTime = image.fillAmount;
        }else{
            image.fillAmount = 0f;
            SelectTime = image.fillAmount;
        }

        AnimPlay ();
    }

    // Update is called once per frame
    void Update()
    {
        // Each frame starts one AnimUpDate, whose single 0.01 step runs before it yields; Start
        // sets SelectTime equal to the fill, so movement needs an outside change to SelectTime.
        StartCoroutine ("AnimUpDate");
    }

    void AnimPlay(){
        chk = true;
    }

    void AnimStop(){
        SetTime = image.fillAmount;
        PlayerPrefs.SetFloat(KEY_TIME, SetTime);
        PlayerPrefs.Save();
    }

    IEnumerator AnimUpDate(){
        if (chk == true) {
            if (image.fillAmount < SelectTime) {
                image.fillAmount = image.fillAmount + 0.01f;
                AnimStop ();
                yield return null;
            } else if (image.fillAmount > SelectTime) {
                image.fillAmount = image.fillAmount - 0.01f;
                AnimStop ();
                yield return null;
            }
        }
    }
}
