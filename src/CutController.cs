/*
 * Drives a staged reveal for a prize draw by sending named commands ("stop", "visible", "play",
 * "reset") to two animation managers, addressing each object by its GameObject name. Start
 * registers every listed object, stops and hides it, and then picks one of four entry paths from
 * isSingleGatya and isAnimation: a full or skipped single draw, or a full or skipped eleven-item
 * draw. The full paths do not run to the end themselves. They assign callbacks on RareController,
 * WfController and each BtnController, and events raised by those components move the sequence on.
 * The eleven-item walk is driven by the shared index gatya11Count, and every path ends by
 * activating etcList[0].
 */
using UnityEngine;
using UnityEngine.UI;

public class CutController : MonoBehaviour
{
    /// <summary>
    /// Commands reach each registered object through its name string, not through a reference, so
    /// every call below passes the object's name.
    /// </summary>
    private AniCtrAnimator antCtr;
    private AniCtrParticle psCtr;
    /// <summary>
    /// One entry per starList element, in the same order, filled in Start before any entry path
    /// assigns rareEndDelegate on them.
    /// </summary>
    private RareController[] rareCtr;
    /// <summary>
    /// Only the eleven-item paths build this; it stays null in single mode, so openOfGetIcon needs
    /// one of those paths to have run first.
    /// </summary>
    private BtnController[] btnCtr;
    /// <summary>
    /// Index of the button being revealed in the eleven-item walk; it climbs from 0, and reaching
    /// btnCtr.Length ends the walk.
    /// </summary>
    private int gatya11Count;
    private WfController wfCtr;
    /// <summary>
    /// When true, Start takes the end-state paths instead of the staged ones, so it must be set
    /// before Start runs.
    /// </summary>
    public bool isAnimation;

    public GameObject mainController;
    public GameObject[] gameObjectList;
    public GameObject[] starList;
    public GameObject[] characterList;
    public GameObject[] canvasList;
    public GameObject[] particleList;
    public GameObject[] btnList;
    public GameObject[] etcList;

    /// <summary>
    /// In the eleven-item draw, openOfGetIcon overwrites this and countStar with the values of the
    /// current special icon before showNewAndStar reads them.
    /// </summary>
    public bool isNew;
    public bool isSingleGatya = true;
    /// <summary>
    /// 0 shows no star; any other value must lie between 1 and starList.Length, because
    /// showNewAndStar indexes starList with it.
    /// </summary>
    public int countStar = 1;

    private void Start()
    {
        //---------------------------------------------
        // アニメーション管理:生成
        antCtr = new AniCtrAnimator(null);
        //---------------------------------------------
        // パーティクル管理:生成
        psCtr = new AniCtrParticle();
        //---------------------------------------------
        // 管理対象
        foreach (GameObject gameObjectValue in gameObjectList)
        {
            // Every managed object begins stopped and hidden, so only what an entry path shows
            // explicitly appears on screen.
            antCtr.add(gameObjectValue, false);
            // - 停止
            antCtr.action(
                gameObjectValue.name,
                "stop",
                null);
            // - 不可視
            AniParameter paramVisible = new AniParameter();
            paramVisible.isVisible = false;
            antCtr.action(
                gameObjectValue.name,
                "visible",
                paramVisible);
        }
        foreach (GameObject gameObjectValue in starList)
        {
            antCtr.add(gameObjectValue, true);
            // - 停止
            antCtr.action(
                gameObjectValue.name,
                "stop",
                null);
            // - 不可視
            AniParameter paramVisible = new AniParameter();
            paramVisible.isVisible = false;
            antCtr.action(
                gameObjectValue.name,
                "visible",
                paramVisible);
        }
        foreach (GameObject gameObjectValue in characterList)
        {
            antCtr.add(gameObjectValue, true);
            // - 停止
            antCtr.action(
                gameObjectValue.name,
                "stop",
                null);
            // - 不可視
            AniParameter paramVisible = new AniParameter();
            paramVisible.isVisible = false;
            antCtr.action(
                gameObjectValue.name,
                "visible",
                paramVisible);
        }
        foreach (GameObject gameObjectValue in canvasList)
        {
            antCtr.add(gameObjectValue, true);
            // - 停止
            antCtr.action(
                gameObjectValue.name,
                "stop",
                null);
            // - 不可視
            AniParameter paramVisible = new AniParameter();
            paramVisible.isVisible = false;
            antCtr.action(
                gameObjectValue.name,
                "visible",
                paramVisible);
        }
        foreach (GameObject gameObjectValue in particleList)
        {
            // Particle objects go to the separate particle manager, so later commands for them
            // must go through psCtr, not antCtr.
            psCtr.add(gameObjectValue);
            // - 停止
            psCtr.action(
                gameObjectValue.name,
                "stop",
                null);
            // - 不可視
            AniParameter paramVisible = new AniParameter();
            paramVisible.isVisible = false;
            psCtr.action(
                gameObjectValue.name,
                "visible",
                paramVisible);
        }
        // The background is registered and stopped but, unlike the list entries, not hidden.
        antCtr.add(mainController, true);
        antCtr.action(
            mainController.name,
            "stop",
            null);

        // Stays inactive until one of the paths reaches its end.
        etcList[0].SetActive(false);

        // レア演出イベント登録
        rareCtr = new RareController[starList.Length];
        // This must run before the entry path below, since every path except endStartOfGatya11
        // assigns rareEndDelegate on these components; each starList object needs a
        // RareController.
        for (int i = 0; i < starList.Length; i++)
        {
            rareCtr[i] = starList[i].GetComponent<RareController>();
        }
        //---------------------------------------------
        // シーンシーケンスのスタート
        if (isSingleGatya)
        {
            // For example, isSingleGatya true with isAnimation false leads to startOfGatyaSingle,
            // and true with true leads to endStartOfGatyaSingle.
            if (!isAnimation)
            {
                startOfGatyaSingle();
            }
            else
            {
                endStartOfGatyaSingle();
            }
        }
        else
        {
            if (!isAnimation)
            {
                startOfGatya11();
            }
            else
            {
                endStartOfGatya11();
            }
        }
    }

