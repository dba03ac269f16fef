/*
 * Runs the finisher-selection menu for the current player unit. Run finds the unit's weapon in
 * weapon_mst and the first finisher listed in its finisher_data in finisher_mst. It fills a
 * four-slot command panel with that finisher, disabled unless the gauge is full, plus a back
 * button. OnAction, OnTargetPlayer, OnTargetEnemy and OnExcute are UI callbacks that update
 * mSelectedFinisher, battle.target and mExcute while Run polls each frame. Back or a failed lookup
 * returns the state to TurnPlayer, and confirming sets UnitExecute with the Finisher action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    public class Battle_TurnPlayerFinisher
    {
        private Battle mBattle;
        /// <summary>
        /// Master row of the finisher shown in the panel; OnAction reads its name, description,
        /// effect target, range and attack count.
        /// </summary>
        private Hashtable mFinsherData;
        /// <summary>
        /// Set by OnExcute and polled by Run's wait loop.
        /// </summary>
        private bool mExcute;
        /// <summary>
        /// Panel key chosen in OnAction, such as "finisher" or "back"; Run clears it to null before
        /// waiting.
        /// </summary>
        private string mSelectedFinisher = string.Empty;

        public Battle_TurnPlayerFinisher(Battle tBattle)
        {
            mBattle = tBattle;
        }

        //------
        private void OnAction(string tAction)
        {
            // Runs when a panel is picked: it highlights the panel and enables OK. For the
            // finisher it shows the description and sets up targeting from effect_target and
            // effect_range; any other key clears the description and every target frame.
            Battle battle = mBattle;

            battle.PlaySe(Battle.Se.Click);

            int tNumber = battle.unit[battle.turn].number;

            mSelectedFinisher = tAction;
            battle.uiWindowCommand.Select(mSelectedFinisher);
            battle.uiButtonActionOK.interactive = true;

            if (tAction.ToLower() == "finisher")
            {
                battle.uiWindowCommand.SetDescriptionData((string)mFinsherData["finisher_name"], (string)mFinsherData["description"]);

                int tEffectTarget = (int)mFinsherData["effect_target"];
                int tEffectRange = (int)mFinsherData["effect_range"];
                int tAttackCount = (int)mFinsherData["attack_count"];

                // effect_target 2 or 3 aims at the own party: 2 with range 1 targets the user
                // itself, while 3 offers single, all or random player targets. Both sides' frames
                // are hidden first, so only the new setup shows.
                if (tEffectTarget == 2 || tEffectTarget == 3)
                {
                    // 自軍
                    battle.uiWindowEnemy.HideTargetFrameAll();
                    battle.uiWindowPlayer.HideTargetFrameAll();

                    if (tEffectTarget == 2 && tEffectRange == 1)
                    {
                        // 自分自身
                        battle.target = tNumber;
                    }
                    else if (tEffectTarget == 3)
                    {
                        if (tEffectRange == 1)
                        {
                            // 単体
                            battle.uiWindowPlayer.SetTargetingStateAll(battle.unitPlayer, true, true, OnTargetPlayer);
                            // The default frame starts on the last player target, kept for the
                            // whole battle or per unit depending on targetIndividual.
                            int tPreviousTarget = -1;

                            if (!battle.targetIndividual)
                            {
                                tPreviousTarget = battle.previousTargetPlayer;
                            }
                            else
                            {
                                tPreviousTarget = battle.unitPlayer[tNumber].previousTargetPlayer;
                            }

                            battle.target = battle.uiWindowPlayer.ShowDefaultTargetFrame(battle.unitPlayer, true, tPreviousTarget);
                        }
                        else if (tEffectRange == 2)
                        {
                            // 全体
                            battle.uiWindowPlayer.ShowTargetFrameAll(battle.unitPlayer, true);
                        }
                        else if (tEffectRange == 3)
                        {
                            // ランダム
                            do
                            {
                                // For random range, indices are drawn until one exists with HP
                                // above 0.
                                battle.target = Battle.GetRandom(0, battle.unitPlayer.Count - 1);
                            }
                            while (!battle.unitPlayer[battle.target].exist || battle.unitPlayer[battle.target].hp == 0);
                        }
                    }
                }
                else if (tEffectTarget == 1 || tEffectTarget == 4 || tEffectTarget == 5)
                {
                    // effect_target 1, 4 or 5 aims at the enemy side, with the same single, all
                    // and random handling and the enemy-side memory of the last target.
                    battle.uiWindowPlayer.HideTargetFrameAll();
                    battle.uiWindowEnemy.HideTargetFrameAll();

                    if (tEffectRange == 1)
                    {
                        // 単体
                        battle.uiWindowEnemy.SetTargetingStateAll(true, OnTargetEnemy);
                        int tPreviousTarget = -1;

                        if (!battle.targetIndividual)
                        {
                            tPreviousTarget = battle.previousTargetEnemy;
                        }
                        else
                        {
                            tPreviousTarget = battle.unitPlayer[tNumber].previousTargetEnemy;
                        }

                        battle.target = battle.uiWindowEnemy.ShowDefaultTargetFrame(tPreviousTarget);
                    }
                    else if (tEffectRange == 2)
                    {
                        // 全体
                        battle.uiWindowEnemy.ShowTargetFrameAll();
                    }
                    else if (tEffectRange == 3)
                    {
                        // ランダム
                        do
                        {
                            battle.target = Battle.GetRandom(0, battle.unitEnemy.Count - 1);
                        }
                        while (!battle.unitEnemy[battle.target].exist || battle.unitEnemy[battle.target].hp == 0);
                    }
                }
            }
            else
            {
                battle.uiWindowCommand.SetDescriptionData(String.Empty, String.Empty);
                battle.uiWindowPlayer.HideTargetFrameAll();
                battle.uiWindowEnemy.HideTargetFrameAll();
            }
        }

        /// <summary>
        /// On a tap on a player frame with no target yet, the frame is shown directly; otherwise
        /// the cursor animates from the old target to the new one. The choice is then stored as the
        /// previous target, shared or per unit according to targetIndividual.
        /// </summary>
        private void OnTargetPlayer(int tTargetPlayer)
        {
            Battle battle = mBattle;

            if (battle.target < 0)
            {
                battle.target = tTargetPlayer;

                if (battle.target >= 0)
                {
                    battle.uiWindowPlayer[battle.target].ShowTargetFrame();
                }
            }
            else
            {
                // ターゲットカーソル移動
                battle.StartCoroutine(battle.uiWindowPlayer.MoveCursor(battle, battle.target, tTargetPlayer));
                battle.target = tTargetPlayer;
            }

            int tNumber = battle.unit[battle.turn].number;

            if (!battle.targetIndividual)
            {
                battle.previousTargetPlayer = battle.target;
            }
            else
            {
                battle.unitPlayer[tNumber].previousTargetPlayer = battle.target;
            }
        }

        /// <summary>
        /// Mirrors OnTargetPlayer for enemy frames, storing into previousTargetEnemy.
        /// </summary>
        private void OnTargetEnemy(int tTargetEnemy)
        {
            Battle battle = mBattle;

            if (battle.target < 0)
            {
                battle.target = tTargetEnemy;

                if (battle.target >= 0)
                {
                    battle.uiWindowEnemy[battle.target].ShowTargetFrame();
                }
            }
            else
            {
                // ターゲットカーソル移動
                battle.StartCoroutine(battle.uiWindowEnemy.MoveCursor(battle, battle.target, tTargetEnemy));
                battle.target = tTargetEnemy;
            }

            int tNumber = battle.unit[battle.turn].number;

            if (!battle.targetIndividual)
            {
                battle.previousTargetEnemy = battle.target;
            }
            else
            {
                battle.unitPlayer[tNumber].previousTargetEnemy = battle.target;
            }
        }

        /// <summary>
        /// Pressing OK counts only after a panel has been selected.
        /// </summary>
        private void OnExcute()
        {
            if (!string.IsNullOrEmpty(mSelectedFinisher))
            {
                mExcute = true;
            }
        }

        //--------
        public IEnumerator Run()
        {
            Battle battle = mBattle;

            battle.state = Battle.State.Unknown;

            int tNumber = battle.unit[battle.turn].number;
            mSelectedFinisher = null;

            // 行動メニューの項目
            UIWindowCommand.PanelData[] tPanelData = new UIWindowCommand.PanelData[4];

            // ゲージが足りないメンバーは無効に
            bool tDisable = !battle.uiWindowPlayer[battle.unit[battle.turn].number].isFinisherGaugeFull();

            //必殺技
            List<Hashtable> lh = GameManager.GetSql("weapon_mst", "weapon_id=" + battle.unit[battle.turn].master["weapon_id"]);

            // Without a weapon row there is no finisher menu, so the state goes back to
            // TurnPlayer.
            if (lh == null || (lh != null && lh.Count == 0))
            {
                battle.state = Battle.State.TurnPlayer;
                yield break;
            }

            Hashtable ht = lh[0];

            if (ht["finisher_data"] != null)
            {
                Hashtable finisher_data = (Hashtable) ht["finisher_data"];
                
                // Only the first finisher_data entry with a finisher key is used: its finisher_mst
                // row becomes mFinsherData and fills slot 0. A missing row also returns the state
                // to TurnPlayer.
                for (int i = 0; i < finisher_data.Count; ++i)
                {
                    ht = (Hashtable) finisher_data[(i + 1).ToString()];

                    if (ht["finisher"] != null)
                    {
                        int finisher = (int)ht["finisher"];
                        lh = GameManager.GetSql("finisher_mst", "finisher_id=" + finisher);

                        if (lh == null || (lh != null && lh.Count == 0))
                        {
                            battle.state = Battle.State.TurnPlayer;
                            yield break;
                        }

                        mFinsherData = lh[0];

                        tPanelData[0] = new UIWindowCommand.PanelData(
                            "finisher", tDisable, string.Empty, string.Empty, (string)mFinsherData["finisher_name"], -1
                        );
                        break;
                    }
                }
            }

            // Slots 1 and 3 are blank disabled panels, leaving only the finisher and back as
            // choices.
            tPanelData[1] = new UIWindowCommand.PanelData(string.Empty, true, string.Empty, string.Empty, string.Empty, -1);
            tPanelData[2] = new UIWindowCommand.PanelData("back", false, "戻る", "BACK");
            tPanelData[3] = new UIWindowCommand.PanelData(string.Empty, true, string.Empty, string.Empty, string.Empty, -1);

            // 行動選択ウィンドウの準備
            battle.uiWindowCommand.Set(true, tPanelData);
            battle.uiWindowCommand.SetInformationType(UIWindowCommand.InformationType.Description);

            battle.uiWindowCommand.Select(mSelectedFinisher);
            battle.uiWindowCommand.onSelected = OnAction;
            battle.uiWindowCommand.FadeIn(0.0f, 0.25f);

            // OK starts non-interactive with mExcute false; OnAction enables the button once a
            // panel is picked.
            battle.uiButtonActionOK.onClick = OnExcute;
            battle.uiButtonActionOK.interactive = false;
            mExcute = false;
            battle.uiButtonActionOK.FadeIn(0.0f, 0.25f);

            // 案内メッセージ
            battle.uiWindowInfoBar.SetMessage("使用する必殺技を選択してください", 0.0f, 0.25f);

            // 操作権限
            mSelectedFinisher = null;
            // While the menu is open, the canvas accepts raycasts and the screen image ignores
            // them; canvas raycasts are switched off again after the loop.
            battle._Canvas.blocksRaycasts = true;
            battle._Screen._image.raycastTarget = false;

            // Polls once per frame and accepts nothing while paused. Back exits on selection
            // alone, while the finisher exits only after OK is pressed.
            while (true)
            {
                if (!battle.isPause)
                {
                    // 攻撃開始
                    if (!String.IsNullOrEmpty(mSelectedFinisher))
                    {
                        if (mExcute || mSelectedFinisher == "back")
                        {
                            break;
                        }
                    }
                }

                yield return null;
            }

            battle._Canvas.blocksRaycasts = false;
            battle.uiWindowPlayer.HideTargetFrameAll();
            battle.uiWindowEnemy.HideTargetFrameAll();

            battle.uiWindowInfoBar.FadeOutMessage(0.0f, 0.1f);

            battle.uiWindowCommand.FadeOut(0.0f, 0.1f);
     
            battle.uiButtonActionOK.FadeOut(0.0f, 0.1f);

            // Back waits out the 0.1-second fades and returns to the TurnPlayer state.
            if (mSelectedFinisher == "back")
            {
                yield return new WaitForSeconds(0.1f);
                
                battle.state = Battle.State.TurnPlayer;
                yield break;
            }

            // Confirming shows the message window, raises the unit's window, hides the turn window
            // and sets UnitExecute with turnAction Finisher. battle.target keeps whatever OnAction
            // or the target callbacks chose.
            battle.PlaySe(Battle.Se.Click);

            battle.uiWindowMessage.FadeIn(0.0f, 0.1f);
            battle.uiWindowPlayer[tNumber].Up();
            battle.uiWindowTurn.FadeOut(0.0f, 0.1f);

            yield return new WaitForSeconds(0.1f);

            battle.state = Battle.State.UnitExecute;
            battle.turnAction = Battle.TurnAction.Finisher;
            yield return null;
        }
    }
}
