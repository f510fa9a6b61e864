/*
 * Serves like a ServicePoint, but the serve step can first play a scripted exchange of speech
 * bubbles between operative and customer. The customer's dialogueOptionIndex picks the dialogue;
 * with no index and useAutoDialog, the first unused one is taken; with none, it just waits the
 * serve time. Afterwards it marks the OrderTargetSimple served and advances the Stageable. It can
 * also hide its renderers and colliders. It then schedules UnlockNextTarget, and only after that
 * calls Serve and onFinish.
 */
using UnityEngine;
using System.Collections;
using System;
using Rewired;
using System.Collections.Generic;

[System.Serializable]
public class SimpleServicePoint : ServicePoint
{
	/// <summary>
	/// Hides this object's own SpriteRenderer for the duration of the interaction and restores it
	/// at the end.
	/// </summary>
	public bool hideWhileWorking;

    public SimpleServicePoint.Dialogue[] dialogues;

    [Serializable]
    public class Dialogue
    {
        /// <summary>
        /// Set to true once the dialogue plays; GetAutoDialog then skips it.
        /// </summary>
        [HideInInspector]
        public bool wasUsed;
        public List<string> operativeTexts;
        public List<string> customerTexts;
        public bool operativeFirst = true;
    }

	public override IEnumerator Interaction(Operative operative, Action onFinish, Mechanics mechanics = null)
	{
		_working = true;

        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();

		_customer = _orderTarget.customer;	
		_customer.GroupPlayAnimation(customerBeingServedAnimation, false);

        BubbleSpeaker customerBubbleSpeaker = _customer.GetComponent<BubbleSpeaker>();
        BubbleSpeaker operativeBubbleSpeaker = operative.GetComponent<BubbleSpeaker>();

        HideBubble(customerBubbleSpeaker);

        Dialogue dialogue = null;

        if (hideWhileWorking && spriteRenderer != null)
        {
            spriteRenderer.enabled = false;
        }

        // show the chosen dialogue    
        if (_customer.dialogueOptionIndex >= 0)
        {
            // An index past the end of dialogues leaves no dialogue and falls back to the plain
            // wait; auto dialogue is not tried when an index is given.
            if (dialogues.Length > _customer.dialogueOptionIndex)
            {
                dialogue = dialogues[_customer.dialogueOptionIndex];
            }
        }
        else if(_customer.useAutoDialog)
        {
            dialogue = GetAutoDialog();
        }        

        if (dialogue == null)
        {
            yield return new WaitForSeconds(M.BM.GetValue("serveTime", name));
        }
        else
        {
            dialogue.wasUsed = true;

            // Working copies keep the serialized lists intact, so the same dialogue text can play
            // again.
            List<string> operativeTextsCopy = new List<string>(dialogue.operativeTexts);
            List<string> customerTextsCopy = new List<string>(dialogue.customerTexts);

            bool operativesTurn = dialogue.operativeFirst;
            string text = "";
            BubbleSpeaker currentSpeaker = null;

            // Each line stays up for ServeWithTextTime; the exchange stops early if the order
            // becomes complete.
            while (!_customer.order.Complete && (operativeTextsCopy.Count > 0 || customerTextsCopy.Count > 0))
            {
                HideBubble(currentSpeaker);

                // Turns alternate, but an empty side yields its turn. For example, operativeFirst
                // with 1 operative line and 3 customer lines plays O, C, C, C. The last branch is
                // reached only on the customer's turn with no customer lines left.
                if (operativesTurn && operativeTextsCopy.Count > 0)
                {
                    text = operativeTextsCopy[0];
                    operativeTextsCopy.RemoveAt(0);
                    currentSpeaker = operativeBubbleSpeaker;
                }
                else if (customerTextsCopy.Count > 0)
                {
                    text = customerTextsCopy[0];
                    customerTextsCopy.RemoveAt(0);
                    currentSpeaker = customerBubbleSpeaker;
                }
                else
                {
                    text = operativeTextsCopy[0];
                    operativeTextsCopy.RemoveAt(0);
                    currentSpeaker = operativeBubbleSpeaker;
                }

                currentSpeaker.bubble = M.UI.bubbleCanvas.ShowBubble(currentSpeaker, text, Bubble.BubbleType.Simple, Bubble.TipType.Simple, false, false);

                operativesTurn = !operativesTurn;

                yield return new WaitForSeconds(M.BM.ServeWithTextTime);
            }
        }

        HideBubble(operativeBubbleSpeaker);
        HideBubble(customerBubbleSpeaker);

		_working = false;
        // Requires an OrderTargetSimple on this object.
        GetComponent<OrderTargetSimple>().served = true;

        HandlePostInteractionTarget(InteractionType.Service);

		Stageable stageable = GetComponent<Stageable>();

		if (stageable != null)
		{
			stageable.Interact(stageable.actionType);
		}

        if (hideWhileWorking && spriteRenderer != null)
        {
            spriteRenderer.enabled = true;
        }

		// Hides every renderer and collider in children, including this object's own, while the
		// object itself stays active.
		if (disappearAfterInteraction)
		{
			SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
			Collider2D[] colliders = GetComponentsInChildren<Collider2D>();

			foreach (SpriteRenderer sr in spriteRenderers)
			{
				sr.enabled = false;
			}

			foreach (Collider2D c in colliders)
			{
				c.enabled = false;
			}
		}

        // The unlock is scheduled before Serve runs.
        StartCoroutine(UnlockNextTarget());

        Serve();

		onFinish();
	}

    Dialogue GetAutoDialog ()
    {
        foreach (Dialogue d in dialogues)
        {
            if (!d.wasUsed)
            {
                return d;
            }
        }

        return null;
    }

    private void HideBubble (BubbleSpeaker bs)
    {
        if (bs != null && bs.bubble != null)
        {
            bs.bubble.HideBubble();
        }
    }

    /// <summary>
    /// After unlockDelay, activates targetToUnlock and re-enables its collider if it has one.
    /// </summary>
    protected override IEnumerator UnlockNextTarget()
    {
        yield return new WaitForSeconds(unlockDelay);

        if (targetToUnlock != null)
        {
            targetToUnlock.gameObject.SetActive(true);
            Collider2D c = targetToUnlock.GetComponent<Collider2D>();

            if (c != null)
            {
                c.enabled = true;
            }
        }
    }

    

}
