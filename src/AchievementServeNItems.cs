/*
 * Scores one point for each matching pair of listed name and served item. If "Tea" is listed twice
 * and one Tea is served, the score is 2.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementServeNItems : Achievement {

    public string[] itemNames;

    public override void SubscribeToEvents()
    {
        M.EM.OrderService += ItemServed;
    }

    void ItemServed(Operative op, Order o, List<Item> items)
    {
        foreach (string str in itemNames)
        {
            foreach (Item item in items)
            {
                if (str == item.name)
                    Score();
            }
        }
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.OrderService -= ItemServed;
    }

    protected override string GetAchievementType()
    {
        // Each item name is appended after an underscore, so editing the list changes the key.
        string type = base.GetAchievementType();
        foreach (string i in itemNames)
        {
            type += "_" + i;
        }
        
        return type;
    }
}
