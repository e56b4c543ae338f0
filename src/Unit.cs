/*
 * Base class for every unit, player or enemy. It holds the unit's stats, HP and skill gauge and
 * acts on them each battle step. Start fills HP and skill points, adds the unit to
 * BattleManager.sortieUnits, builds its UnitAI, and finds by name the status view, the player
 * fort, the drop area and up to four wall areas. UpdateUnit takes a time step and runs the AI, the
 * skill timer and skill point regeneration. Attack works out damage and passes it to the target's
 * GetDamage, which clamps HP, updates the bar and reports through onDamage.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

// 全てのユニットの元になるクラス
public class Unit : MonoBehaviour
{
    public enum GroupType
    {
        Player,
        Enemy,
    }

    // ユニット名
    public string unitName;
    // ユニットのLife
    public int maxHp;
    // ユニットのスキル
    public float maxSp;
    /// <summary>
    /// Starting skill points. Start copies them into the gauge, and GetCurrentSp reports them while
    /// HP is zero.
    /// </summary>
    public float preSp;
    // ユニットのランク
    public float rank;
    // ユニットの攻撃力
    public float attack;
    // ユニットの防御力
    public float defense;
    // ユニットのスキル名
    public string skillName;
    // ユニットのスキル内容
    [TextArea] // 複数行入力できるように
    public string skillText;
    // ユニットの移動速度
    public float moveSpeed;
    // ユニットの攻撃可能距離
    public float attackDistance;
    // ユニットの索敵可能距離
    public float searchEnemyDistance;
    // ユニットの行動間隔(攻撃頻度)
    public float actionInterval;
    // ユニットの出撃コスト
    public int cost;
    // 所属する陣営(味方か敵か)
    public GroupType group;
    // シュトルーを受けているか
    public bool steruss;
    // 戦闘中か
    public bool infight;
    // 戦闘中に防衛拠点に移動するか
    public bool infight_march;
    // 回復するかどうか
    public bool healer;
    // 出撃させるユニットをドラッグする範囲
    public GameObject dropArea;
    // 全体のUI
    public GameObject uiArea;
    // ユニットが壁の中にいるかどうか
    public  bool wall_flag;
    public bool wall_positive_x;
    public bool wall_positive_y;
    public bool wall_negative_x;
    public bool wall_negative_y;
    /// <summary>
    /// MoveWall adds this to the unit's y before comparing with the wall, so a unit less than this
    /// far below the wall's centre is still pushed upward.
    /// </summary>
    public float wall_distance;
    public float wall_x;
    public float wall_y;
    //　バーストアタックの吹き出し
    public GameObject skillOk;
    //　スキルのアニメーション
    public GameObject skillBurn;
    //　ステータスを見るUI
    public string unitStandImage;
    public GameObject staView;
    public StatusView scriptStaView;
    // ユニットが戦闘中の時の目標地点(防衛拠点)を取得する
    public GameObject fortGet;
    /// <summary>
    /// Every unit, enemies included, links to the FortUnit of the object named PlayerFortUnit;
    /// rank-ups and the productivity skills act on it.
    /// </summary>
    public FortUnit fortGettotono;
    /// <summary>
    /// Walls are found by name in Start; a missing one stays null and InTheWallMove skips it.
    /// </summary>
    public GameObject wallAreaObject0;
    public GameObject wallAreaObject1;
    public GameObject wallAreaObject2;
    public GameObject wallAreaObject3;
    // ボタンがクリックされた時に呼び出されるコンポーネント
    public Button button;

    // ダメージを受けた時にコールバックされるdelegate
    public System.Action<Unit, int> onDamage;

    // 以下内部コンポーネント
    // Slider型の変数にSerializeFieldを付ける
    // hpSliderを宣言しているが、後ほどInspectorで設定するため「null」と表示されている。
    [SerializeField] protected Slider hpSlider;
    /// <summary>
    /// Built in Start; before that currentHp is 0, so UpdateUnit returns early and never reaches
    /// the AI.
    /// </summary>
    protected UnitAI unitAi;

    // 内部変数
    // 現在のヘルス
    protected int currentHp;
    // スキルゲージ
    protected float currentSp;
    // バトルマネージャーから時間を取得
    protected float deltaTime;
    // 移動のアニメーション
    protected Animator animator;
    // スキルが発生しているか
    protected bool skillOn;
    // スキルになるまでの時間測定
    protected float skillTime;
    // スキルで攻撃力を置き換える前の攻撃力
    protected float attackBeforeSkill;
    // 反転のためにスケールの値を見る
    protected RectTransform childImage;

    // データを他のスクリプトから見る
    public virtual bool isFort
    {
        get { return false; }
    }

    public float GetCurrentHp()
    {
        return currentHp;
    }
    public float GetMaxHp()
    {
        return maxHp;
    }
    
    // スキルゲージを取得する関数
    public float GetCurrentSp()
    {
        // Zero HP means the unit is dead or has not run Start yet, as with a prefab shown in the
        // status view, so the preset starting value is reported instead.
        if( currentHp == 0 )
        {
            return preSp;
        }
        return currentSp;
    }

    // 防衛時のダメージを受ける
    public void DamegeHp( int damege )
    {
        // The result is clamped at 0 so that IsDead sees exactly zero; unlike GetDamage, this
        // leaves the HP bar unchanged.
        currentHp = Mathf.Max( currentHp - damege, 0 );
    }
    // スキルゲージを減らす
    public void DamegeSp( int damege )
    {
        // There is no clamp here; the status view spends 50 only after CanSkill has required at
        // least 50.
        currentSp -= damege;
    }


    // スキルが発生しているかどうか
    public bool GetSkillOn()
    {
        return skillOn;
    }
    // 戦闘中かどうか
    public bool isInfight()
    {
        return infight;
    }
    // 進軍中、撤退中か
    public bool isInfightMarch()
    {
        return infight_march;
    }
    // 撤退中から進軍中に進軍中から撤退中に変える
    public void changeInfight()
    {
        // Move reads this flag while the unit is in a fight: marching heads for the target, and
        // defending heads back to the player fort.
        if( infight_march )
        {
            infight_march = false;
        } else
        {
            infight_march = true;
        }
    }
    // 死んでしまったかどうか
    public bool IsDead()
    {
        // HP is clamped at 0 on damage, so exact zero marks death; a unit that has not run Start
        // also reads as dead.
        return (currentHp == 0);
    }

    // 指定したユニットが自身の敵であるかどうかを判断する
    public bool IsEnemy( Unit targetUnit )
    {
        // With only two groups, any unit of the other group is an enemy and a unit is never its
        // own enemy.
        return !(group == targetUnit.group);
    }

    // 指定したユニットとの距離を取得する
    public float Distance( Unit targetUnit )
    {
        return Vector3.Distance( this.transform.position, targetUnit.transform.position );
    }

    
    // ターゲットの方向へ移動する
    public void Move( Vector3 targetPosition )
    {
        // The unit's position becomes a screen point for the wall rectangle tests; with a null
        // camera it is used as it is.
        Vector2 screen_pos = RectTransformUtility.WorldToScreenPoint( null, transform.position );

        // A unit in a fight that is not marching heads for the player fort instead of the target.
        // In every case, being inside a wall takes priority and pushes the unit out instead of
        // steering it.
        if( infight && !infight_march )
        {
            if ( InTheWallMove( screen_pos ) != null )
            {
                MoveWall( InTheWallMove( screen_pos ), fortGet.transform.position );
            } else
            {
                transform.position = Vector3.MoveTowards( transform.position, fortGet.transform.position, moveSpeed * deltaTime );
            }
        } else if( InTheWallMove( screen_pos ) != null )
        {
            MoveWall( InTheWallMove( screen_pos ) , targetPosition );
        } else
        {
            transform.position = Vector3.MoveTowards( transform.position, targetPosition, moveSpeed * deltaTime );
        }
        //反転
        if ( transform.position.x > targetPosition.x )
        {
            childImage.localScale = new Vector3( -1f, 1f, 1f );
        }
        else
        {
            childImage.localScale = new Vector3( 1f, 1f, 1f );
        }
    }
    /// <summary>
    /// Walls are tested in order from 0 to 3, and the first one whose rectangle holds the point is
    /// returned; null means the unit is in no wall.
    /// </summary>
    public GameObject InTheWallMove( Vector3 screen_pos )
    {
        if ( wallAreaObject0 != null )
        {
            if ( RectTransformUtility.RectangleContainsScreenPoint( wallAreaObject0.GetComponent<RectTransform>(), screen_pos) == true )
            {
                return wallAreaObject0;
            }
        }
        if ( wallAreaObject1 != null )
        {
            if ( RectTransformUtility.RectangleContainsScreenPoint( wallAreaObject1.GetComponent<RectTransform>(), screen_pos) == true )
            {
                return wallAreaObject1;
            }
        }
        if ( wallAreaObject2 != null )
        {
            if ( RectTransformUtility.RectangleContainsScreenPoint( wallAreaObject2.GetComponent<RectTransform>(), screen_pos) == true )
            {
                return wallAreaObject2;
            }
        }
        if ( wallAreaObject3 != null )
        {
            if ( RectTransformUtility.RectangleContainsScreenPoint( wallAreaObject3.GetComponent<RectTransform>(), screen_pos) == true )
            {
                return wallAreaObject3;
            }
        }
        return null;
    }
    /// <summary>
    /// Pushes the unit diagonally away from the wall's centre. For example, with the wall at (100,
    /// 100), the unit at (90, 80) and wall_distance 30, x is -1 because 100 is not below 90, and y
    /// is +1 because 100 is below 110. The unit then moves left and up by moveSpeed times deltaTime
    /// on each axis.
    /// </summary>
    public void MoveWall( GameObject wallAreaObject, Vector3 targetPosition )
    {
        float x = 0f;
        float y = 0f;

        if ( wallAreaObject.transform.position.x < transform.position.x )
        {

            x = 1;
        } else
        {
            x = -1;
        }
        if ( wallAreaObject.transform.position.y < transform.position.y + wall_distance )
        {

            y = 1; 
        } else
        {
            y = -1;
        }
        this.transform.Translate( x * moveSpeed * deltaTime, y * moveSpeed * deltaTime, 0);
    }

    void Start()
    {
        animator = GetComponent<Animator>();
        childImage = transform.Find( "Image" ).gameObject.GetComponent<RectTransform>();
        // Filling HP before the bar is set makes the bar start full.
        currentHp = maxHp;
        currentSp = preSp;
        skillOn = false;
        skillTime = 0f;
        hpSlider.maxValue = maxHp;
        hpSlider.value = currentHp;
        // Every started unit, of either group, is added to the battle's sortieUnits list.
        BattleManager.Get().sortieUnits.Add( this );
        CreateAI();
        button = GetComponent<Button>();
        button.onClick.AddListener( OnButtonClick );
        staView = GameObject.Find( "StatusView" );
        scriptStaView = staView.GetComponent<StatusView>();
        fortGet = GameObject.Find( "PlayerFortUnit" );
        fortGettotono = fortGet.GetComponent<FortUnit>();
        uiArea = GameObject.Find( "UiLayer" );
        dropArea = uiArea.transform.Find( "SortieDropArea" ).gameObject;
        // Subclasses can override Steruss to start with a different steruss value; the base
        // version clears it.
        Steruss();

        wallAreaObject0 = GameObject.Find( "WallArea" );
        wallAreaObject1 = GameObject.Find( "WallArea (1)" );
        wallAreaObject2 = GameObject.Find( "WallArea (2)" );
        wallAreaObject3 = GameObject.Find( "WallArea (3)" );
        // This replaces any inspector value each time the unit starts.
        wall_distance = 30f;
        wall_x = 0f;
        wall_y = 0f;

    }

    private void OnButtonClick()
    {
        // Clicking a unit selects it in the status view.
        scriptStaView.SetUnit(this);
    }

    // ランクアップできるか
    public bool CanRankUp( int x )
    {
        // Needs a player fort with at least x resource points after truncation, so 19.9 points
        // fail a cost of 20. The rank must also be at most 1.6, which allows one more step from
        // 1.6.
        if ( fortGettotono != null && (int)fortGettotono.GetResourcePoint() >= x && rank <= 1.6f )
        {
            return true;
        } else
        {
            return false;
        }
    }

    // ランクアップ
    public void RankUp()
    {
        // This does not check CanRankUp itself; the status view enables its button only while that
        // holds. The unit's cost is passed negated to the fort.
        rank += 0.4f;
        fortGettotono.ChangeResourcePoint( -cost );
    }

    // スキルが使えるかどうか
    public bool CanSkill()
    {
        // A running skill blocks another start; otherwise the gauge needs the 50 points that the
        // status view spends.
        if ( skillOn )
        {
            return false; 
        }
        return currentSp >= 50;
    }

    // スキルを発動した時
    public void SkillUse()
    {
        // シビラ
        if( unitName == "シビラ" )
        {
            // Each named unit is matched by its exact unitName and has a toggle branch. Starting
            // changes stats and sets skillTime; when UpdateUnit counts that to zero it calls
            // SkillUse again to take the ending path. Ending sets the gauge to a fixed value
            // instead of keeping what was left. In this branch attack rises by 1.3 times and both
            // ranges triple for 30 time units, so attack 100 becomes 130 and returns to 100, and
            // the gauge ends at 30.
            if( skillOn )
            {
                skillOn = false;
                skillBurn.SetActive( false );
                attack = attack / 1.3f;
                attackDistance = attackDistance / 3;
                searchEnemyDistance = searchEnemyDistance / 3;
                skillTime = 0f;
                currentSp = 30f;
                this.GetComponent<Animator>().Play( "UnitIdle" );
            }
            else
            {
                skillOn = true;
                skillBurn.SetActive( true );
                skillOk.SetActive( false );
                attack = attack * 1.3f;
                attackDistance = attackDistance * 3;
                searchEnemyDistance = searchEnemyDistance * 3;
                skillTime = 30f;
                this.GetComponent<Animator>().Play( "UnitSkill_Idle" );
            }
        }
        // シビラ（決戦装備）
        else if ( unitName == "シビラ " )
        {
            // This name differs from the one above only by a trailing space. Attack is saved, set
            // to 15000 for the skill, and then restored from attackBeforeSkill instead of being
            // divided.
            if ( skillOn )
            {
                skillOn = false;
                skillBurn.SetActive( false );
                attack = attackBeforeSkill;
                attackDistance = attackDistance / 3;
                searchEnemyDistance = searchEnemyDistance / 3;
                skillTime = 0f;
                currentSp = 30f;
                this.GetComponent<Animator>( ).Play( "UnitIdle" );
            } else
            {
                skillOn = true;
                skillBurn.SetActive( true );
                skillOk.SetActive( false );
                attackBeforeSkill = attack;
                attack = 15000;
                attackDistance = attackDistance * 3;
                searchEnemyDistance = searchEnemyDistance * 3;
                skillTime = 30f;
                this.GetComponent<Animator>( ).Play( "UnitSkill_Idle" );
            }
        }
        // ステラ
        else if ( unitName == "見習い天馬騎士ステラ" )
        {
            // This skill doubles both ranges and move speed, cuts the action interval to a quarter
            // and sets steruss for 5 time units. Ending undoes each factor, and the gauge restarts
            // at 47.
            if ( skillOn )
            {
                skillOn = false;
                skillBurn.SetActive( false );
                attackDistance = attackDistance / 2;
                searchEnemyDistance = searchEnemyDistance / 2;
                moveSpeed = moveSpeed / 2;
                actionInterval = actionInterval * 4;
                skillTime = 0f;
                steruss = false;
                currentSp = 47f;
                this.GetComponent<Animator>( ).Play( "UnitIdle" );
            } else
            {
                skillOn = true;
                skillBurn.SetActive( true );
                skillOk.SetActive( false );
                attackDistance = attackDistance * 2;
                moveSpeed = moveSpeed * 2;
                searchEnemyDistance = searchEnemyDistance * 2;
                actionInterval = actionInterval / 4;
                skillTime = 5f;
                steruss = true;
                this.GetComponent<Animator>( ).Play( "UnitSkill_Idle" );
            }
        }
        // アビー
        else if ( unitName == "新米兵士アビー" )
        {
            // Attack times 0.8 and defense times 1.4 for 80 time units. The fort gets
            // ChangeProductivity(1.5) on start and ChangeProductivity(0.7) on end, and the gauge
            // ends at 10.
            if ( skillOn )
            {
                skillOn = false;
                skillBurn.SetActive( false );
                attack = attack / 0.8f;
                defense = defense / 1.4f;
                fortGettotono.ChangeProductivity( 0.7f );
                currentSp = 10f;
                this.GetComponent<Animator>( ).Play( "UnitIdle" );
            } else
            {
                skillOn = true;
                skillBurn.SetActive( true );
                skillOk.SetActive( false );
                attack = attack * 0.8f;
                defense = defense * 1.4f;
                fortGettotono.ChangeProductivity( 1.5f );
                skillTime = 80f;
                this.GetComponent<Animator>( ).Play( "UnitSkill_Idle" );
            }
        }
        // ポミエ
        else if ( unitName == "紅玉の射手ポミエ" )
        {
            if ( skillOn )
            {
                skillOn = false;
                skillBurn.SetActive( false );
                attack = attack / 1.4f;
                attackDistance = attackDistance / 2;
                searchEnemyDistance = searchEnemyDistance / 2;
                currentSp = 40f;
                this.GetComponent<Animator>( ).Play( "UnitIdle" );
            } else
            {
                skillOn = true;
                skillBurn.SetActive( true );
                skillOk.SetActive( false );
                attack = attack * 1.4f;
                attackDistance = attackDistance * 2;
                searchEnemyDistance = searchEnemyDistance * 2;
                skillTime = 20f;
                this.GetComponent<Animator>( ).Play( "UnitSkill_Idle" );
            }
        }
        // トトノ
        else if ( unitName == "行商人トトノ" )
        {
            // Action interval times 10 and move speed divided by 10 for 15 time units, with
            // ChangeProductivity(2) on start. Ending reverses both factors, calls
            // ChangeProductivity(0.5) and sets the gauge to 30.
            if ( skillOn )
            {
                skillOn = false;
                skillBurn.SetActive( false );
                actionInterval = actionInterval / 10f;
                moveSpeed = moveSpeed * 10f;
                fortGettotono.ChangeProductivity( 0.5f );
                currentSp = 30f;
                this.GetComponent<Animator>( ).Play( "UnitIdle" );
            } else
            {
                skillOn = true;
                skillOk.SetActive( false );
                skillBurn.SetActive( true );
                actionInterval = actionInterval * 10f;
                fortGettotono.ChangeProductivity( 2 );
                moveSpeed = moveSpeed / 10f;
                skillTime = 15f;
                this.GetComponent<Animator>( ).Play( "UnitSkill_Idle" );
            }
        }
        // シンディ
        else if ( unitName == "治癒術士シンディ")
        {
            // Attack times 1.2 for 25 time units, divided back on end, with the gauge set to 30.
            if ( skillOn )
            {
                skillOn = false;
                skillBurn.SetActive( false );
                attack = attack / 1.2f;
                currentSp = 30f;
                this.GetComponent<Animator>( ).Play( "UnitIdle" );
            } else
            {
                skillOn = true;
                skillBurn.SetActive( true );
                skillOk.SetActive( false );
                attack = attack * 1.2f;
                skillTime = 25f;
                this.GetComponent<Animator>( ).Play( "UnitSkill_Idle" );
            }
        }
        //アリシア
        else if ( unitName == "近衛騎士アリシア" )
        {
            // Attack and defense times 3 and action interval times 1.5 for 50 time units; ending
            // divides them back.
            if ( skillOn )
            {
                skillOn = false;
                skillBurn.SetActive( false );
                attack = attack / 3;
                defense = defense / 3;
                actionInterval = actionInterval / 1.5f;
                currentSp = 30f;
                this.GetComponent<Animator>( ).Play( "UnitIdle" );
            } else
            {
                skillOn = true;
                skillBurn.SetActive( true );
                skillOk.SetActive( false );
                attack = attack * 3;
                defense = defense * 3;
                actionInterval = actionInterval * 1.5f;
                skillTime = 50f;
                this.GetComponent<Animator>( ).Play( "UnitSkill_Idle" );
            }
        }
        // アリシア（決戦装備）
        else if( unitName == "近衛騎士アリシア(決戦)" )
        {
            // Starting multiplies attack and defense by 30 and sets HP to 1760 for 1 time unit.
            // Ending sets attack, defense and the gauge to 0 and multiplies the action interval by
            // 20, so the stats are not restored.
            if( skillOn )
            {
                skillOn = false;
                skillBurn.SetActive( false );
                attack = 0;
                defense = 0;
                actionInterval = actionInterval * 20;
                currentSp = 0;
                this.GetComponent<Animator>( ).Play( "UnitIdle" );
            } else
            {
                skillOn = true;
                skillBurn.SetActive( true );
                skillOk.SetActive( false );
                attack = attack * 30;
                defense = defense * 30;
                currentHp = 1760;
                actionInterval = actionInterval * 1.5f;
                skillTime = 1f;
                this.GetComponent<Animator>( ).Play( "UnitSkill_Idle" );
            }
        }
        else
        {
            // Any other name only triples attack for 30 time units and divides it back, so attack
            // goes 10 to 30 to 10. This branch leaves the effect object, the ready bubble and the
            // animation alone.
            if ( skillOn )
            {
                skillOn = false;
                attack = attack / 3;
                currentSp = 30f;
            } else
            {
                skillOn = true;
                attack = attack * 3;
                skillTime = 30f;
            }
        }
    }

    // AIを生成する為の処理
    protected virtual void CreateAI()
    {
        // Ai クラスのインスタンス化
        unitAi = new UnitAI();
        // The AI keeps this unit as its owner; subclasses can override CreateAI to build a
        // different AI.
        unitAi.SetOwnerUnit( this );
    }
    // スティルス用
    protected virtual void Steruss()
    {
        steruss = false;
    }

    // ユニットの状態を更新する
    public virtual void UpdateUnit( float deltaTime )
    {
        // A dead unit stops completely: no AI, no skill timer and no gauge refill.
        if ( IsDead() )
        {
            return;
        }
        // バトルマネージャーから時間を取得する
        this.deltaTime = deltaTime;
        // ユニットのAIを更新する
        unitAi.UpdateUnit(deltaTime);
        // ユニットのスキルについて更新する
        if( skillOn )
        {
            // The skill runs on the same time step as the AI. For example, skillTime 5 with steps
            // of 0.1 reaches zero after 50 updates, and then SkillUse turns the skill off.
            skillTime = Mathf.Max( skillTime + -1f * deltaTime, 0f );
            if ( skillTime <= 0 )
            {
                SkillUse();
            }
        } else
        {
            // The gauge refills only while no skill runs, at 1 per time unit up to maxSp, so an
            // empty gauge takes 50 time units to reach the skill cost.
            currentSp = Mathf.Min( currentSp + 1f * deltaTime, maxSp );
        }
        // The bubble appears whenever the skill is ready; SkillUse for the named units hides it
        // again when the skill starts.
        if (CanSkill() && skillOk != null)
        {
            skillOk.SetActive(true);
            
        }
    }

    // ターゲット指定して攻撃する
    public virtual void Attack( Unit target )
    {
        float damage;
        // Both sides scale by 1 + rank. Attack 100 at rank 0.4 gives 140. Against defense 100 at
        // rank 0 the hit is max(40, 14) = 40; against defense 150 it falls back to a tenth of the
        // attack, 14.
        float trueAttack = attack + attack * rank;
        float trueDefense = target.defense + target.defense * target.rank;

        // Non-healers hit only enemies and healers heal only allies; a mismatched target gets
        // nothing and no animation plays.
        if ( !healer )
        {
            if ( !IsEnemy( target ) )
            {
                return;
            }
            damage = Mathf.Max(trueAttack - trueDefense, trueAttack / 10);
        } else
        {
            if ( IsEnemy( target ) )
            {
                return;
            }
            // A heal is sent as negative damage, which GetDamage subtracts and so adds to HP.
            damage = -1f * trueAttack;
        }
            
            

        // 対象にダメージを与える処理
        target.GetDamage( this, damage );
        
        // While a skill runs, the skill animation plays instead of the normal attack animation.
        if(!healer)
        {
            if( IsEnemy(target) )
            {
                if(skillOn)
                {
                    this.GetComponent<Animator>().Play("UnitSkill");
                }
                else
                {
                    this.GetComponent<Animator>().Play("UnitAttack");
                }
            }
        }
        else
        {
            if( !IsEnemy(target) )
            {
                if(skillOn)
                {
                    this.GetComponent<Animator>().Play("UnitSkill");
                }
                else
                {
                    this.GetComponent<Animator>().Play("UnitAttack");
                }
            }
        }
        
    }

    // ダメージを受けた際の処理
    public virtual void GetDamage( Unit attacker, float damage )
    {
        // ダメージを現在のHPから減らす
        if ( !attacker.healer )
        {
            // Fractions are truncated, so 14.9 damage removes 14, and HP never drops below 0.
            currentHp = Mathf.Max( currentHp - (int)damage, 0 );
        } else
        {
            // For a healer the negative damage raises HP, capped at maxHp, so -140 on 900 of 1000
            // gives 1000.
            currentHp = Mathf.Min( currentHp - (int)damage, maxHp );
        }
        // HPの表示を更新する
        hpSlider.value = currentHp;
        // ダメージをコールバックする
        if ( onDamage != null )
        {
            // Listeners get the attacker and the truncated amount, which is negative for heals.
            onDamage( attacker, (int)damage );
        }
    }

}
