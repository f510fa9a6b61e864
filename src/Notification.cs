/*
 * Starts or stops a notification by firing the animator's "notify" or "stop" trigger and showing
 * or hiding the label object; an unset reference is skipped.
 */
using UnityEngine;

public class Notification : MonoBehaviour
{
	public GameObject labelGameObject;
	public Animator animator;
	
	public void StartNotification()
	{
		if (animator != null)
		{
			animator.SetTrigger("notify");
		}

		if (labelGameObject != null)
		{
			labelGameObject.SetActive(true);
		}
	}

	public void StopNotification()
	{
		if (animator != null)
		{
			animator.SetTrigger("stop");
		}

		if (labelGameObject != null)
		{
			labelGameObject.SetActive(false);
		}
	}
}
