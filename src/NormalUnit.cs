/*
 * An ordinary unit. After the base damage step, when currentHp hits 0 it reports named party
 * deaths and player kills to BattleManager, then destroys its GameObject.
 */
using UnityEngine;

public class NormalUnit : Unit
{
    public override void GetDamage(Unit attacker, float damage)
    {
        base.GetDamage(attacker, damage);
        //死亡判定
        if (currentHp == 0)
        {
            //キャラが死んだらBattleManagerにデータを送る
            if (this.gameObject.GetComponent<Unit>().unitName == "シビラ")
            {
                // This raises the flag that LoseUpdate saves if the battle is later lost.
                BattleManager.Get().sibiraDamegeFlagOn();
            }
            if (this.gameObject.GetComponent<Unit>().unitName == "行商人トトノ")
            {
                BattleManager.Get().totonoDamegeFlagOn();
            }
            //倒したらカウント
            if (attacker.group == Unit.GroupType.Player)
            {
                BattleManager.Get().enemyKillPlus();
            }
            //偽物シビラ
            else if (scriptStaView.getName().Equals(unitName))
            {
                scriptStaView.setDefaultUnit();
                if(GameObject.Find("Maker") != null)
                {
                    dropArea.SetActive(false);
                }
            }

            Destroy(this.gameObject);
        }
    }
}
