/*
 * A click-to-sortie button for one unit prefab. Awake fills in the name and cost labels and hooks
 * the click. A click asks the player fort to sortie the prefab, and Update enables the button each
 * frame only while CanSortie allows it.
 */
using UnityEngine;
using UnityEngine.UI;
// ユニット出撃ボタンを作るスクリプト
public class SortieButton : MonoBehaviour
{
    // 生成するユニット
    public Unit unitPrefab;
    // ユニット名UI
    public Text unitNameText;
    // ユニット名コスト表示UI
    public Text costText;

    // UIのボタンコンポーネント
    Button button;

    void Awake()
    {
        unitNameText.text = unitPrefab.unitName;
        costText.text = unitPrefab.cost.ToString();

        button = GetComponent<Button>();
        button.onClick.AddListener( OnButtonClick );
    }

    // ボタンがクリックされた際に呼ばれる処理
    void OnButtonClick()
    {
        BattleManager.Get().playerFort.SortieUnit ( unitPrefab );
    }

    void Update()
    {
        FortUnit fort = BattleManager.Get().playerFort;
        button.interactable = fort.CanSortie (unitPrefab);
    }
}
