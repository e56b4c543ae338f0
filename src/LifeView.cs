/*
 * Each frame shows the chosen fort's current HP, truncated to a whole number.
 */
using UnityEngine;
using UnityEngine.UI;

// ライフを表示するスクリプト
public class LifeView : MonoBehaviour
{
    // ユニットの種類を決める
    [SerializeField] FortUnit unit;
    [SerializeField] Text lifeText;

    // スクリプトがアクティブになる前にAwake呼ばれる
    void Awake()
    {
    }

    void Update()
    {
        lifeText.text = string.Format( "ライフ：{0}", (int)unit.GetCurrentHp() );
    }
}
