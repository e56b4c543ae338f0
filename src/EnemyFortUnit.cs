/*
 * An enemy fort that starts with steruss set and thinks through EnemyFortUnitAI. On top of the
 * base income, it adds extra resources that grow as its currentHp falls below maxHp.
 */
using UnityEngine;

public class EnemyFortUnit : FortUnit
{
    //要塞が自動生産するユニット
    public Unit productionUnit;

    //最初から行動できない
    protected override void Steruss()
    {
        steruss = true;
    }

    public override void UpdateUnit(float deltaTime)
    {
        base.UpdateUnit(deltaTime);

        //コンピューター
        resourcePoint = Mathf.Min(resourcePoint + productivity * 0.5f * deltaTime * ((maxHp + (maxHp - currentHp))/ maxHp), maxResourcePoint);
    }

    protected override void CreateAI()
    {
        unitAi = new EnemyFortUnitAI();
        unitAi.SetOwnerUnit(this);
    }
}
