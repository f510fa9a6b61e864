using UnityEngine;
using UnityEngine.Events;

public class ControllerCursor : MonoBehaviour
{
    /// Maximum distance between cursor and potential receivers. Might need tweaking.
    public float interactionRange = 0.3f;
    public float speed = 5f;

    private bool _isActive;
    private CursorReceiver _currentReceiver;

    public bool IsActive => _isActive;

    /// Moves cursor by given x-y vector multiplied by preset
    /// speed and time since last frame (to keep speed constant)
    public void Move(Vector2 axisVector)
    {
        // Unscaled time keeps the cursor moving while the game is paused or time-scaled.
        transform.Translate(axisVector * speed * Time.unscaledDeltaTime);
        // Keeps the cursor inside the gameplay camera view after each move.
        M.CM.ClampToBoundaries(transform, M.CM.gameplayCamera);
    }

    public void ToggleActive()
    {
        SetActive(!IsActive);
    }

    /// <summary>
    /// The two input modules are switched so exactly one drives UI events.
    /// </summary>
    public void SetActive(bool value)
    {
        M.IN.standaloneInputModule.enabled = !value;
        M.IN.reticleCursorInputModule.enabled = value;
        _isActive = value;
        gameObject.SetActive(value);
    }

    public void SetPosition(SelectableMap selectedMap)
    {
        // If no map, slot or frame exists, only z is rewritten and x and y stay where they are.
        Vector3 selectedSelectedObjectPosition = transform.position;
        if (selectedMap != null)
        {
            var currentSlot = selectedMap.currentSlot;
            if (currentSlot != null)
            {
                var selectionFrameGameObject = currentSlot.selectionFrame;
                if (selectionFrameGameObject != null)
                {
                    selectedSelectedObjectPosition = selectionFrameGameObject.transform.position;
                }
            }
        }

        // z is preserved so the cursor keeps its depth.
        transform.position = new Vector3(
            selectedSelectedObjectPosition.x,
            selectedSelectedObjectPosition.y,
            transform.position.z
            );
    }

    /// Remember receiver that is in range of the cursor,
    /// so it can be used in interaction.
    public void RegisterReceiver(CursorReceiver receiver)
    {
        // Only one receiver is held; the last to register in a frame wins.
        _currentReceiver = receiver;
    }

    /// Clear registered object if it's the one being unregistered
    /// (might be the one registered last but not used in interaction)
    public void UnregisterReceiver(CursorReceiver receiver)
    {
        if (_currentReceiver == receiver)
        {
            _currentReceiver = null;
        }
    }

    /// Check if registered object is active,
    /// so it won't be used in interaction anymore.
    /// If not - unregister it.
    public GameObject GetReceiver()
    {
        // Returns null when there is no active receiver, and drops an inactive one.
        GameObject receivingObject = null;
        if (_currentReceiver != null)
        {
            if (_currentReceiver.IsActive)
            {
                receivingObject = _currentReceiver.gameObject;
            }
            else
            {
                UnregisterReceiver(_currentReceiver);
            }
        }
        return receivingObject;
    }
}
