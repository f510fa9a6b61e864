using UnityEngine;

public class Item : MonoBehaviour
{
	public enum Type {
		Service = -3,
		AutoServe = -2,
		Virtual = -1, //Virtual Item, can't be added to inventory.
		Default = 0, //Can be added to inventory, but doesn't fit in any other category.
		Food = 1, 
		Drink = 2,
		Text = 3
	}

	//Indicates what type of item it is. Types that are less than 0 are not real and should not be added to the inventory.
	public Type type;
	public UnityEngine.Sprite inventorySprite;

	/// <summary>
	/// Depends on the numeric values: only Default and higher count as inventory items.
	/// </summary>
	public bool IsReal { get { return type >= Type.Default; } }

	/// <summary>
	/// Falls back to the SpriteRenderer's sprite and returns null when neither exists.
	/// </summary>
	public Sprite GetInventorySprite()
	{
		Sprite result = inventorySprite;

		if(result == null)
		{
			SpriteRenderer spriteRen = this.GetComponent<SpriteRenderer>();
			if(spriteRen != null)
			{
				result = spriteRen.sprite;
			}
		}

		return result;
	}
}
