/*
 * Puts this object's item as a key into a slot from the variant switch. It succeeds only when the
 * switch offers a slot and, if there is a stocker, stock is left; each key used takes one unit.
 */
using UnityEngine;

public class KeySetter : Mechanics
{
	public OrderTargetVariantSwitch variantSwitch;

	FlyingCanvas _flyingCanvas;
	Item _item;
	Stocker _stocker;

	void Start()
	{
		_item = GetComponent<Item> ();
		_stocker = GetComponent<Stocker> ();
	}

	public override void OnActionEnd(Operative operative)
	{
		OrderTargetSlot slot = variantSwitch.GetSlot ();
        if (slot == null)
        {
            return;
        }

        if (_stocker != null) {
			if (_stocker.Count <= 0)
			{
				return;
			}

			_stocker.Decrement ();
		}

        variantSwitch.SetKey (transform.position, _item, slot);
	}

	public override bool PredictSuccess ()
	{
		return variantSwitch.GetSlot() != null;
	}

	/// <summary>
	/// Success shows the Service interaction rather than Default.
	/// </summary>
	protected override OperativeTarget.InteractionType GetSuccessInteractionType()
	{
		return OperativeTarget.InteractionType.Service;
	}
}
