/*
 * Exposes a static Create method that takes an item and a target game object.
 */
using UnityEngine;

public class FlyingItem : MonoBehaviour
{
	public static void Create(Item it, GameObject target)
	{

	}
}