    /* 通常ガチャのスタート時のアニメーション
     */
    private void startOfGatyaSingle()
    {
        // Unlike endStartOfGatyaSingle, this path does not call showFlare or showNewAndStar
        // itself.
        etcList[1].SetActive(false);

        // レア演出イベント登録
        for (int i = 0; i < starList.Length; i++)
        {
            // starNum indexes starList, so the handler stops the same star that raised the event;
            // isSingleGatya is read when the event fires, not when the handler is assigned.
            rareCtr[i].rareEndDelegate = delegate (int starNum)
            {
                if (isSingleGatya)
                {
                    antCtr.action(
                       starList[starNum].name,
                       "stop",
                       null);
                    etcList[0].SetActive(true);
                    // Looks up the object named "Canvas" when the event fires; it needs a
                    // ChangeGatya component whose isGatyaAnimation flag is set once the reveal is
                    // over.
                    GameObject canvas = GameObject.Find("Canvas");
                    ChangeGatya changeGatya = canvas.GetComponent<ChangeGatya>();
                    changeGatya.isGatyaAnimation = true;
                }
            };
        }

        // - パーティクル
        AniParameter paramVisible = new AniParameter();
        paramVisible.isVisible = true;
        psCtr.action(
            particleList[0].name,
            "visible",
            paramVisible);
        psCtr.action(
            particleList[0].name,
            "play",
            null);
        // - 背景
        antCtr.action(
            mainController.name,
            "play",
            null);
        // - 光背
        paramVisible = new AniParameter();
        paramVisible.isVisible = true;
        antCtr.action(
            canvasList[4].name,
            "visible",
            paramVisible);
        antCtr.action(
            canvasList[4].name,
            "play",
            null);
        // - キャラズーム
        paramVisible = new AniParameter();
        paramVisible.isVisible = true;
        antCtr.action(
            canvasList[1].name,
            "visible",
            paramVisible);
        antCtr.action(
            canvasList[1].name,
            "play",
            null);
        // - キャラ色変え
        paramVisible = new AniParameter();
        paramVisible.isVisible = true;
        antCtr.action(
            characterList[0].name,
            "visible",
            paramVisible);
        antCtr.action(
            characterList[0].name,
            "play",
            null);
    }

    /* 通常ガチャの終了時のアニメーション
     */
    private void endStartOfGatyaSingle()
    {
        // レア演出イベント登録
        for (int i = 0; i < starList.Length; i++)
        {
            // In the skipped path the handler only stops the star, because this method activates
            // etcList[0] directly at its end.
            rareCtr[i].rareEndDelegate = delegate (int starNum)
            {
                if (isSingleGatya)
                {
                    antCtr.action(
                        starList[starNum].name,
                        "stop",
                        null);
                }
            };
        }

        // - パーティクル
        AniParameter paramVisible = new AniParameter();
        paramVisible.isVisible = true;
        psCtr.action(
            particleList[0].name,
            "visible",
            paramVisible);
        psCtr.action(
            particleList[0].name,
            "play",
            null);
        // - キャラズーム
        paramVisible = new AniParameter();
        paramVisible.isVisible = true;
        paramVisible.speed = 999; // アニメーション飛ばし
        antCtr.action(
            canvasList[1].name,
            "visible",
            paramVisible);
        // The same parameter, with its raised speed, goes to play as well, while the full path
        // passes null to play.
        antCtr.action(
            canvasList[1].name,
            "play",
            paramVisible);
        // - キャラ色変え
        paramVisible = new AniParameter();
        paramVisible.isVisible = true;
        paramVisible.speed = 999; // アニメーション飛ばし
        antCtr.action(
            characterList[0].name,
            "visible",
            paramVisible);
        antCtr.action(
            characterList[0].name,
            "play",
            paramVisible);
        // - レア&新・フレア
        showFlare();
        // - レア&新
        showNewAndStar();
        // - 決定ボタン
        etcList[0].SetActive(true);
    }

