/*
 * Plays battle stages through their scenes with typed click, drag, key and wait commands, then
 * checks what the scenes show and what the player, battle manager and forts hold. The static
 * properties re-read the app manager and battle manager on each access, so they follow the newest
 * objects after every Boot. StartBattle reboots, sets party and clear flags on the player by
 * reflection, sets the difficulty and opens a stage. Until advances game time in 0.1 s steps and
 * polls a condition. Soldier uses Until to wait for the first enemy soldier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RAT;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Battles through the stage scenes, and the rules they rest on.</summary>
public class BattleTests : GameTest
{
    static RatPlayer P => RatAppManager.GetPlayer();
    /// <summary>
    /// BattleManager.Get() is called on each access, and Fort reads playerFort through it, so both
    /// refer to the battle that is currently loaded.
    /// </summary>
    static BattleManager Bm => BattleManager.Get();
    static FortUnit Fort => Bm.playerFort;
    static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// A GameObject is counted as shown when GameObject.Find returns it for that name.
    /// </summary>
    static bool Shown(string _name) => GameObject.Find(_name) != null;

    /// <summary>Boots and starts a stage from the title, its story already seen and all six heroes in the party.</summary>
    static void StartBattle(int _stage, float _difficulty = 0.2f)
    {
        Boot();
        // GetFields() lists public fields. The filter keeps every field whose name starts with
        // "member" and the one clear flag for this stage; for example, stage 9 formats to
        // "stageClear009". Each kept field is set to true.
        foreach (var f in typeof(RatPlayer).GetFields().Where(f => f.Name.StartsWith("member") || f.Name == string.Format("stageClear{0:000}", _stage)))
        {
            f.SetValue(P, true);
        }
        P.SetDifficultyVolume(_difficulty);
        // The stage button's name uses the same three-digit format, and the 2 s wait gives the
        // battle time to load before a test continues.
        Run(string.Format("click Stage{0:000}", _stage), "wait 2");
    }

    /// <summary>Runs the game in 0.1 s steps until _done holds, at most _seconds; returns _done().</summary>
    static bool Until(Func<bool> _done, float _seconds)
    {
        // The condition is checked before each step, so it costs no time if it already holds. For
        // _seconds 3 the loop takes about 30 steps, give or take one from float rounding. The last
        // call re-checks, so a condition met on the final step still counts.
        for (float t = 0; t < _seconds && !_done(); t += 0.1f)
        {
            Run("wait 0.1");
        }
        return _done();
    }

    /// <summary>The first enemy soldier, waiting for its fort to produce it.</summary>
    static Unit Soldier()
    {
        // The wait is asserted here, so a test fails at this point if no soldier appears within 12
        // s. The lookup returns the first object with the clone name.
        Assert.True(Until(() => Find<Unit>("EnemySoldier(Clone)") != null, 12));
        return Find<Unit>("EnemySoldier(Clone)");
    }

    [Fact]
    public void StartStage()
    {
        // No clear flag is set, so stage 1 opens on its story. Sibira's sortie button appears only
        // after the skip and the choice.
        Boot();
        Run("click Stage001", "wait 2");
        Assert.StartsWith("塔の魔物", TextOf("WindowText"));
        Assert.False(Shown("SortieSibira"));
        Run("click NovelSkip", "wait 5", "click Choice1");
        Assert.True(Until(() => Shown("StartEffect"), 3));
        Assert.True(Until(() => !Shown("StartEffect"), 1.2f));
        Assert.True(P.memberSibira);
        Assert.True(Shown("SortieSibira"));
        Assert.False(Shown("SortieTotono"));
        // Stage3 joins Sindeli and Abi; Stage7's first visit empties the party and plays its story.
        P.stageClear002 = P.stageClear006 = P.memberTotono = true;
        // Writing the global save lets these flags outlive the next Boot, which resets the host.
        P.WriteGlobalSaveData();
        Boot();
        Run("click Stage003", "wait 1");
        Assert.True(P.memberSindeli && P.memberAbi);
        Boot();
        Run("click Stage007", "wait 2");
        Assert.False(P.memberSibira || P.memberTotono);
        Assert.StartsWith("仲間と", TextOf("WindowText"));
    }

    [Fact]
    public void SortieByDrag()
    {
        StartBattle(9);
        // A drop at x 900 lies outside the drop area, so no hero spawns and nothing is paid.
        Run("drag SortieSibira 900 400", "wait 0.1");
        Assert.Null(Find<Unit>("UnitSibira(Clone)"));
        float before = Fort.resourcePoint;
        Run("drag SortieSibira 300 400", "wait 0.1");
        Assert.Equal(new Vector3(300, 400, 0), Find<Unit>("UnitSibira(Clone)").transform.position);
        // The drop costs 4 and the 0.1 s wait earns about 0.1 back, so the net loss is about 3.9.
        // That value falls in the 3.8 to 4 range.
        Assert.InRange(before - Fort.resourcePoint, 3.8f, 4f);
        Assert.Equal("シビラ", TextOf("StatusView/Name"));
        // Stage9 keeps the button; a second drag with too little cost spawns nothing.
        Run("drag SortieSibira 300 400", "wait 0.1");
        // Only about 1 point is left after paying 4, which is less than the cost, so the list
        // still holds exactly one Sibira.
        Assert.Single(Bm.sortieUnits, u => u.unitName == "シビラ");
        StartBattle(1);
        Run("drag SortieSibira 300 400");
        // Stage 1 hides the button after a single sortie, unlike stage 9.
        Assert.False(Shown("SortieSibira"));
    }

    [Fact]
    public void SortieByClick()
    {
        StartBattle(1);
        Assert.Contains("SortieSibira: interactable", Show());
        Run("click SortieSibira", "wait 0.1");
        // A click sortie places the hero at the fort's own position, whereas a drag uses the drop
        // point.
        Assert.Equal(Fort.transform.position, Find<Unit>("UnitSibira(Clone)").transform.position);
        Assert.Contains("SortieSibira: not interactable", Show());
        Run("wait 3");
        // Within 3 s the button becomes interactable again.
        Assert.Contains("SortieSibira: interactable", Show());
    }

    [Fact]
    public void MoveHeroByDrag()
    {
        StartBattle(1);
        Run("drag SortieSibira 300 400", "wait 0.1", "drag UnitSibira(Clone) 500 300");
        Transform hero = Find<Transform>("UnitSibira(Clone)");
        Assert.Equal(new Vector3(500, 300, 0), hero.position);
        // The drop area is hidden again once the drag ends.
        Assert.False(Shown("SortieDropArea"));
        // Dropped outside the drop area, the hero stays where it stood.
        Run("drag UnitSibira(Clone) 900 300");
        Assert.Equal(new Vector3(500, 300, 0), hero.position);
    }

    [Fact]
    public void AutomaticCombat()
    {
        StartBattle(1);
        Run("click SortieSibira");
        Unit hero = Find<Unit>("UnitSibira(Clone)");
        Unit first = Soldier();
        Assert.True(Until(() => Bm.enemyKill == 1, 30));
        Run("wait 0.1");
        // The hero walked to the soldier, took hits of 13-5 and the dead soldier is gone.
        Assert.True(hero.transform.position.x > 300);
        // Each hit takes 13 − 5 = 8 points, so the loss from 90 is a positive multiple of 8; for
        // example, two hits leave 74.
        Assert.True(hero.GetCurrentHp() < 90 && (90 - hero.GetCurrentHp()) % 8 == 0);
        // `== null` uses UnityEngine.Object's equality, which also treats a destroyed object as
        // null.
        Assert.True(first == null);
        Assert.DoesNotContain(Bm.sortieUnits, u => u.IsDead());
    }

    [Fact]
    public void EnemyFortsProduce()
    {
        StartBattle(1);
        Unit fort = Find<Unit>("EnemyFort1");
        Soldier();
        // After producing its first soldier, the enemy fort stands at 5. After another 10.2 s and
        // a second soldier it stands at 4.
        Assert.Equal(5, fort.GetCurrentHp());
        Run("wait 10.2");
        Assert.Equal(4, fort.GetCurrentHp());
        Assert.Equal(2, Bm.sortieUnits.Count(u => u.unitName == "敵兵"));
    }

    [Fact]
    public void StatusPanel()
    {
        StartBattle(1);
        // The 3.5 s wait refills enough resource before the hero is clicked and its status is
        // shown.
        Run("click SortieSibira", "wait 3.5", "click UnitSibira(Clone)", "wait 0.1");
        string[] shown = { "Name", "Hp", "Rank", "Cost", "Attack", "Defense", "SkillName" };
        Assert.Equal(new[] { "シビラ", "90", "1", "4", "18", "5", "疾風の剣" }, shown.Select(n => TextOf("StatusView/" + n)));
        Assert.Equal("Stand/Sibira", Find<UnityEngine.UI.Image>("StandImage").sprite.name);
        float resource = Fort.resourcePoint;
        Run("click ButtonDual", "click ButtonMarch", "wait 0.1");
        Assert.Equal("2", TextOf("StatusView/Rank"));
        Assert.Equal("25", TextOf("StatusView/Attack"));
        // Dual costs about 4 here, less the roughly 0.1 earned during the wait, as in
        // SortieByDrag.
        Assert.InRange(resource - Fort.resourcePoint, 3.5f, 4f);
        Assert.Equal("防衛", TextOf("ButtonMarch/Label"));
        // After waiting 6.5 s the skill can be used, and using it shows Sp as 0.
        Run("wait 6.5", "click ButtonSkill", "wait 0.1");
        Assert.True(Find<Unit>("UnitSibira(Clone)").GetSkillOn());
        Assert.Equal("0", TextOf("StatusView/Sp"));
        Run("click EnemyFort1", "wait 0.1");
        Assert.Equal("敵の砦", TextOf("StatusView/Name"));
        // The enemy fort's panel has no skill button.
        Assert.False(Shown("ButtonSkill"));
    }

    /// <summary>What skills change: attack, defence, range, speed, interval, steruss.</summary>
    static string Stats(Unit _u) => string.Format("{0:0.##} {1:0.##} {2} {3} {4:0.##} {5}", _u.attack, _u.defense, _u.attackDistance, _u.moveSpeed, _u.actionInterval, _u.steruss);

    [Fact]
    public void HeroSkills()
    {
        // Stage15 at difficulty 0: the fort, the six heroes and both final forms each use their skill from the status panel.
        StartBattle(15, 0);
        string[] order = { "Totono", "Sutera", "Abi", "Sibira", "Pomie", "Sindeli", "SibiraFinal", "ArisiaFinal" };
        int[] cost = { 2, 3, 3, 4, 4, 4, 6, 8 };
        var before = new Dictionary<Unit, string>();
        // The loop runs at most 400 half-second steps, which is about 200 s. It ends once nine
        // units have used a skill and none still has one on. The nine are the fort and the eight
        // sortied units.
        for (int i = 0, next = 0; i < 400 && (before.Count < 9 || before.Keys.Any(u => u.GetSkillOn())); ++i)
        {
            // The next hero is dragged only when the resource covers its cost, with order and cost
            // read at the same index. For example, Sutera needs 3 once Totono is out.
            if (next < 8 && Fort.resourcePoint >= cost[next])
            {
                Run("drag Sortie" + order[next++] + " 600 390");
            }
            // ToList takes a snapshot of the units, so the live list is not enumerated while the
            // clicks run. The ContainsKey check makes each unit use its skill only once.
            foreach (Unit u in Bm.sortieUnits.Where(u => u.group == Unit.GroupType.Player && u.CanSkill() && !before.ContainsKey(u)).ToList())
            {
                float productivity = Fort.productivity;
                before[u] = Stats(u);
                Run("click " + u.name, "click ButtonSkill");
                // The skill must be on, and at least one of the six values in Stats must have
                // changed.
                Assert.True(u.GetSkillOn() && Stats(u) != before[u], u.unitName);
                // Totono doubles the fort's productivity, Abi adds half.
                Assert.Equal(u.unitName == "行商人トトノ" ? 2 : u.unitName == "新米兵士アビー" ? 1.5f : 1, Fort.productivity / productivity);
            }
            Run("wait 0.5");
        }
        // Every skill has ended by itself; Arisia's final form is spent (attack 0).
        Assert.Equal(9, before.Count);
        Assert.DoesNotContain(before.Keys, u => u.GetSkillOn());
        Assert.Equal(0f, Find<Unit>("UnitArisiaFinal(Clone)").attack);
        // Sibira's final form gets her own attack back.
        Assert.Equal(30f, Find<Unit>("UnitSibiraFinal(Clone)").attack);
    }

    [Fact]
    public void AutoAndAllSkills()
    {
        StartBattle(1);
        Run("click SortieSibira", "click AllSkillButton");
        Unit hero = Find<Unit>("UnitSibira(Clone)");
        // All skills turns on the fort's skill, but not the skill of the hero that has just
        // sortied.
        Assert.True(Fort.GetSkillOn());
        Assert.False(hero.GetSkillOn());
        Run("click SkillAutoButton");
        Assert.Equal("自動発動ON!!", TextOf("SkillAutoButton/Label"));
        // With auto on, the hero's skill starts by itself within 11 s.
        Assert.True(Until(() => hero.GetSkillOn(), 11));
        Run("click SkillAutoButton");
        Assert.Equal("自動発動OFF", TextOf("SkillAutoButton/Label"));
        Assert.False(Bm.skillAuto);
    }

    [Fact]
    public void GameSpeed()
    {
        StartBattle(1);
        Run("click SortieSibira", "click SpeedButton");
        Assert.Equal("x2", TextOf("SpeedButton/Label"));
        float resource = Fort.resourcePoint;
        Run("wait 2");
        // At x2, 2 s earn about 4; at x1, the same 2 s earn about 2.
        Assert.InRange(Fort.resourcePoint - resource, 3.9f, 4.1f);
        Run("click SpeedButton");
        Assert.Equal("x1", TextOf("SpeedButton/Label"));
        resource = Fort.resourcePoint;
        Run("wait 2");
        Assert.InRange(Fort.resourcePoint - resource, 1.9f, 2.1f);
    }

    [Fact]
    public void GiveUp()
    {
        StartBattle(1);
        Run("click ReturnButton", "wait 0.1");
        Assert.StartsWith("敗北", TextOf("LoseEffect/Text"));
        // The battle stops: the fort gains nothing; a key returns to the title.
        float resource = Fort.resourcePoint;
        Run("wait 1.5");
        // Nothing is earned while the lose effect shows.
        Assert.Equal(resource, Fort.resourcePoint);
        Run("key Submit", "wait 1");
        Assert.Equal("Title", Scene);
    }

    [Fact]
    public void Hud()
    {
        StartBattle(1);
        Assert.Equal("ライフ：10", TextOf("LifeView/Text"));
        Assert.Equal("出撃コスト：5", TextOf("ResourceView/Text"));
        Assert.Equal("撃破数：0/5", TextOf("KillView/Text"));
        // The first soldier hits the fort; Sibira helps finish it.
        Assert.True(Until(() => TextOf("LifeView/Text") == "ライフ：5", 40));
        Run("click SortieSibira", "wait 0.1");
        // The cost reads 6 after Sibira's 4 is paid.
        Assert.Equal("出撃コスト：6", TextOf("ResourceView/Text"));
        Assert.True(Until(() => TextOf("KillView/Text") == "撃破数：1/5", 3));
    }

    [Fact]
    public void Win()
    {
        Boot();
        // Unlike StartBattle, stage 1's clear flag is left unset here, so this run counts as the
        // first clear.
        Run("click Stage001", "wait 2", "click NovelSkip", "wait 5", "click Choice1", "wait 3", "click SortieSibira");
        // The first clear plays the end story and sets the flag; the win effect waits.
        Assert.True(Until(() => RatAppManager.IsPlaying(), 80));
        Assert.True(P.stageClear001);
        Assert.False(Shown("WinEffect"));
        Assert.True(Until(() => Shown("WinEffect"), 10));
        Run("wait 1.5", "key Submit", "wait 1");
        Assert.Equal("Title", Scene);
        Assert.True(Shown("Stage002"));
        Boot();
        // The flag survives a restart, so it was saved.
        Assert.True(P.stageClear001);
    }

    [Fact]
    public void Lose()
    {
        // The hardest difficulty: Sibira and Totono fall, then the fort.
        StartBattle(1, 1);
        Run("click SortieSibira", "wait 2", "click SortieTotono");
        Assert.True(Until(() => Shown("LoseEffect"), 80));
        Assert.Equal("ライフ：0", TextOf("LifeView/Text"));
        Run("wait 1.5", "key Submit", "wait 1");
        Assert.Equal("Title", Scene);
        // After the loss, Stage013 is offered, and the three ordu flags are still set after a
        // restart.
        Assert.True(Shown("Stage013"));
        Boot();
        Assert.True(P.orduArisia && P.orduSibira && P.orduTotono);
    }

    [Fact]
    public void StoryOnlyStage()
    {
        Boot();
        Run("click Stage008", "wait 2");
        // Stage 8 has a scene of its own, but it only plays a story. Skipping that story returns
        // to the title and marks the stage cleared.
        Assert.Equal("Stage8", Scene);
        Assert.StartsWith("今夜は", TextOf("WindowText"));
        Run("click NovelSkip", "wait 5");
        Assert.Equal("Title", Scene);
        Boot();
        Assert.True(P.stageClear008);
    }

    [Fact]
    public void RuleDamage()
    {
        StartBattle(1);
        Run("click SortieSibira");
        Unit hero = Find<Unit>("UnitSibira(Clone)");
        Unit soldier = Soldier();
        soldier.attack = 13;
        soldier.defense = 2;
        hero.Attack(soldier);
        // Attack 18 against defence 2 gives 16.
        Assert.Equal(soldier.maxHp - 16, soldier.GetCurrentHp());
        // With rank on both sides: 25.2 - 2.8.
        hero.rank = soldier.rank = 0.4f;
        hero.Attack(soldier);
        // Both attack and defence are multiplied by 1.4: 18 × 1.4 = 25.2 and 2 × 1.4 = 2.8, which
        // gives 22.4. The assertion expects 22 for this hit, for 38 in total.
        Assert.Equal(soldier.maxHp - 38, soldier.GetCurrentHp());
        hero.rank = soldier.rank = 0;
        soldier.Attack(hero);
        // Attack 13 against defence 5 gives 8, so 90 − 8 = 82.
        Assert.Equal(82, hero.GetCurrentHp());
        // Defence above attack: a tenth of it, whole points.
        hero.defense = 20;
        soldier.Attack(hero);
        // 13 / 10 = 1.3 counts as 1 point, so 82 becomes 81.
        Assert.Equal(81, hero.GetCurrentHp());
        hero.Attack(Fort);
        // Sibira's attack on her own fort leaves it at its 10.
        Assert.Equal(10, Fort.GetCurrentHp());
        // The fort's own damage stops at zero, which is death.
        Fort.DamegeHp(11);
        Assert.True(Fort.IsDead());
        // A skill with no branch of its own triples attack until it ends.
        soldier.SkillUse();
        Assert.True(soldier.GetSkillOn());
        soldier.SkillUse();
        // The second SkillUse call restores attack to 13.
        Assert.Equal(13f, soldier.attack);
    }

    [Fact]
    public void RuleHealing()
    {
        StartBattle(1);
        // Sindeli is dropped at x 200, near the fort, and Sibira further away at x 500. The 3.5 s
        // wait refills the resource between the two sorties.
        Run("drag SortieSindeli 200 390", "wait 3.5", "drag SortieSibira 500 390", "wait 0.1");
        Unit healer = Find<Unit>("UnitSindeli(Clone)");
        Unit hero = Find<Unit>("UnitSibira(Clone)");
        hero.DamegeHp(30);
        Fort.DamegeHp(1);
        // The nearest hurt ally (the fort) first, never above its maximum; then Sibira.
        Run("wait 1");
        Assert.Equal(10, Fort.GetCurrentHp());
        // The fort goes back from 9 to 10, and Sibira stays at 90 − 30 = 60 for now.
        Assert.Equal(60, hero.GetCurrentHp());
        Assert.True(Until(() => hero.GetCurrentHp() == 90, 12));
        Run("wait 3");
        // Sibira is still 90 three seconds after reaching full health.
        Assert.Equal(90, hero.GetCurrentHp());
    }

    [Fact]
    public void RuleTargeting()
    {
        StartBattle(1);
        Run("click SortieSibira");
        Unit hero = Find<Unit>("UnitSibira(Clone)");
        Unit soldier = Soldier();
        Run("click SortieSindeli", "wait 0.1");
        Unit healer = Find<Unit>("UnitSindeli(Clone)");
        // The own fort (nearest) is skipped, as is the steruss enemy fort.
        Assert.Same(soldier, Bm.FindNearestEnemy(hero));
        // The enemy soldier targets a unit of the player's group.
        Assert.Equal(Unit.GroupType.Player, Bm.FindNearestEnemy(soldier).group);
        soldier.steruss = true;
        Assert.Null(Bm.FindNearestEnemy(hero));
        // The healer returns null while no ally is hurt.
        Assert.Null(Bm.FindNearestEnemy(healer));
        hero.DamegeHp(1);
        // One point of damage is enough for the healer to target Sibira.
        Assert.Same(hero, Bm.FindNearestEnemy(healer));
    }

    [Fact]
    public void RuleProductivityBounds()
    {
        StartBattle(1);
        Fort.ChangeProductivity(2);
        Fort.ChangeProductivity(1.5f);
        // The factors multiply: 1 × 2 × 1.5 = 3.
        Assert.Equal(3f, Fort.productivity);
        Fort.ChangeProductivity(10);
        // 3 × 10 = 30, which is held at 5; one second at 5 then earns about 5.
        Assert.Equal(5f, Fort.productivity);
        Run("click SortieSibira");
        float resource = Fort.resourcePoint;
        Run("wait 1");
        Assert.InRange(Fort.resourcePoint - resource, 4.9f, 5.1f);
        Fort.ChangeProductivity(0.01f);
        // 5 × 0.01 = 0.05, which is raised to 1.
        Assert.Equal(1f, Fort.productivity);
    }

    [Fact]
    public void RuleDifficultyScaling()
    {
        // Difficulty 1 (option menu): +150 % on the 30/10/2 soldier.
        Boot();
        P.stageClear001 = true;
        // The difficulty is set through the options menu instead of SetDifficultyVolume, and stage
        // 1 is marked cleared so it opens straight into battle.
        Run("click Option", "wait 1", "set OptDifficulty 1", "click OptionClose", "wait 1", "click Stage001", "wait 1.5");
        Unit soldier = Soldier();
        // 30, 10 and 2 scaled by 2.5 give 75, 25 and 5.
        Assert.Equal((75, 25f, 5f), (soldier.maxHp, soldier.attack, soldier.defense));
        // Read once per battle: a change waits for the next one.
        P.SetDifficultyVolume(0);
        Run("wait 10.2");
        Assert.Equal(new[] { 75, 75 }, Bm.sortieUnits.Where(u => u.unitName == "敵兵").Select(u => u.maxHp));
        StartBattle(1, 0);
        soldier = Soldier();
        // At difficulty 0 the soldier keeps its base values.
        Assert.Equal((30, 10f, 2f), (soldier.maxHp, soldier.attack, soldier.defense));
    }

    [Fact]
    public void RuleWinBeforeLoss()
    {
        StartBattle(1);
        Fort.DamegeHp(10);
        // Both forts fall in the same step: the player's fort goes 10 − 10 = 0, and the enemy fort
        // takes 6 against its 5.
        Find<Unit>("EnemyFort1").DamegeHp(6);
        Run("wait 0.2");
        Assert.True(Shown("WinEffect"));
        // When both forts fall at once, the win effect shows and the lose effect does not.
        Assert.False(Shown("LoseEffect"));
    }
}
