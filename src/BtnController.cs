/*
 * Registers every canvas in canvasList with an AniCtrAnimator on Awake, stopping and hiding each.
 * init picks one start icon by countStar, shows it and hooks its end event. startOfIcon plays that
 * icon; when it ends, the handler may show and play canvasList[3], then hides the start icon and
 * calls endOfOpenDelegate. Awake must run before init, and init before startOfIcon or
 * visibleOfIcon, since both read startId.
 */
using UnityEngine;
using UnityEngine.UI;

public class BtnController : MonoBehaviour {
    AniCtrAnimator antCtr;  

    //並び順を基本順序と一致させる
    public GameObject[] canvasList;
    public bool isNew;
    public int countStar = 1;

    int startId;

    public delegate void endOfOpen();
    public endOfOpen endOfOpenDelegate;

    void Awake()
    {
        antCtr = new AniCtrAnimator(null);

        foreach (GameObject obj in canvasList)
        {
            AniParameter p = new AniParameter();

            antCtr.add(obj, true);

            p.isVisible = false;
            antCtr.action(obj.name, "stop", null);
            antCtr.action(obj.name, "visible", p);
        }
    }

    public void init()
    {
        // A value of 4 gives index 1, 5 gives index 2, and any other value, including the default
        // 1, gives index 0. canvasList therefore needs at least four entries, because index 3 is
        // also used.
        switch (countStar)
        {
            case 4:
                startId = 1;
                break;
            case 5:
                startId = 2;
                break;
            default:
                startId = 0;
                break;
        }
        // This must follow the switch, because the handler is attached to the icon at startId.
        setIconDelegate();

        AniParameter p = new AniParameter();
        p.isVisible = true;
        antCtr.action(canvasList[startId].name, "visible", p);
    }

    void setIconDelegate()
    {
        AniStAnimator b = antCtr.getAniStation(canvasList[startId].name);

        //コンプアイコンを表示
        b.endEventDelegate = (bool isSelected) =>
                {
                    if (isNew)
                    {
                        AniParameter p = new AniParameter();

                        p.isVisible = true;
                        antCtr.action(canvasList[3].name, "visible", p);
                        antCtr.action(canvasList[3].name, "play", null);
                    }

                    AniParameter p1 = new AniParameter();
                    //スタートアイコンを非表示
                    p1.isVisible = false;
                    antCtr.action(canvasList[startId].name, "visible", p1);



                    // The listener is optional; with none set, the handler still shows the badge
                    // and hides the icon.
                    if (endOfOpenDelegate != null)
                        endOfOpenDelegate();
                };
    }

    public void startOfIcon()
    {
        antCtr.action(canvasList[startId].name, "play", null);
    }

    public void visibleOfIcon()
    {
        canvasList[startId].SetActive(false);

        if (isNew)
        {
            AniParameter p = new AniParameter();
            p.isVisible = true;
            p.speed = 999;
            antCtr.action(canvasList[3].name, "visible", p);
            antCtr.action(canvasList[3].name, "play", p);
        }
    }
}