    /* 11連ガチャのスタート時のアニメーション
     */
    private void startOfGatya11()
    {
        // Reset so the walk always starts at the first button.
        gatya11Count = 0;
        btnCtr = new BtnController[btnList.Length];

        AniParameter paramVisible;
        // - ボタンリストの初期化
        for (int i = 0; i < btnList.Length; i++)
        {
            btnCtr[i] = btnList[i].GetComponent<BtnController>();
        }
        // - パーティクル
        paramVisible = new AniParameter();
        psCtr.action(
            particleList[0].name,
            "visible",
            paramVisible);
        psCtr.action(
            particleList[0].name,
            "play",
            null);
        // - 11連ガチャ
        paramVisible = new AniParameter();
        paramVisible.isVisible = true;
        // The motion id stays in paramVisible and reaches the play call at the end; openOfGetIcon
        // later plays motion 2 and the star handler motion 3 on the same object.
        paramVisible.motionId = 1;
        antCtr.action(
            canvasList[5].name,
            "visible",
            paramVisible);
        wfCtr = canvasList[5].GetComponent<WfController>();
        // All five handlers are in place before play starts, so no event raised by canvasList[5]
        // finds an empty slot; each assignment replaces the previous handler.
        set11GatyaTo1();
        set11GatyaTo2();
        set11GatyaTo3();
        set11GatyaTo4();
        set11GatyaTo5();
        antCtr.action(
            canvasList[5].name,
            "play",
            paramVisible);
    }

    /* 11連ガチャの終了時のアニメーション
     */
    private void endStartOfGatya11()
    {
        AniParameter paramVisible;

        // - ボタンリストの初期化
        btnCtr = new BtnController[btnList.Length];
        for (int i = 0; i < btnList.Length; i++)
        {
            btnCtr[i] = btnList[i].GetComponent<BtnController>();
            // - コマンド演出更新
            btnCtr[i].visibleOfIcon();
        }
        // - パーティクル
        paramVisible = new AniParameter();
        psCtr.action(
            particleList[0].name,
            "visible",
            paramVisible);
        psCtr.action(
            particleList[0].name,
            "play",
            null);
        // - 決定ボタン
        etcList[0].SetActive(true);
    }

    /* 11連ガチャ演出パターン1
     */
    private void set11GatyaTo1()
    {
        // The first event starts the walk at gatya11Count, which is 0 after startOfGatya11.
        wfCtr.wOut11StartEndDelegate = delegate ()
        {
            openOfGetIcon();
        };
    }

    /* 11連ガチャ演出パターン2
     */
    private void set11GatyaTo2()
    {
        // Runs for a special icon after openOfGetIcon plays motion 2 and shows the character for
        // the current index.
        wfCtr.wInEndDelegate = delegate ()
        {
            etcList[1].SetActive(false);
            // - 背景
            antCtr.action(
                mainController.name,
                "play",
                null);
            // - 光背
            AniParameter paramVisible = new AniParameter();
            paramVisible.isVisible = true;
            paramVisible.motionId = 0;
            antCtr.action(
                canvasList[4].name,
                "visible",
                paramVisible);
            antCtr.action(
                canvasList[4].name,
                "play",
                paramVisible);
            // - キャラズーム
            paramVisible = new AniParameter();
            paramVisible.isVisible = true;
            antCtr.action(
                canvasList[1].name,
                "visible",
                paramVisible);
            antCtr.action(
                canvasList[1].name,
                "play",
                null);
            // - キャラ色変え
            paramVisible = new AniParameter();
            paramVisible.isVisible = true;
            // Offset by one because characterList[0] is the one the single draw uses; for example,
            // gatya11Count 3 selects characterList[4], so characterList needs one more entry than
            // the highest special index.
            antCtr.action(
                characterList[gatya11Count + 1].name,
                "visible",
                paramVisible);
            antCtr.action(
                characterList[gatya11Count + 1].name,
                "play",
                null);
        };
    }

