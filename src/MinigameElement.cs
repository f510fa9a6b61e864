/*
 * Base for interactive children of a minigame. Init caches the transform, finds the Minigame on
 * the direct parent and takes this object's ClickCallback.
 */
using UnityEngine;

public class MinigameElement : MonoBehaviour
{
	[HideInInspector]
	public ClickCallback clickCallback;

	protected Minigame minigame;

	public Transform cachedTransform;

	public virtual void Init()
	{
		cachedTransform = transform;
		minigame = cachedTransform.parent.GetComponent<Minigame>();
		clickCallback = GetComponent<ClickCallback>();
	}
}
