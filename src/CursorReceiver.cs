/*
 * Makes an object with a BoxCollider2D a target for the controller cursor: each frame it registers
 * itself when within the cursor's interactionRange and unregisters otherwise.
 */
using UnityEngine;

public class CursorReceiver : MonoBehaviour
{
    private ControllerCursor _cursor;
    private BoxCollider2D _collider;

    public bool IsActive => gameObject.activeInHierarchy && _collider.enabled;

    private void Start()
    {
        _cursor = M.IN.controllerCursor;
        _collider = GetComponent<BoxCollider2D>();
    }

    /// Registers itself at the cursor while in its range, unregisters otherwise.
    private void Update()
    {
        // Before Start has set _cursor nothing happens; an inactive receiver keeps any earlier
        // registration, which the cursor's GetReceiver then drops.
        if (_cursor == null || !IsActive)
            return;

        if (CheckIfInCursorRange())
        {
            _cursor.RegisterReceiver(this);
            return;
        }
        _cursor.UnregisterReceiver(this);
    }

    private bool CheckIfInCursorRange()
    {
        // Distance is measured in 2D, ignoring z; 0.2 apart with range 0.3 counts as in range.
        return Vector2.Distance(transform.position, _cursor.transform.position) <= _cursor.interactionRange;
    }
}
