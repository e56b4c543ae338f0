using RAT;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Composes the stage scenes "Stage1" … "Stage15" from the real battle classes, wired as the
/// engine's inspector would. Stage8 is story only; every other stage is a battle built by one
/// method from a row of the stage table. Screen space is 1280x720, origin bottom-left.
/// </summary>
public static class StageScenes
{
    /// <summary>One row of the stage table.</summary>
    private struct StageData
    {
        public int forts;           // enemy fort count (positions from fortPositions)
        public int fortHp;          // units each enemy fort produces
        public int enemyHp;         // stats of the unit the forts produce
        public float enemyAttack;
        public float enemyDefense;
        public int enemyCost;       // an enemy fort gains 1.5 points a second: one unit every cost/1.5 s
        public bool walls;
        public string next;         // nextStageSceneName

        public StageData(int _forts, int _fortHp, int _hp, float _attack, float _defense, int _cost, bool _walls, string _next)
        {
            forts = _forts;
            fortHp = _fortHp;
            enemyHp = _hp;
            enemyAttack = _attack;
            enemyDefense = _defense;
            enemyCost = _cost;
            walls = _walls;
            next = _next;
        }
    }

    /// <summary>
    /// Per-stage data, index = stage - 1. A battle lasts about fortHp * cost / 1.5 seconds (the
    /// last unit a fort produces ends it when nothing else is left). Stage7's first visit has no
    /// party: Arisia's fort wins it with rank-ups and her skill.
    /// </summary>
    private static readonly StageData[] stages =
    {
        new StageData(1, 6, 30, 10, 2, 15, false, "Stage2"),
        new StageData(1, 6, 32, 11, 2, 15, false, "Stage3"),
        new StageData(2, 6, 34, 11, 2, 15, true, "Stage4"),
        new StageData(2, 7, 36, 12, 3, 15, false, "Stage5"),
        new StageData(2, 7, 38, 12, 3, 15, true, "Stage6"),
        new StageData(3, 6, 40, 13, 3, 15, false, "Stage7"),
        new StageData(1, 6, 40, 12, 2, 15, false, "Stage8"),
        default(StageData),    // Stage8: story only
        new StageData(2, 8, 44, 13, 3, 15, true, "Stage10"),
        new StageData(3, 7, 46, 14, 4, 15, false, "Stage11"),
        new StageData(3, 8, 48, 14, 4, 15, true, "Stage12"),
        new StageData(3, 8, 50, 15, 4, 18, false, "Stage13"),
        new StageData(2, 9, 52, 14, 5, 18, true, "Stage14"),
        new StageData(3, 9, 54, 14, 5, 18, false, "Stage15"),
        new StageData(4, 10, 60, 16, 5, 18, true, "Title"),
    };

    /// <summary>Enemy fort positions by fort count (index = count - 1).</summary>
    private static readonly Vector2[][] fortPositions =
    {
        new[] { new Vector2(1150, 390) },
        new[] { new Vector2(1150, 270), new Vector2(1150, 510) },
        new[] { new Vector2(1150, 220), new Vector2(1050, 390), new Vector2(1150, 560) },
        new[] { new Vector2(1150, 220), new Vector2(1050, 330), new Vector2(1050, 450), new Vector2(1150, 560) },
    };

    /// <summary>The walls of a stage with walls: "WallArea" … "WallArea (3)" (x, y, w, h).</summary>
    private static readonly Rect[] walls =
    {
        new Rect(800, 280, 40, 110),
        new Rect(800, 500, 40, 110),
        new Rect(920, 390, 40, 110),
        new Rect(920, 180, 40, 80),
    };

    /// <summary>A hero: key (object names "Unit"+key, "Sortie"+key, BattleManager field "unit"+key), stats and skill.</summary>
    private struct HeroData
    {
        public string key, unitName, skillName, skillText;
        public int hp, cost;
        public float attack, defense, speed, range, interval;
        public bool healer;

        public HeroData(string _key, string _unitName, int _hp, float _attack, float _defense, float _speed, float _range, float _interval, int _cost, string _skillName, string _skillText)
        {
            key = _key;
            unitName = _unitName;
            hp = _hp;
            attack = _attack;
            defense = _defense;
            speed = _speed;
            range = _range;
            interval = _interval;
            cost = _cost;
            skillName = _skillName;
            skillText = _skillText;
            healer = _key == "Sindeli";
        }
    }

