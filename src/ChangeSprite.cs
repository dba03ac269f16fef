/*
 * Swaps the sprite on the scene object named BtnImg01 for the Images/bt011011 sprite from
 * Resources when ChangeImg runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography;

public class ChangeSprite : MonoBehaviour
{
    public GameObject BtnImg01;
    public GameObject BtnImg02;
    public GameObject BtnImg03;
    public GameObject BtnImg04;
    Image Img01;
    Image Img02;
    Image Img03;
    Image Img04;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ChangeImg()
    {
        // The object is looked up by name on every call, so it must exist and be active in the
        // scene, or GameObject.Find returns null and the next line throws.
        Img01 = GameObject.Find("BtnImg01").GetComponent<Image>();
        Img01.sprite = Resources.Load<Sprite>("Images/bt011011");
    }
}
