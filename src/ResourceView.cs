/*
 * Each frame shows the chosen fort's resource points, truncated to a whole number, as the sortie
 * cost.
 */
using UnityEngine;
using UnityEngine.UI;

// ユニットの生成コストを表示するスクリプト
public class ResourceView : MonoBehaviour
{
    // ユニットの種類を決める
    [SerializeField] FortUnit unit;
    [SerializeField] Text resourceText;

    // スクリプトがアクティブになる前にAwake呼ばれる
    void Awake()
    {
    }

    void Update()
    {
        resourceText.text = string.Format( "出撃コスト：{0}", (int)unit.GetResourcePoint() );
    }
}
