/*
 * After the base targeting step, the enemy fort spends its resources on productionUnit whenever
 * they cover the cost, and each unit produced also calls DamegeHp(1) on the fort.
 */
using UnityEngine;

public class EnemyFortUnitAI: UnitAI
{
    public override void UpdateUnit(float deltaTime)
    {
        base.UpdateUnit(deltaTime);

        //この思考は要塞のみが持つ
        if(ownerUnit is not EnemyFortUnit)
        {
            Debug.LogError("EnemyFortUnitAIの思考の持ち主はEnemyFortUnitである必要があります");
            return;
        }

        EnemyFortUnit enemyFortUnit = ownerUnit as EnemyFortUnit;

        //プレイヤー陣営の要塞を攻略しにいく
        if (enemyFortUnit.resourcePoint >= enemyFortUnit.productionUnit.cost)
        { 
            //最大コストに貯まるたびに生産する
            enemyFortUnit.SortieUnit(enemyFortUnit.productionUnit);

            //生産するたびに要塞自身にダメージ
            enemyFortUnit.DamegeHp(1);
        }
    }
}