    /// <summary>The six party heroes, then the two final-battle forms (Stage15 only).</summary>
    private static readonly HeroData[] heroes =
    {
        new HeroData("Sibira", "シビラ", 90, 18, 5, 90, 60, 1.0f, 4, "疾風の剣", "30秒間、攻撃力1.3倍、射程と索敵範囲3倍"),
        new HeroData("Totono", "行商人トトノ", 60, 11, 3, 70, 60, 1.2f, 2, "出張販売", "15秒間、足を止めて商売する。生産力2倍"),
        new HeroData("Sutera", "見習い天馬騎士ステラ", 70, 15, 3, 120, 50, 0.8f, 3, "天馬の翼", "5秒間、移動と攻撃が速くなり、敵に狙われない"),
        new HeroData("Abi", "新米兵士アビー", 110, 12, 8, 70, 50, 1.2f, 3, "守りの構え", "80秒間、防御力1.4倍・攻撃力0.8倍、生産力1.5倍"),
        new HeroData("Pomie", "紅玉の射手ポミエ", 55, 16, 2, 80, 150, 1.5f, 4, "紅玉の矢", "20秒間、攻撃力1.4倍、射程と索敵範囲2倍"),
        new HeroData("Sindeli", "治癒術士シンディ", 55, 12, 2, 80, 120, 1.5f, 4, "癒しの祈り", "25秒間、回復量1.2倍"),
        new HeroData("SibiraFinal", "シビラ ", 160, 30, 10, 100, 60, 0.8f, 6, "決戦の剣", "30秒間、攻撃力15000、射程と索敵範囲3倍"),
        new HeroData("ArisiaFinal", "近衛騎士アリシア(決戦)", 200, 25, 12, 80, 60, 1.0f, 8, "最後の一撃", "1秒間、攻撃力と防御力30倍、その後は力尽きる"),
    };

    /// <summary>Composes scene "Stage" + _stage.</summary>
    public static void Compose(int _stage)
    {
        GameObject character = new GameObject("PlayerCharacter");
        new GameObject("RatSceneSetting").AddComponent<RatSceneSetting>().playerCharacter = character;

        if (_stage == 8)
        {
            new GameObject("NovelManager").AddComponent<NovelManager>().labelName = "Stage8";
            return;
        }
        ComposeBattle(_stage, stages[_stage - 1]);
    }

    /// <summary>A battle scene: manager, field, forts, hero buttons, menus and views.</summary>
    private static void ComposeBattle(int _stage, StageData _data)
    {
        BattleManager manager = new GameObject("BattleManager").AddComponent<BattleManager>();
        manager.nextStageSceneName = _data.next;
        manager.labelNameStart = "Stage" + _stage + "Start";
        manager.labelNameEnd = "Stage" + _stage + "End";

        Transform layer = Ui.Node("UiLayer", null, 640, 360, 1280, 720).transform;
        Ui.Node("SortieDropArea", layer, 410, 390, 660, 440).SetActive(false);
        if (_data.walls)
        {
            for (int i = 0; i < walls.Length; ++i)
            {
                Ui.Node(i == 0 ? "WallArea" : "WallArea (" + i + ")", layer, walls[i].x, walls[i].y, walls[i].width, walls[i].height);
            }
        }

        // The player's fort: its HP is the battle's life, its resource pays the sorties.
        GameObject fortObject = Ui.Node("PlayerFortUnit", layer, 110, 390, 80, 80);
        FortUnit fort = UnitBody<FortUnit>(fortObject, "Arisia", false);
        Stats(fort, "近衛騎士アリシア", 10, 12, 8, 0, 130, 130, 1.0f, 5);
        fort.preSp = 50;
        fort.skillName = "近衛の盾";
        fort.skillText = "50秒間、攻撃力と防御力3倍";
        fort.resourcePoint = 5;
        manager.playerFort = fort;

        // Enemy forts produce their unit whenever they can pay, losing 1 HP each time.
        NormalUnit enemy = UnitBody<NormalUnit>(UnitPrefab("EnemySoldier"), "EnemySoldier", false);
        Stats(enemy, "敵兵", _data.enemyHp, _data.enemyAttack, _data.enemyDefense, 60, 50, 1500, 1.5f, _data.enemyCost);
        Enemy(enemy);
        for (int i = 0; i < _data.forts; ++i)
        {
            Vector2 p = fortPositions[_data.forts - 1][i];
            EnemyFortUnit enemyFort = UnitBody<EnemyFortUnit>(Ui.Node("EnemyFort" + (i + 1), layer, p.x, p.y, 80, 80), "EnemyFort", false);
            Stats(enemyFort, "敵の砦", _data.fortHp, 0, 5, 0, 0, 0, 1.0f, 0);
            Enemy(enemyFort);
            enemyFort.productionUnit = enemy;
            enemyFort.maxResourcePoint = _data.enemyCost;
        }

        // Sortie buttons along the bottom; the final forms sit in the bottom menu so they show with it.
        GameObject dropArea = layer.Find("SortieDropArea").gameObject;
        for (int i = 0; i < 6; ++i)
        {
            Host.Set(manager, "unit" + heroes[i].key, HeroButton(heroes[i], layer, 70 + 120 * i, dropArea));
        }
        GameObject menu = Ui.Node("BottomMenu", layer, 980, 690, 600, 50);
        Host.Set(manager, "bottomMenu", menu);
        if (_stage == 15)
        {
            HeroButton(heroes[6], menu.transform, 790, dropArea);
            HeroButton(heroes[7], menu.transform, 910, dropArea);
        }
        Button speed = Ui.Button("SpeedButton", menu.transform, 740, 690, 100, 40, "x1", null);
        Host.Set(speed.gameObject.AddComponent<SpeedButton>(), "speedText", Caption(speed));
        Button auto = Ui.Button("SkillAutoButton", menu.transform, 860, 690, 120, 40, "自動発動OFF", null);
        Host.Set(auto.gameObject.AddComponent<SkillAutoButton>(), "skillAutoText", Caption(auto));
        Ui.Button("AllSkillButton", menu.transform, 990, 690, 120, 40, "全員スキル", manager.allSkillOn);
        Ui.Button("ReturnButton", menu.transform, 1140, 690, 120, 40, "あきらめる", null).gameObject.AddComponent<ReturnButton>();

        StatusPanel(layer, fort);
        Host.Set(Hud<LifeView>(layer, "LifeView", 110, "lifeText"), "unit", fort);
        Host.Set(Hud<ResourceView>(layer, "ResourceView", 300, "resourceText"), "unit", fort);
        Hud<EnemmyLifeView>(layer, "KillView", 490, "lifeText");

        manager.uiEffectStart = Effect(layer, "StartEffect", "戦闘開始");
        manager.uiEffectWin = Effect(layer, "WinEffect", "勝利！ キーを押してタイトルへ");
        manager.uiEffectLose = Effect(layer, "LoseEffect", "敗北… キーを押してタイトルへ");
    }

