/*
 * Each frame shows the kill count over the enemy fort life minus one, so a life of 5 shows x/4.
 */
using UnityEngine;
using UnityEngine.UI;

// 敵撃破数を表示するスクリプト
public class EnemmyLifeView : MonoBehaviour
{
    [SerializeField] Text lifeText;

    // スクリプトがアクティブになる前にAwake呼ばれる
    void Awake()
    {
    }

    void Update()
    {
        lifeText.text = string.Format( "撃破数：{0}/{1}", (int)BattleManager.Get().enemyKill, BattleManager.Get().enemyAllFortLife - 1 );
    }
}
