/*
 * Base class for operative interactions. TryActionStart calls OnActionStart, which by default
 * clears the operative's virtual item, and always reports true. GetInteractionType chooses the
 * success or fail type from PredictSuccess.
 */
using UnityEngine;

public class Mechanics : MonoBehaviour
{	
	public virtual bool TryActionStart (Operative operative)
	{
		OnActionStart (operative);

		return true;
	}

	public virtual void OnActionStart (Operative operative)
	{
		operative.SetVirtualItem (null);
	}

	public virtual void OnActionEnd (Operative operative)
	{
		
	}		

	public virtual bool PredictSuccess()
	{
		return true;
	}

	protected virtual OperativeTarget.InteractionType GetFailInteractionType ()
	{
		return OperativeTarget.InteractionType.NoNo;
	}

	protected virtual OperativeTarget.InteractionType GetSuccessInteractionType ()
	{
		return OperativeTarget.InteractionType.Default;
	}

	public OperativeTarget.InteractionType GetInteractionType ()
	{
		return (PredictSuccess () ? GetSuccessInteractionType() : GetFailInteractionType());
	}
}