    /// <summary>A unit prefab (in no scene) at the origin.</summary>
    private static GameObject UnitPrefab(string _name)
    {
        GameObject prefab = Host.Prefab(_name);
        prefab.AddComponent<RectTransform>().sizeDelta = new Vector2(64, 64);
        return prefab;
    }

    /// <summary>
    /// The parts every unit has: an "Image" child (with an inactive "Maker" under it for
    /// draggable heroes), an HP slider, the skill-ready and skill-burn marks, Animator, Button.
    /// </summary>
    private static T UnitBody<T>(GameObject _obj, string _stand, bool _maker) where T : Unit
    {
        Vector3 p = _obj.transform.position;
        Transform t = _obj.transform;
        Image image = Ui.Picture("Image", t, p.x, p.y, 64, 64);
        image.sprite = Resources.Load<Sprite>("Stand/" + _stand);
        if (_maker)
        {
            Ui.Node("Maker", image.transform, p.x, p.y - 40, 64, 16).SetActive(false);
        }
        Slider slider = Ui.Slider("HpSlider", t, p.x, p.y + 40, 64, 8, 1, 1, null);
        GameObject skillOk = Ui.Label("SkillOk", t, p.x, p.y + 56, 64, 20, "スキルOK").gameObject;
        skillOk.SetActive(false);
        GameObject skillBurn = Ui.Node("SkillBurn", t, p.x, p.y, 80, 80);
        skillBurn.SetActive(false);
        _obj.AddComponent<Animator>();
        _obj.AddComponent<Button>();
        T unit = _obj.AddComponent<T>();
        Host.Set(unit, "hpSlider", slider);
        unit.skillOk = skillOk;
        unit.skillBurn = skillBurn;
        unit.unitStandImage = "Stand/" + _stand;
        return unit;
    }

    /// <summary>Plain working stats (SP 100, first skill SP 40).</summary>
    private static void Stats(Unit _unit, string _name, int _hp, float _attack, float _defense, float _speed, float _range, float _search, float _interval, int _cost)
    {
        _unit.unitName = _name;
        _unit.maxHp = _hp;
        _unit.maxSp = 100;
        _unit.preSp = 40;
        _unit.attack = _attack;
        _unit.defense = _defense;
        _unit.moveSpeed = _speed;
        _unit.attackDistance = _range;
        _unit.searchEnemyDistance = _search;
        _unit.actionInterval = _interval;
        _unit.cost = _cost;
        _unit.group = Unit.GroupType.Player;
    }

    /// <summary>Enemy side: no SP (the generic skill branch would triple attack every frame under auto skill).</summary>
    private static void Enemy(Unit _unit)
    {
        _unit.group = Unit.GroupType.Enemy;
        _unit.maxSp = 0;
        _unit.preSp = 0;
    }

