/*
 * Each click sets the BattleManager game speed from 1 to 2, or from 2 or 3 back to 1, and leaves
 * any other value as it is. The label then shows the speed, for example x2.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeedButton : MonoBehaviour
{
    [SerializeField] Text speedText;

    Button button;

    void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener( OnButtonClick );
    }

    private void OnButtonClick()
    {
        if ( BattleManager.Get().gameSpeed == 1f )
        {
            BattleManager.Get().gameSpeed = 2f;
        } else if( BattleManager.Get().gameSpeed == 2f )
        {
            BattleManager.Get().gameSpeed = 1f;
        } else if( BattleManager.Get().gameSpeed == 3f )
        {
            BattleManager.Get().gameSpeed = 1f;
        }
        speedText.text = string.Format( "x{0}", BattleManager.Get().gameSpeed );
    }
}