    /* 11連ガチャ演出パターン3
     */
    private void set11GatyaTo3()
    {
        for (int i = 0; i < rareCtr.Length; i++)
        {
            // Replaces the handler the single path would set; in the eleven-item draw every star's
            // end event plays motion 3 on canvasList[5], whatever starNum is.
            rareCtr[i].rareEndDelegate = delegate (int starNum)
            {
                AniParameter paramPlay = new AniParameter();
                paramPlay.motionId = 3;
                antCtr.action(
                    canvasList[5].name,
                    "play",
                    paramPlay);
            };
        }
    }

    /* 11連ガチャ演出パターン4
     */
    private void set11GatyaTo4()
    {
        // Resets the background, all stars, the badge, the zoom, the current character, both
        // flares and the halo to named states and hides them, so the next special icon starts from
        // the same state.
        wfCtr.wInOutHalfDelegate = delegate ()
        {
            // - 決定ボタン
            etcList[1].SetActive(true);
            // - 背景
            AniParameter paramReset = new AniParameter();
            paramReset.stateName = "saviorRizarudoPanelAnimation";
            antCtr.action(
                mainController.name,
                "reset",
                paramReset);
            // - 星
            AniParameter paramStar = new AniParameter();
            // paramStar is reused for every star with its own state name; for example, i = 0
            // resets to "inStar1Animation".
            for (int i = 0; i < starList.Length; i++)
            {
                paramStar.stateName = "inStar" + (i + 1) + "Animation";
                paramStar.isVisible = false;
                antCtr.action(
                    starList[i].name,
                    "reset",
                    paramStar);
                antCtr.action(
                    starList[i].name,
                    "visible",
                    paramStar);
            }
            // - レア&新
            paramReset = new AniParameter();
            paramReset.stateName = "newPackageAnimation";
            paramReset.isVisible = false;
            antCtr.action(
                canvasList[0].name,
                "reset",
                paramReset);
            antCtr.action(
                canvasList[0].name,
                "visible",
                paramReset);
            // - キャラズーム
            paramReset = new AniParameter();
            paramReset.stateName = "charaZoomAnimation";
            paramReset.isVisible = false;
            antCtr.action(
                canvasList[1].name,
                "reset",
                paramReset);
            antCtr.action(
                canvasList[1].name,
                "visible",
                paramReset);
            // - キャラ色変え
            paramReset = new AniParameter();
            paramReset.stateName = "charaColorAnimation";
            paramReset.isVisible = false;
            // gatya11Count is not yet incremented here, so this resets the character that wInEnd
            // showed.
            antCtr.action(
                characterList[gatya11Count + 1].name,
                "reset",
                paramReset);
            antCtr.action(
                characterList[gatya11Count + 1].name,
                "visible",
                paramReset);
            // - フレア
            paramReset = new AniParameter();
            paramReset.stateName = "flareAnimation";
            paramReset.isVisible = false;
            antCtr.action(
                canvasList[2].name,
                "reset",
                paramReset);
            antCtr.action(
                canvasList[2].name,
                "visible",
                paramReset);
            // - レア&レジェンダリー・フレア&レジェンダリー
            paramReset = new AniParameter();
            paramReset.stateName = "flareRingAnimation";
            paramReset.isVisible = false;
            antCtr.action(
                canvasList[3].name,
                "visible",
                paramReset);
            antCtr.action(
                canvasList[3].name,
                "reset",
                paramReset);
            // - 光背
            paramReset = new AniParameter();
            paramReset.stateName = "wfoutCharaStartAnimation";
            paramReset.isVisible = false;
            antCtr.action(
                canvasList[4].name,
                "reset",
                paramReset);
            antCtr.action(
                canvasList[4].name,
                "visible",
                paramReset);
        };
    }

    /* 11連ガチャ演出パターン5
     */
    private void set11GatyaTo5()
    {
        // For a special icon, this is the only place gatya11Count advances before the walk
        // continues.
        wfCtr.wInOutEndDelegate = delegate ()
        {
            AniParameter paramReset = new AniParameter();
            paramReset.stateName = "wfinoutAnimation";
            antCtr.action(
                canvasList[5].name,
                "reset",
                paramReset);
            gatya11Count++;
            openOfGetIcon();
        };
    }

