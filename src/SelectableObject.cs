using UnityEngine;
using Button = UnityEngine.UI.Button;

/// <summary>
/// A thing that a SelectableSlot selects with the gamepad. The plain object stands for its own
/// GameObject: it is active while that object is, hands its GameObject out for interactions, and
/// clicks the UI button on it when an action button is released. SelectableStation overrides it
/// for gameplay stations.
/// </summary>
public class SelectableObject : MonoBehaviour
{
    public virtual bool CheckIfActive()
    {
        return gameObject.activeInHierarchy;
    }

    /// <summary>
    /// The slot shows its own selection frame; a plain object adds nothing.
    /// </summary>
    public virtual void Select()
    {
    }

    public virtual void Deselect()
    {
    }

    public virtual GameObject GetInteractionGameObject(InputManager.ActionButtonType buttonType)
    {
        return gameObject;
    }

    /// <summary>
    /// Like a mouse click, only the release acts. Returns false when nothing handled the event.
    /// </summary>
    public bool TryHandleButtonEvent(InputManager.ActionButtonType buttonType, InputManager.ActionButtonEventType eventType)
    {
        Button button = GetComponent<Button>();

        if (button == null || !button.interactable || eventType != InputManager.ActionButtonEventType.ButtonUp)
        {
            return false;
        }

        button.onClick.Invoke();
        return true;
    }

    /// <summary>
    /// A plain object takes no directions, so the map moves on to a neighbouring slot.
    /// </summary>
    public bool TryHandleDirection(InputManager.AxisDirection direction)
    {
        return false;
    }
}
