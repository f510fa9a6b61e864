/*
 * A blocking button that, while shown, takes clicks except for one allowed target, either a UI
 * Button or a ClickCallback with a 2D collider. Show activates the object, stores the target and
 * computes an exception rect around it. Each frame Update tests the mouse against that rect and
 * selects or deselects the exception button. Click forwards the blocker's own click to the target
 * when a controller is in use or the pointer is inside the rect. Hide clears everything, and the
 * GetBy methods tell callers which control should handle a press.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class ButtonBlocker : MonoBehaviour
{
    public Button Button
    {
        get
        {
            return _button;
        }
    }

    private Button _button;
    private Button _exceptionButton;
    private ClickCallback _exceptionClickCallback;
    /// <summary>
    /// Kept in the space of M.IN.MousePosition. An all-zero rect means there is no exception area.
    /// </summary>
    private Rect _buttonBlockerExceptionRect = new Rect(0, 0, 0, 0);
    private bool _mouseOverExcpetion;

    public void Init()
    {
        _button = GetComponentInChildren<Button>();
        _button.onClick.RemoveAllListeners();
        _button.onClick.AddListener(Click);
        Hide();
    }

    public bool IsExceptionButton(Button buttonToTest)
    {
        return _exceptionButton != null && _exceptionButton == buttonToTest;
    }

    public void Show(Button blockerExceptionButton = null)
    {
        gameObject.SetActive(true);
        _exceptionButton = blockerExceptionButton;
        if (_exceptionButton != null)
        {
            RectTransform exceptionButtonRect = _exceptionButton.GetComponent<RectTransform>();
            Canvas canvas = exceptionButtonRect.GetComponentInParent<Canvas>();

            // 200/(scale*2) reduces to 100/scale, so at localScale 1 a 300-wide button gives a
            // 3-unit-wide rect. On a world-space canvas with scale 0.01 the divisor becomes 1, so
            // the rect is 300 wide. The rect origin is the button's world position minus its pivot
            // share of that size.
            float scaleX = 200f / (exceptionButtonRect.localScale.x * 2f);
            float scaleY = 200f / (exceptionButtonRect.localScale.y * 2f);
            if (canvas.renderMode == RenderMode.WorldSpace)
            {
                scaleX *= canvas.transform.localScale.x;
                scaleY *= canvas.transform.localScale.y;
            }

            _buttonBlockerExceptionRect = new Rect(
                exceptionButtonRect.position.x - exceptionButtonRect.pivot.x * (exceptionButtonRect.rect.width / scaleX),
                exceptionButtonRect.position.y - exceptionButtonRect.pivot.y * (exceptionButtonRect.rect.height / scaleY),
                exceptionButtonRect.rect.width / scaleX,
                exceptionButtonRect.rect.height / scaleY);
        }
        else
        {
            _buttonBlockerExceptionRect = new Rect(0, 0, 0, 0);
        }
    }
    public void Show(ClickCallback blockerExceptionCallback)
    {
        gameObject.SetActive(true);
        _exceptionClickCallback = blockerExceptionCallback;

        if (_exceptionClickCallback != null)
        {
            Collider2D col = _exceptionClickCallback.GetComponent<Collider2D>();
            // Uses only the x and y of the collider's bounds min and size.
            _buttonBlockerExceptionRect = new Rect(col.bounds.min, col.bounds.size);
        }
        else
        {
            _buttonBlockerExceptionRect = new Rect(0, 0, 0, 0);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        _exceptionButton = null;
        _exceptionClickCallback = null;
        _buttonBlockerExceptionRect = new Rect(0, 0, 0, 0);
    }

    void Update()
    {
        // The callback is tested through UnityEngine.Object's bool conversion, which is false for
        // null or destroyed objects.
        if (_exceptionButton != null || _exceptionClickCallback)
        {
            Vector2 mousePos = M.IN.MousePosition;
            _mouseOverExcpetion = _buttonBlockerExceptionRect.Contains(mousePos);
            if (_exceptionButton != null)
            {
                // With a controller the exception button stays selected; with a mouse it is
                // selected only while hovered, and the selection is cleared otherwise.
                if (M.CFG.mainConfig.useController || (!M.CFG.mainConfig.useController && _mouseOverExcpetion))
                {
                    _exceptionButton.Select();
                }
                else
                {
                    EventSystem.current.SetSelectedGameObject(null);
                }
            }
        }
    }

    /// <summary>
    /// The exception button takes precedence and returns early. The callback is sent a ButtonUp
    /// with the raw Input.mousePosition.
    /// </summary>
    private void Click()
    {
        M.DM.Log("Button blocker clicked");
        if (_exceptionButton != null)
        {
            if (M.CFG.mainConfig.useController || (!M.CFG.mainConfig.useController && _mouseOverExcpetion))
            {
                _exceptionButton.onClick.Invoke();
                return;
            }
        }
        if (_exceptionClickCallback != null)
        {
            if (M.CFG.mainConfig.useController || (!M.CFG.mainConfig.useController && _mouseOverExcpetion))
            {
                _exceptionClickCallback.Click(InputManager.ActionButtonEventType.ButtonUp, Input.mousePosition);
            }
        }

    }

    /// <summary>
    /// Controls under the parent of buttonsAboveButtonBlockerParent keep their own handling; any
    /// other caller is routed to the blocker's own button.
    /// </summary>
    public Button GetButtonByCaller(Button callerButton)
    {
        if (callerButton == _exceptionButton)
            return _exceptionButton;

        if (callerButton.transform.IsChildOf(M.UI.buttonsAboveButtonBlockerParent.parent))
            return callerButton;

        return Button;
    }

    /// <summary>
    /// Same routing as GetButtonByCaller, but callers that are blocked get null.
    /// </summary>
    public ClickCallback GetCallbackByCaller(ClickCallback callerCallback)
    {
        if (callerCallback == _exceptionClickCallback)
            return _exceptionClickCallback;

        if (callerCallback.transform.IsChildOf(M.UI.buttonsAboveButtonBlockerParent.parent))
            return callerCallback;

        return null;
    }
}