    /* ICONの出現アニメーション
     */
    public void openOfGetIcon()
    {
        // Once the index passes the last button the walk ends; for example, with 11 buttons the
        // final branch runs when gatya11Count reaches 11.
        if (gatya11Count < btnCtr.Length)
        {
            // Only an icon that is both new and has at least 4 stars gets the full reveal through
            // canvasList[5]; a new 3-star icon or an old 5-star icon takes the short branch.
            if (btnCtr[gatya11Count].countStar >= 4
                && btnCtr[gatya11Count].isNew)
            {
                btnCtr[gatya11Count].startOfIcon();
                // Copied so that showNewAndStar, when it runs, shows this icon's badge and star
                // count.
                isNew = btnCtr[gatya11Count].isNew;
                countStar = btnCtr[gatya11Count].countStar;
                AniParameter paramPlay = new AniParameter();
                paramPlay.isVisible = true;
                paramPlay.motionId = 2;
                antCtr.action(
                    canvasList[5].name,
                    "visible",
                    paramPlay);
                antCtr.action(
                    canvasList[5].name,
                    "play",
                    paramPlay);
            }
            else
            {
                // The handler is set before startOfIcon, so when the icon's own animation ends it
                // advances the index and recurses; the walk continues through callbacks rather
                // than a loop.
                btnCtr[gatya11Count].endOfOpenDelegate = delegate ()
                {
                    gatya11Count++;
                    openOfGetIcon();
                };
                btnCtr[gatya11Count].startOfIcon();
            }
        }
        else
        {
            // Hides canvasList[5] and then finishes in the same way as the single path: it
            // activates etcList[0] and flags ChangeGatya on the "Canvas" object.
            AniParameter paramVisible = new AniParameter();
            paramVisible.isVisible = false;
            antCtr.action(
                canvasList[5].name,
                "visible",
                paramVisible);
            etcList[0].SetActive(true);
            GameObject canvas = GameObject.Find("Canvas");
            ChangeGatya changeGatya = canvas.GetComponent<ChangeGatya>();
            changeGatya.isGatyaAnimation = true;
        }
    }

    /* フレアの表示
     */
    public void showFlare()
    {
        // - フレア
        AniParameter paramVisible = new AniParameter();
        paramVisible.isVisible = true;
        antCtr.action(
            canvasList[2].name,
            "visible",
            paramVisible);
        antCtr.action(
            canvasList[2].name,
            "play",
            null);
    }

    /* レアの表示
     */
    public void showNewAndStar()
    {
        // When isNew is false, both the badge and the looping lit base are skipped.
        if (isNew)
        {
            // - レア&新
            AniParameter paramVisible = new AniParameter();
            paramVisible.isVisible = true;
            antCtr.action(
                canvasList[0].name,
                "visible",
                paramVisible);
            // isAnimation chooses between normal playback and the raised speed, the same choice
            // the skipped single path makes for the zoom.
            if (!isAnimation)
            {
                antCtr.action(
                    canvasList[0].name,
                    "play",
                    null);
            }
            else
            {
                paramVisible.speed = 999; // アニメーション飛ばし
                antCtr.action(
                    canvasList[0].name,
                    "play",
                    paramVisible);
            }
            // - モチーフ台(照らされた箇所)・フレア(拡散)
            paramVisible = new AniParameter();
            paramVisible.isVisible = true;
            paramVisible.isLoop = true;
            antCtr.action(
                canvasList[6].name,
                "visible",
                paramVisible);
            // In the eleven-item draw canvasList[6] is shown with isLoop set but is not played
            // here.
            if (isSingleGatya)
            {
                antCtr.action(
                    canvasList[6].name,
                    "play",
                    null);
            }
        }
        // For example, countStar 5 plays starList[4], and countStar 0 shows no star.
        if (countStar != 0)
        {
            // - レア&星(配列の要素番号は0から始まるために星の数-1)
            AniParameter paramVisible = new AniParameter();
            paramVisible.isVisible = true;
            antCtr.action(
                starList[countStar - 1].name,
                "visible",
                paramVisible);
            antCtr.action(
                starList[countStar - 1].name,
                "play",
                null);
        }
        // - レア&シルバー・フレア&シルバー
        AniParameter paramVisibleRing;
        paramVisibleRing = new AniParameter();
        paramVisibleRing.isVisible = true;
        // The ring and the second particle system play whatever the values of isNew and countStar.
        antCtr.action(
            canvasList[3].name,
            "visible",
            paramVisibleRing);
        antCtr.action(
            canvasList[3].name,
            "play",
            null);
        // - パーティクル
        AniParameter paramVisibleParticle;
        paramVisibleParticle = new AniParameter();
        paramVisibleParticle.isVisible = true;
        psCtr.action(
            particleList[1].name,
            "visible",
            paramVisibleParticle);
        psCtr.action(
            particleList[1].name,
            "play",
            null);
    }
}
