/*
 * Each click flips the BattleManager's automatic skill flag and then sets the label from the new
 * value. The label keeps its scene text until the first click.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillAutoButton : MonoBehaviour
{
    [SerializeField] Text skillAutoText;

    Button button;

    void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener( OnButtonClick );
    }

    private void OnButtonClick()
    {
        BattleManager.Get().skillAuto = !BattleManager.Get().skillAuto;
        if ( BattleManager.Get().skillAuto )
        {
            skillAutoText.text = string.Format( "自動発動ON!!" );
        } else
        {
            skillAutoText.text = string.Format( "自動発動OFF" );
        }
    }
}
