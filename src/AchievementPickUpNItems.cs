/*
 * Scores one point per picked-up item whose name is in itemNames; an empty list makes every picked
 * item count.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementPickUpNItems : Achievement {

    [SerializeField]
    private List<string> itemNames = new List<string>();

    public override void SubscribeToEvents()
    {
        M.EM.ItemPicked += OnItemPicked;
    }

    void OnItemPicked(Operative op, Item it)
    {
        if (itemNames.Count == 0 || itemNames.Contains(it.name))
            Score();
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.ItemPicked -= OnItemPicked;
    }
}
