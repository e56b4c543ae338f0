/*
 * Per-unit decision logic. Each tick it asks BattleManager for the nearest valid target, engages
 * only within searchEnemyDistance, walks until inside attackDistance, then acts every
 * actionInterval seconds. SetOwnerUnit hooks GetDamage into the owner's onDamage, so a hit can
 * redirect battleTarget toward the attacker.
 */
using UnityEngine;

public class UnitAI
{
    //AIを司るユニット
    public Unit ownerUnit;
    //連動して動くユニット
    public Unit targetUnit;
    //戦うユニット
    public Unit battleTarget;
    /// <summary>
    /// Counts down scaled time. Adding actionInterval instead of resetting keeps any overshoot:
    /// with an interval of 1 and a wait that dropped to −0.2, the next action comes after 0.8.
    /// </summary>
    float actionWait = 0;

    //このAIを操るユニットを設定する
    public void SetOwnerUnit( Unit unit )
    {
        ownerUnit = unit;

        //一度でも被弾したことを感知できる様にする
        ownerUnit.onDamage = GetDamage;

        //対象のユニットを再計算する
        targetUnit = BattleManager.Get().FindNearestEnemy(ownerUnit);
    }

    //ユニットを操る思考
    public virtual void UpdateUnit( float deltaTime )
    {
        //現在連動して動いているユニットが死んでいるかもしれないので新しく取得する
        targetUnit = BattleManager.Get().FindNearestEnemy(ownerUnit);

        //対象のユニットが存在しない
        if (targetUnit == null)
        {
            return;
        }

        //攻撃対象取得
        Unit enemy = BattleManager.Get().FindNearestEnemy(ownerUnit);
        if (enemy != null && ownerUnit.Distance(enemy) <= ownerUnit.searchEnemyDistance)
        {//索敵範囲内の敵とだけ戦う
            battleTarget = enemy;

            if (battleTarget != null)
            {
                AttackAction(deltaTime);
            }
        }
    }

    //攻撃行動
    void AttackAction( float deltaTime )
    {//攻撃対象に向かう
        // Walks toward targetUnit, which in this tick is the same nearest unit as battleTarget,
        // since both come from FindNearestEnemy.
        if (ownerUnit.Distance(battleTarget) > ownerUnit.attackDistance)
        {
            ownerUnit.Move(targetUnit.transform.position);
            return;
        }

        actionWait -= deltaTime;

        if (actionWait > 0)
        {//待機時間
            return;
        }

        actionWait += ownerUnit.actionInterval;

        ownerUnit.Attack(battleTarget);

        if (!ownerUnit.healer)
        {//攻撃
            if (battleTarget.IsDead())
            { //敵が死んだらスルー
                battleTarget = null;
            }
        }
        else
        {
            if (battleTarget.GetCurrentHp() == battleTarget.maxHp)
            { //全回復したらスルー
                battleTarget = null;
            }
        }

    }

    //被弾したとき
    void GetDamage(Unit attacker, int damage)
    {
        // A hit changes the target only when neither side is a healer and the owner has no
        // battleTarget within attackDistance.
        if (attacker == null)
        {
            return;
        }

        //ヒーラーは攻撃対象を変えない（回復されても反撃しない）
        if (ownerUnit.healer || attacker.healer)
        {
            return;
        }


        //今は戦っていない状態であるなら、ダメージを与えた敵に反撃する
        if (battleTarget != null && ownerUnit.Distance(battleTarget) < ownerUnit.attackDistance)
        {
            return;
        }

        //反撃先を更新
        battleTarget = attacker;
    }
}
