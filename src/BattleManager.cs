/*
 * Runs one battle scene as a per-frame state machine. Update dispatches on currentState, and each
 * handler moves it along: Prologue, Initialize, BattleStart and BattleMain, then either Epilogue
 * and Win or Lose and GameOver. The instance registered in Awake is reached through Get by forts,
 * units and AIs. They call FindNearestEnemy, the difficulty getter and the kill and death-flag
 * setters. sortieUnits is the shared roster, which BattleMainUpdate ticks, prunes and checks for
 * victory or defeat. Per-stage story labels, party flags and clear flags live on the RatPlayer
 * fetched in Awake, which is saved before returning to the title.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using RAT;

public class BattleManager : MonoBehaviour
{
    //戦闘シーンの状態遷移
    public enum GameState
    {
        Prologue,       //戦闘前演出
        Initialize,     //初期化
        BattleStart,    //戦闘開始演出
        BattleMain,     //戦闘中
        Epilogue,       //戦闘後演出
        Win,            //勝利演出
        Lose,           //敗北演出
        GameOver,       //リザルト
    }

    //プレイヤーのメインの要塞。これが壊れたら負け
    public FortUnit playerFort;

    //戦闘開始時のUIエフェクト
    public GameObject uiEffectStart;

    //勝利時のUIエフェクト
    public GameObject uiEffectWin;

    //ゲームオーバーのときのUIエフェクト
    public GameObject uiEffectLose;

    //Next移動時に遷移するシーン名
    public string nextStageSceneName;

    //開始時演出用のラベル名
    public string labelNameStart = string.Empty;

    //終了時演出用のラベル名
    public string labelNameEnd = string.Empty;

    //　ゲームプレイヤー情報
    private RatPlayer ratPlayer;

    //ゲームの再生速度を調整する。1以上にするとバトルが加速する。
    public float gameSpeed = 1.0f;

    //出撃中のユニットのリスト
    public List<Unit> sortieUnits = new List<Unit>();

    //表示するユニットのGameObject
    [SerializeField] GameObject unitSibira;
    [SerializeField] GameObject unitTotono;
    [SerializeField] GameObject unitSutera;
    [SerializeField] GameObject unitAbi;
    [SerializeField] GameObject unitPomie;
    [SerializeField] GameObject unitSindeli;
    /// <summary>
    /// Hidden during the prologue, shown when Initialize finishes, and hidden again once the last
    /// enemy is gone.
    /// </summary>
    [SerializeField] GameObject bottomMenu;

    /// <summary>
    /// Set by NormalUnit when a unit with the matching name reaches 0 HP, and reset in the
    /// prologue. They are read only in LoseUpdate, where each raises its own save flag, so a death
    /// in a battle that is won leaves no record.
    /// </summary>
    public bool sibiraDamegeFlag = false;
    public bool totonoDamegeFlag = false;

    /// <summary>
    /// When true, BattleMainUpdate fires every unit's skill as soon as CanSkill allows. Awake
    /// forces it back to false, so each battle scene begins without auto skills.
    /// </summary>
    public bool skillAuto = false;

    //戦闘シーンの制御フラグ
    GameState currentState = GameState.Prologue;


    //難易度
    public float enemyAllFortLife = 0;
    /// <summary>
    /// enemyKill grows by one through enemyKillPlus whenever a player-group attacker brings a
    /// NormalUnit to 0 HP. enemyAllFortLife is summed in PrologueUpdate.
    /// </summary>
    public float enemyKill = 0;
    /// <summary>
    /// Read once from the save data in Awake. FortUnit.SortieUnit multiplies it by 1.5 to scale the
    /// stats of each enemy it spawns.
    /// </summary>
    public float enemyDifficulty = 0;

    /// <summary>
    /// The player and the difficulty are read before the singleton check. A second BattleManager
    /// still fills these fields, but it only logs an error and leaves the first one as instance.
    /// </summary>
    private void Awake()
    {
        skillAuto = false;
        ratPlayer = RatAppManager.GetPlayer();
        enemyDifficulty = ratPlayer.GetDifficultyVolume();

        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogError("BattleManagerはシングルトンです。シーンに複数配置できません。");
        }
    }
    /// <summary>
    /// Clears the static reference, so Get returns null once this component has been destroyed.
    /// </summary>
    void OnDestroy()
    {
        instance = null;
    }

    //外部呼び出し
    public static BattleManager Get() => instance;
    public void enemyKillPlus()
    {
        enemyKill++;
    }
    public void sibiraDamegeFlagOn()
    {
        sibiraDamegeFlag = true;
    }

    public void totonoDamegeFlagOn()
    {
        totonoDamegeFlag = true;
    }

    public float GetEnemyDifficulty()
    {
        return enemyDifficulty;
    }

    //プレイヤー陣営のユニットを要塞から出撃させる
    public void PlacePlayerUnit(Unit unitPrefab)
    {
        // Delegates to the player fort, which only logs and returns null when resourcePoint is
        // below the prefab's cost. The spawned unit is not returned from here.
        playerFort.SortieUnit(unitPrefab);
    }

    //指定したユニットに最も近い敵を見つける。
    public Unit FindNearestEnemy(Unit unit)
    {
        // A linear scan over sortieUnits keeps the closest candidate that passes the filter. It
        // returns null when no candidate passes, including on an empty list.
        Unit target = null;
        float minDist = float.MaxValue;

        foreach (var targetCandidate in sortieUnits)
        {
            // Attackers consider only units that IsEnemy reports as hostile, and they pass over
            // any unit with steruss set.
            if (!unit.healer)
            {//攻撃する場合

                if (!unit.IsEnemy(targetCandidate))
                {
                    continue;
                }

                if (targetCandidate.steruss)
                {//行動阻害されているユニットはヘイトを受けない
                    continue;
                }
            }
            else
            {//回復の場合

                // Healers look among allies instead and skip those already at maxHp. When every
                // ally is at full health the result is null, and UnitAI then does nothing for that
                // tick.
                if (unit.IsEnemy(targetCandidate))
                {
                    continue;
                }

                if (targetCandidate.GetCurrentHp() == targetCandidate.maxHp)
                { //もう回復しているやつも考慮しない
                    continue;
                }
            }

            float dist = unit.Distance(targetCandidate);
            // The strict less-than keeps the first candidate on a tie. For distances 3, 2 and 2,
            // the second unit is chosen.
            if (dist < minDist)
            {
                target = targetCandidate;
                minDist = dist;
            }
        }

        return target;
    }

    // Update is called once per frame
    void Update()
    {
        // One handler runs per frame, and a state change made inside a handler takes effect from
        // the next frame.
        switch (currentState)
        {
            case GameState.Prologue: PrologueUpdate(); break;
            case GameState.Initialize: InitializeUpdate(); break;
            case GameState.BattleStart: BattleStartUpdate(); break;
            case GameState.BattleMain: BattleMainUpdate(); break;
            case GameState.Epilogue: EpilogueUpdate(); break;
            case GameState.Win: WinUpdate(); break;
            case GameState.Lose: LoseUpdate(); break;
            case GameState.GameOver: GameOverUpdate(); break;
        }
    }

    #region 各ステート
    /// <summary>
    /// Runs exactly once, because it ends by switching to Initialize unconditionally.
    /// </summary>
    void PrologueUpdate()
    {
        //見つからないエラー回避用
        bottomMenu.SetActive(false);
        // All party unit objects start hidden. InitializeUpdate shows them again from the
        // membership flags after any opening label has finished.
        unitSibira.SetActive(false);
        unitTotono.SetActive(false);
        unitSutera.SetActive(false);
        unitAbi.SetActive(false);
        unitPomie.SetActive(false);
        unitSindeli.SetActive(false);
        //フラグ初期化
        sibiraDamegeFlag = false;
        totonoDamegeFlag = false;
        //敵の要塞の合計HP
        foreach (var enemyAllFortLifeCandidate in sortieUnits.FindAll(unit => unit.isFort))
        {
            // Adds the max HP of every fort outside the Player group. Two enemy forts with 100 and
            // 150 give 250.
            if (enemyAllFortLifeCandidate.group != Unit.GroupType.Player)
            {
                enemyAllFortLife += enemyAllFortLifeCandidate.GetMaxHp();
            }
        }

        //出撃キャラ制御
        if (SceneManager.GetActiveScene().name == "Stage1")
        {
            // The opening label plays only while the stage's clear flag is false. The membership
            // grants below apply on every visit, cleared or not.
            if (!ratPlayer.stageClear001)
            {
                RatAppManager.LabelStart(labelNameStart, null);

            }
            ratPlayer.memberGetSibira = true;
            ratPlayer.memberSibira = true;
        }
        if (SceneManager.GetActiveScene().name == "Stage2")
        {
            if (!ratPlayer.stageClear002)
            {
                RatAppManager.LabelStart(labelNameStart, null);
            }

            // Entering Stage2 unlocks and enlists three members whatever the clear state.
            ratPlayer.memberGetSutera = true;
            ratPlayer.memberSutera = true;
            ratPlayer.memberGetTotono = true;
            ratPlayer.memberTotono = true;
            ratPlayer.memberGetPomie = true;
            ratPlayer.memberPomie = true;
        }
        if (SceneManager.GetActiveScene().name == "Stage3")
        {
            if (!ratPlayer.stageClear003)
            {
                RatAppManager.LabelStart(labelNameStart, null);
            }
            ratPlayer.memberGetSindeli = true;
            ratPlayer.memberSindeli = true;
            ratPlayer.memberGetAbi = true;
            ratPlayer.memberAbi = true;

        }
        if (SceneManager.GetActiveScene().name == "Stage4")
        {
            if (!ratPlayer.stageClear004)
            {
                RatAppManager.LabelStart(labelNameStart, null);
            }
        }
        if (SceneManager.GetActiveScene().name == "Stage5")
        {
            if (!ratPlayer.stageClear005)
            {
                RatAppManager.LabelStart(labelNameStart, null);
            }
        }
        if (SceneManager.GetActiveScene().name == "Stage6")
        {
            if (!ratPlayer.stageClear006)
            {
                RatAppManager.LabelStart(labelNameStart, null);
            }
        }
        if (SceneManager.GetActiveScene().name == "Stage7")
        {
            if (!ratPlayer.stageClear007)
            {
                // On an uncleared Stage7 all six members leave the party, so InitializeUpdate
                // hides every unit. The first clear in BattleMainUpdate brings them all back.
                ratPlayer.memberSibira = false;
                ratPlayer.memberSutera = false;
                ratPlayer.memberTotono = false;
                ratPlayer.memberSindeli = false;
                ratPlayer.memberAbi = false;
                ratPlayer.memberPomie = false;
                RatAppManager.LabelStart(labelNameStart, null);
            }
        }
        // Stage8 has no branch here. NovelManager sets its clear flag instead.
        if (SceneManager.GetActiveScene().name == "Stage9")
        {
            if (!ratPlayer.stageClear009)
            {
                RatAppManager.LabelStart(labelNameStart, null);
            }
        }
        if (SceneManager.GetActiveScene().name == "Stage10")
        {
            if (!ratPlayer.stageClear010)
            {
                RatAppManager.LabelStart(labelNameStart, null);
            }
        }
        if (SceneManager.GetActiveScene().name == "Stage11")
        {
            if (!ratPlayer.stageClear011)
            {
                RatAppManager.LabelStart(labelNameStart, null);
            }
        }
        if (SceneManager.GetActiveScene().name == "Stage12")
        {
            if (!ratPlayer.stageClear012)
            {
                RatAppManager.LabelStart(labelNameStart, null);
            }
        }
        // Advances even while a label is playing. InitializeUpdate does the waiting.
        currentState = GameState.Initialize;
    }

    void InitializeUpdate()
    {
        //演出再生中を待つ
        if (RatAppManager.IsPlaying())
        {
            // Returns every frame while a label plays, so units and the menu stay hidden until the
            // story ends.
            return;
        }
        // Repeats the Stage1 grant from the prologue for a first attempt, after the opening label
        // has finished.
        if (SceneManager.GetActiveScene().name == "Stage1")
        {
            if (!ratPlayer.stageClear001)
            {
                ratPlayer.memberGetSibira = true;
                ratPlayer.memberSibira = true;
            }
        }

        bottomMenu.SetActive(true);

        // Each unit object is shown only if its member flag is set. The Stage7 reset in the
        // prologue therefore hides the whole party here.
        unitSibira.SetActive(ratPlayer.memberSibira);
        unitTotono.SetActive(ratPlayer.memberTotono);
        unitSutera.SetActive(ratPlayer.memberSutera);
        unitAbi.SetActive(ratPlayer.memberAbi);
        unitPomie.SetActive(ratPlayer.memberPomie);
        unitSindeli.SetActive(ratPlayer.memberSindeli);

        // The start effect is activated here and polled each frame by BattleStartUpdate.
        uiEffectStart.SetActive(true);
        currentState = GameState.BattleStart;
    }

    void BattleStartUpdate()
    {
        var anim = uiEffectStart.GetComponent<Animator>();
        // normalizedTime reaches 1.0 once layer 0's current animation state has played through.
        // Only then does BattleMain begin, so no unit updates during the intro.
        if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
            uiEffectStart.SetActive(false);
            currentState = GameState.BattleMain;
        }
    }
    /// <summary>
    /// Fires the skill of each sortie unit that CanSkill allows. It does this once per call, unlike
    /// skillAuto, which repeats every frame.
    /// </summary>
    public void allSkillOn()
    {
        foreach (var allSkillOnSearch in sortieUnits)
        {
            if (allSkillOnSearch.CanSkill())
            {
                allSkillOnSearch.SkillUse();
            }
        }
    }

    void BattleMainUpdate()
    {
        //各ユニットの更新
        foreach (var unit in sortieUnits)
        {
            // Each step is scaled by gameSpeed. At gameSpeed 2 and a 16 ms frame, units advance 32
            // ms. Dead units are removed only after this loop, because changing a List while a
            // foreach runs over it throws.
            unit.UpdateUnit(Time.deltaTime * gameSpeed);
            if (skillAuto)
            {
                if (unit.CanSkill())
                {
                    unit.SkillUse();
                }
            }
        }

        //死亡したリストから削除
        sortieUnits.RemoveAll(unit => unit.IsDead());

        // The fort and enemy lists are built after pruning, so a fort destroyed this frame already
        // counts as gone.
        List<Unit> fortUnits = sortieUnits.FindAll(unit => unit.isFort);


        // Victory is checked before defeat. If the last enemy and the player's fort fall in the
        // same frame, the stage counts as won.
        var enemyUnits = sortieUnits.FindAll(unit => unit.group == Unit.GroupType.Enemy);

        //敵ユニットはいなくなった、戦闘終了
        if (!enemyUnits.Exists(unit => unit.group == Unit.GroupType.Enemy))
        {
            // Leaving BattleMain also stops every remaining unit from updating.
            bottomMenu.SetActive(false);

            //クリアしたことの更新
            if (SceneManager.GetActiveScene().name == "Stage1")
            {
                // Each stage's closing label plays and its clear flag is set only on the first
                // clear. A replay goes straight to the epilogue without either.
                if (!ratPlayer.stageClear001)
                {
                    RatAppManager.LabelStart(labelNameEnd, null);
                    ratPlayer.stageClear001FlagOn();
                }
            }
            if (SceneManager.GetActiveScene().name == "Stage2")
            {
                if (!ratPlayer.stageClear002)
                {
                    RatAppManager.LabelStart(labelNameEnd, null);
                    ratPlayer.stageClear002FlagOn();
                }
            }
            if (SceneManager.GetActiveScene().name == "Stage3")
            {
                if (!ratPlayer.stageClear003)
                {
                    RatAppManager.LabelStart(labelNameEnd, null);
                    ratPlayer.stageClear003FlagOn();
                }
            }
            if (SceneManager.GetActiveScene().name == "Stage4")
            {
                if (!ratPlayer.stageClear004)
                {
                    RatAppManager.LabelStart(labelNameEnd, null);
                    ratPlayer.stageClear004FlagOn();
                }
            }
            if (SceneManager.GetActiveScene().name == "Stage5")
            {
                if (!ratPlayer.stageClear005)
                {
                    RatAppManager.LabelStart(labelNameEnd, null);
                    ratPlayer.stageClear005FlagOn();
                }
            }
            if (SceneManager.GetActiveScene().name == "Stage6")
            {
                if (!ratPlayer.stageClear006)
                {
                    RatAppManager.LabelStart(labelNameEnd, null);
                    ratPlayer.stageClear006FlagOn();
                }
            }
            if (SceneManager.GetActiveScene().name == "Stage7")
            {
                if (!ratPlayer.stageClear007)
                {
                    // The first clear of Stage7 returns the six members removed in its prologue.
                    RatAppManager.LabelStart(labelNameEnd, null);
                    ratPlayer.memberSibira = true;
                    ratPlayer.memberSutera = true;
                    ratPlayer.memberTotono = true;
                    ratPlayer.memberSindeli = true;
                    ratPlayer.memberAbi = true;
                    ratPlayer.memberPomie = true;
                    ratPlayer.stageClear007FlagOn();
                }
            }
            if (SceneManager.GetActiveScene().name == "Stage9")
            {
                if (!ratPlayer.stageClear009)
                {
                    RatAppManager.LabelStart(labelNameEnd, null);
                    ratPlayer.stageClear009FlagOn();
                }
            }
            if (SceneManager.GetActiveScene().name == "Stage10")
            {
                if (!ratPlayer.stageClear010)
                {
                    RatAppManager.LabelStart(labelNameEnd, null);
                    ratPlayer.stageClear010FlagOn();
                }
            }
            if (SceneManager.GetActiveScene().name == "Stage11")
            {
                if (!ratPlayer.stageClear011)
                {
                    RatAppManager.LabelStart(labelNameEnd, null);
                    ratPlayer.stageClear011FlagOn();
                }
            }
            if (SceneManager.GetActiveScene().name == "Stage12")
            {
                if (!ratPlayer.stageClear012)
                {
                    RatAppManager.LabelStart(labelNameEnd, null);
                    ratPlayer.stageClear012FlagOn();
                }
            }
            // The return skips the defeat check for this frame.
            currentState = GameState.Epilogue;
            return;
        }

        //プレイヤーの要塞はなくなった、戦闘終了
        if (!fortUnits.Exists(unit => unit.group == Unit.GroupType.Player))
        {
            // Defeat comes when no surviving fort belongs to the Player group. LoseUpdate then
            // polls the lose effect's animation.
            uiEffectLose.SetActive(true);
            currentState = GameState.Lose;
            return;
        }
    }

    void EpilogueUpdate()
    {
        //演出再生中を待つ
        if (RatAppManager.IsPlaying())
        {
            // Waits for the closing label started on victory before showing the win effect.
            return;
        }

        uiEffectWin.SetActive(true);
        currentState = GameState.Win;
    }

    void WinUpdate()
    {
        //演出再生中を待つ
        if (RatAppManager.IsPlaying())
        {
            return;
        }

        var anim = uiEffectWin.GetComponent<Animator>();
        // Once the win effect's animation has finished, any key press saves and returns to the
        // title.
        if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
            if (Input.anyKeyDown)
            {
                // An empty nextStageSceneName keeps the win screen open. It logs on every key
                // press and nothing is saved.
                if (string.IsNullOrEmpty(nextStageSceneName))
                {
                    Debug.LogError("ゲームクリア後に遷移するシーン名をnextStageSceneNameに入力してください");
                    return;
                }

                ratPlayer.WriteGlobalSaveData();
                RatAppManager.instance.ReturnToTitleMenu();


            }
        }
    }

    /// <summary>
    /// Forces defeat from any state, outside the normal flow. LoseUpdate takes over from the next
    /// frame.
    /// </summary>
    public void ExLoseUpdate()
    {
        uiEffectLose.SetActive(true);
        currentState = GameState.Lose;
    }

    void LoseUpdate()
    {
        var anim = uiEffectLose.GetComponent<Animator>();
        if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
            // The defeat flags are raised and saved once, because the state moves to GameOver in
            // the same call.
            ratPlayer.orduArisiaFlagOn();
            // These two flags are raised only if that unit reached 0 HP during this battle.
            if (sibiraDamegeFlag)
            {
                ratPlayer.orduSibiraFlagOn();
            }
            if (totonoDamegeFlag)
            {
                ratPlayer.orduTotonoFlagOn();
            }
            ratPlayer.WriteGlobalSaveData();
            currentState = GameState.GameOver;
        }
    }

    void GameOverUpdate()
    {
        if (!Input.anyKeyDown)
        {
            return;
        }

        // Saves again before returning to the title. The defeat flags were already written in
        // LoseUpdate.
        ratPlayer.WriteGlobalSaveData();
        RatAppManager.instance.ReturnToTitleMenu();

    }

    #endregion

    /// <summary>
    /// Set by Awake, cleared by OnDestroy and returned by Get.
    /// </summary>
    private static BattleManager instance;
}
