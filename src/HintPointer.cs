/*
 * Places a pointer over the object the current hint refers to. In autoplay mode it also performs
 * that hint's action itself, by clicking a Button or by sending a button-up mouse event.
 */
using UnityEngine;
using UnityEngine.UI;

public class HintPointer : MonoBehaviour
{
    public MonoBehaviour currentHintTarget;
    public Customer customer;
    
    public void Hide()
    {
        gameObject.SetActive(false);
        currentHintTarget = null;
        customer = null;
    }

    private void Show()
    {
        gameObject.SetActive(true);
        
        Transform defaultTarget;
        HintPoint hintTarget = M.HM.GetHintPoint(currentHintTarget);
        Vector3 shiftPosition = Vector3.zero;

        // With no registered HintPoint, the pointer sits on the target itself, 0.25 units higher.
        if (hintTarget == null)
        {
            defaultTarget = currentHintTarget.transform;
            shiftPosition = new Vector3(0, 0.25f, 0);
        }
        else
        {
            defaultTarget = hintTarget.transform;
        }
        
        transform.position = defaultTarget.position + shiftPosition;
    }

    public void DisplayHint(MonoBehaviour ot, Customer cust, bool show)
    {
        currentHintTarget = ot;
        customer = cust;
        if (currentHintTarget != null & show)
        {
            Show();
        }
        
        // Autoplay runs whether or not the pointer was shown.
        if(M.DM.autoplay) 
        {
            Autoplay();
        }
    }

    public bool IsActive()
    {
        return gameObject.activeSelf;
    }

	public void Autoplay()
	{
        if (currentHintTarget != null)
        {
            // A Button target fires its onClick listeners; any other target gets a simulated
            // button-up on its GameObject.
            var button = currentHintTarget as Button;
            if (button != null)
                button.onClick.Invoke();
			else
                M.IN.CallMouseEvent(currentHintTarget.gameObject, InputManager.ActionButtonEventType.ButtonUp);
        }
    }
}