    /// <summary>A hero prefab and its sortie button "Sortie"+key (drag or click), at the bottom row.</summary>
    private static GameObject HeroButton(HeroData _hero, Transform _parent, float _x, GameObject _dropArea)
    {
        GameObject prefab = UnitPrefab("Unit" + _hero.key);
        NormalUnit unit = UnitBody<NormalUnit>(prefab, _hero.key, true);
        Stats(unit, _hero.unitName, _hero.hp, _hero.attack, _hero.defense, _hero.speed, _hero.range, 600, _hero.interval, _hero.cost);
        unit.skillName = _hero.skillName;
        unit.skillText = _hero.skillText;
        unit.healer = _hero.healer;
        unit.infight = true;
        unit.infight_march = true;
        // The pointer marker follows a drag; the hero moves only when dropped in the area.
        prefab.AddComponent<DragUnitButton>().dragObject = prefab.transform.Find("Image/Maker").gameObject;

        GameObject button = Ui.Node("Sortie" + _hero.key, _parent, _x, 60, 110, 100);
        button.AddComponent<Button>();
        GameObject unitImage = Ui.Picture("UnitImage", button.transform, _x, 60, 64, 64).gameObject;
        unitImage.GetComponent<Image>().sprite = Resources.Load<Sprite>("Stand/" + _hero.key);
        unitImage.SetActive(false);
        Text nameText = Ui.Label("Name", button.transform, _x, 90, 110, 30, "");
        Text costText = Ui.Label("Cost", button.transform, _x, 30, 110, 30, "");
        DragSortieButton drag = button.AddComponent<DragSortieButton>();
        drag.unitPrefab = unit;
        drag.costText = costText;
        drag.dragObject = unitImage;
        drag.dropAreaObject = _dropArea;
        SortieButton click = button.AddComponent<SortieButton>();
        click.unitPrefab = unit;
        click.unitNameText = nameText;
        click.costText = costText;
        return button;
    }

    /// <summary>The "Label" Text that Compose.Button puts under a button.</summary>
    private static Text Caption(Button _button)
    {
        return _button.transform.Find("Label").GetComponent<Text>();
    }

    /// <summary>A HUD view at the top of the screen with its Text child "Text" set in _textField.</summary>
    private static T Hud<T>(Transform _layer, string _name, float _x, string _textField) where T : MonoBehaviour
    {
        GameObject obj = Ui.Node(_name, _layer, _x, 690, 180, 30);
        return Host.Set(obj.AddComponent<T>(), _textField, Ui.Label("Text", obj.transform, _x, 690, 180, 30, ""));
    }

    /// <summary>"StatusView": the shown unit's texts and stand image, and its skill, march and rank-up buttons.</summary>
    private static void StatusPanel(Transform _layer, FortUnit _defaultUnit)
    {
        StatusView view = Ui.Node("StatusView", _layer, 1080, 80, 400, 150).AddComponent<StatusView>();
        Transform t = view.transform;
        string[] texts = { "viewUnitName", "viewUnitHp", "viewUnitSp", "viewUnitRank", "viewUnitCost", "viewUnitAttack", "viewUnitDefense", "viewUnitSkillName", "viewUnitSkillText" };
        for (int i = 0; i < texts.Length; ++i)
        {
            // "viewUnitHp" -> child "Hp"
            Host.Set(view, texts[i], Ui.Label(texts[i].Substring(8), t, 950 + 90 * (i % 3), 140 - 20 * (i / 3), 90, 20, ""));
        }
        Host.Set(view, "viewUnitImage", Ui.Picture("StandImage", t, 1230, 100, 80, 80));
        Button skill = Ui.Button("ButtonSkill", t, 940, 30, 100, 40, "スキル\n発動!!", null);
        Host.Set(view, "viewUnitSkillButton", skill);
        Host.Set(view, "viewSkillButton", Caption(skill));
        Button march = Ui.Button("ButtonMarch", t, 1060, 30, 100, 40, "防衛", null);
        Host.Set(view, "viewUnitMarchButton", march);
        Host.Set(view, "viewUnitMarchText", Caption(march));
        Host.Set(view, "viewUnitRankButton", Ui.Button("ButtonDual", t, 1180, 30, 100, 40, "ランクアップ", null));
        Host.Set(view, "defaultUnit", _defaultUnit);
    }

    /// <summary>An inactive effect object with an Animator and a caption.</summary>
    private static GameObject Effect(Transform _layer, string _name, string _caption)
    {
        GameObject effect = Ui.Node(_name, _layer, 640, 400, 600, 120);
        effect.AddComponent<Animator>();
        Ui.Label("Text", effect.transform, 640, 400, 600, 120, _caption);
        effect.SetActive(false);
        return effect;
    }
}
