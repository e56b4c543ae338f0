/*
 * A base fort that builds up resourcePoint at productivity per second of scaled time, capped at
 * maxResourcePoint. SortieUnit spends that pool to instantiate a unit prefab as a child at the
 * fort's position. Enemy-group units it creates get maxHp, attack and defense raised by difficulty
 * times 1.5 of their prefab values.
 */
using UnityEngine;

public class FortUnit : Unit
{
    //リソースポイント
    public float resourcePoint;

    //生産力
    public float productivity = 1f;

    //ユニットの最大コスト
    public float maxResourcePoint = 10.0f;

    //要塞判定
    public override bool isFort
    {
        get
        {
            return true;
        }
    }
    //リソースを得る
    public float GetResourcePoint()
    {
        return resourcePoint;
    }

    //リソースをいじる
    public void ChangeResourcePoint(float x)
    {
        // Not clamped here. The next UpdateUnit pulls any excess back down to maxResourcePoint.
        resourcePoint += x;
    }

    //生産力をいじる
    public void ChangeProductivity(float x)
    {
        // Multiplies, then clamps to 1..5. A productivity of 2 times 3 becomes 5, and 1 times 0.5
        // goes back to 1.
        productivity *= x;
        //上限値
        if (productivity > 5)
        {
            productivity = 5;
        }

        //下限値
        if (productivity < 1)
        {
            productivity = 1;
        }
    }

    /// <summary>
    /// ユニットを出撃できるリソースが溜まっているか
    /// </summary>
    /// <param name="unit">出撃しようとするユニット</param>
    /// <returns></returns>
    public bool CanSortie(Unit unit)
    {
        return resourcePoint >= unit.cost;
    }

    public override void UpdateUnit(float deltaTime)
    {
        //現状態の更新
        base.UpdateUnit(deltaTime);

        // Mathf.Min caps income. With productivity 1, an empty pool reaches the default 10 after
        // ten seconds.
        resourcePoint = Mathf.Min(resourcePoint + productivity * deltaTime, maxResourcePoint);
    }

    /// <summary>
    /// ユニットを出撃する
    /// </summary>
    /// <param name="unitPrefab"></param>
    /// <returns></returns>
    public Unit SortieUnit(Unit unitPrefab)
    {
        //資金が足りない
        if (resourcePoint < unitPrefab.cost)
        {
            Debug.Log("出撃コストが不足しています");
            return null;
        }

        // The cost is paid before instantiation, and a shortfall returns null with nothing spent.
        resourcePoint = resourcePoint - unitPrefab.cost;

        GameObject create = Instantiate(unitPrefab.gameObject, transform);
        create.transform.position = transform.position;

        //敵の場合はステータスを補正をかける
        if (create.GetComponent<Unit>().group == Unit.GroupType.Enemy)
        {
            // With difficulty 0.2 the bonus is 0.3, so maxHp 100 becomes 130. Each added amount is
            // truncated to int.
            float addStatus = BattleManager.Get().GetEnemyDifficulty() * 1.5f;
            create.GetComponent<Unit>().maxHp += (int)(create.GetComponent<Unit>().maxHp * addStatus);
            create.GetComponent<Unit>().attack += (int)(create.GetComponent<Unit>().attack * addStatus);
            create.GetComponent<Unit>().defense += (int)(create.GetComponent<Unit>().defense * addStatus);
        }

        return create.GetComponent<Unit>();
    }
}
