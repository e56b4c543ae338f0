/*
 * Shows the stats of one selected unit and offers skill, rank-up and march buttons that act on it.
 * Awake starts with the default fort unit, and SetUnit replaces it when a unit is clicked or
 * dragged. Update rewrites every label from the selected unit each frame, so changes from the
 * buttons or from battle appear on the next frame. Each button acts on whichever unit is selected
 * when it is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

// ステータスを表示するスクリプト
public class StatusView : MonoBehaviour
{
    // ユニットの種類を決める
    [SerializeField] Text viewUnitName;
    [SerializeField] Text viewUnitHp;
    [SerializeField] Text viewUnitSp;
    [SerializeField] Button viewUnitRankButton;
    [SerializeField] Text viewUnitRank;
    [SerializeField] Text viewUnitCost;
    [SerializeField] Text viewUnitSkillName;
    [SerializeField] Text viewUnitSkillText;
    [SerializeField] Button viewUnitMarchButton;
    [SerializeField] Text viewUnitMarchText;
    [SerializeField] Text viewUnitAttack;
    [SerializeField] Text viewUnitDefense;
    [SerializeField] Image viewUnitImage;
    [SerializeField] Button viewUnitSkillButton;
    [SerializeField] Text viewSkillButton;
    Sprite sprite;
    GameObject goSkillButton;
    GameObject goMarchButton;
    GameObject goRankButton;

    // 現在表示中のユニット
    Unit viewUnit;

    [SerializeField] FortUnit defaultUnit;
    // スクリプトがアクティブになる前にAwake呼ばれる
    void Awake()
    {
        setDefaultUnit();
        viewUnitSkillButton.onClick.AddListener( OnButtonClickSkill );
        viewUnitRankButton.onClick.AddListener( OnButtonClickRank );
        viewUnitMarchButton.onClick.AddListener( OnButtonClickMarch );
    }

    /// <summary>
    /// Returns the label text, which matches the selected unit only after the next Update.
    /// </summary>
    public string getName()
    {
        return viewUnitName.text;
    }

    // 何の情報もない状態の時のデフォルトUnit
    public void setDefaultUnit()
    {
        viewUnit = defaultUnit;
    }

    

    private void OnButtonClickMarch()
    {
        // The unit flips between marching and defending; the button is enabled only while the unit
        // is in a fight.
        viewUnit.changeInfight();
    }

    private void OnButtonClickRank()
    {
        viewUnit.RankUp();
    }
    /// <summary>
    /// The button is enabled only while CanSkill holds, so this starts the skill and then spends 50
    /// skill points, for example 62 drops to 12.
    /// </summary>
    private void OnButtonClickSkill()
    {
        viewUnit.SkillUse();
        viewUnit.DamegeSp( 50 );
    }

    // 指定されたユニットの情報を表示する
    public void SetUnit( Unit unit )
    {
        viewUnit = unit;

        goSkillButton = transform.Find( "ButtonSkill" ).gameObject;
        goMarchButton = transform.Find( "ButtonMarch" ).gameObject;
        goRankButton = transform.Find( "ButtonDual" ).gameObject;
        // Enemy units get no action buttons; a unit of any other group gets all three back.
        if( unit.group == Unit.GroupType.Enemy )
        {
            goSkillButton.SetActive(false);
            goMarchButton.SetActive(false);
            goRankButton.SetActive(false);
        } else
        {
            goSkillButton.SetActive(true);
            goRankButton.SetActive(true);
            goMarchButton.SetActive(true);
        }
    }

    // ユニット情報を元にする為Updateで
    void Update()
    {
        if ( viewUnit != null )
        {
            viewUnitName.text = viewUnit.unitName;
            viewUnitSkillName.text = viewUnit.skillName;
            viewUnitSkillText.text = viewUnit.skillText;
            // Each rank-up adds 0.4, so ranks 0, 0.4, 0.8, 1.2 and 1.6 read as 1 to 5; a rank
            // above 1.6 keeps the previous text.
            if ( viewUnit.rank <= 0 )
            {
                viewUnitRank.text = "1";
            } else if( viewUnit.rank <= 0.4f )
            {
                viewUnitRank.text = "2";
            } else if ( viewUnit.rank <= 0.8f )
            {
                viewUnitRank.text = "3";
            } else if ( viewUnit.rank <= 1.2f )
            {
                viewUnitRank.text = "4";
            } else if ( viewUnit.rank <= 1.6f )
            {
                viewUnitRank.text = "5";
            }
            viewUnitCost.text = viewUnit.cost.ToString();
            // Zero HP covers a dead unit and a prefab that has never run Start, such as one shown
            // from a sortie card, so max HP is shown instead.
            if( viewUnit.GetCurrentHp() == 0 )
            {
                viewUnitHp.text = viewUnit.maxHp.ToString();
            } else
            {
                viewUnitHp.text = viewUnit.GetCurrentHp().ToString();
            }
            // Shown attack and defense are scaled by 1 + rank and truncated, so attack 100 at rank
            // 0.4 shows 140.
            viewUnitAttack.text = ((int)( viewUnit.attack + viewUnit.attack * viewUnit.rank )).ToString();
            viewUnitDefense.text = ((int)( viewUnit.defense + viewUnit.defense * viewUnit.rank ) ).ToString();
            viewUnitSp.text = string.Format( "{0}", (int)viewUnit.GetCurrentSp() );
            if(viewUnit.GetSkillOn())
            {
                viewSkillButton.text = "スキル\n発動中!!";
            } else
            {
                viewSkillButton.text = "スキル\n発動!!";
            }
            // The stand image is loaded from Resources each frame, using the path stored on the
            // unit.
            sprite = Resources.Load<Sprite>( viewUnit.unitStandImage );
            viewUnitImage.sprite = sprite;
            viewUnitSkillButton.interactable = viewUnit.CanSkill();
            // The unit's own cost is the resource amount needed here, and RankUp also charges it
            // as the price.
            viewUnitRankButton.interactable = viewUnit.CanRankUp( viewUnit.cost );
            viewUnitMarchButton.interactable = viewUnit.isInfight();
            //進軍中
            if( viewUnit.isInfight() == true && viewUnit.isInfightMarch() ==true)
            {
                viewUnitMarchText.text = "進軍";
            }//撤退中
            else
            {
                viewUnitMarchText.text = "防衛";
            }

        }

    }

    void statusUpdate()
    {
    }
}
