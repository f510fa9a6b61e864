using UnityEngine;

//Script that handles the Inventory data and logic
[System.Serializable]
public class Inventory : MonoBehaviour
{
	public IngredientSlot[] slots;
	public int size = 6;

	public void Init()
	{
		// Discards any earlier slots and builds size empty slots.
		slots = new IngredientSlot[size];
		for (int i = 0; i < size; i++)
		{
			slots[i] = new IngredientSlot();
		}
	}
}
