using System;
using UnityEngine;

/// <summary>
/// Represents an ingredient slot in a cooking hob.
/// </summary>
[Serializable]
public class IngredientSlot : MonoBehaviour
{
    /// <summary>
    /// item contained within this slot
    /// </summary>
    public Item item = null;

    /// <summary>
    /// current ingredient value
    /// </summary>
    public int counter = 0;

    /// <summary>
    /// if checked - this slot will be able to display ingredient value (if has StockerCounter)
    /// </summary>
    public bool useCounter = false;

    /// <summary>
    /// links this slot to another one, which will have shared ingredient value display
    /// </summary>
    public IngredientSlot targetSlot;

    /// <summary>
    /// max amount of ingredient this slot can store (0 - unlimited)
    /// </summary>
    public int capacity = 0;
}
