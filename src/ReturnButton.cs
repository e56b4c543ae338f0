/*
 * Hooks its Button so that each click calls ExLoseUpdate on the BattleManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReturnButton : MonoBehaviour
{
    Button button;

    void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener( OnButtonClick );
    }

    private void OnButtonClick()
    {
        BattleManager.Get().ExLoseUpdate();
    }
}
