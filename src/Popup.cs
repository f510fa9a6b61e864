/*
 * Base popup. Init resets the animator and deactivates the object. Open activates it, optionally
 * shows the dim overlay and pauses, and registers with M.UI. Close reverses those steps and plays
 * the out trigger. OnAnimationFinish is where isOpen is cleared and the object switched off.
 * Subclasses override Open, Close, OnAnimationFinish and Escape and call the base versions.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Rewired;

public class Popup : MonoBehaviour
{
    public bool showPopupDim = true;
    public bool pauseGame = true;
    public bool blockGameplayControl = true;
    public bool playGenericPopupSound = true;
    public Animator animator;

    /// <summary>
    /// True from Open until OnAnimationFinish; Close sends the out trigger, or calls
    /// OnAnimationFinish directly, only while this is true.
    /// </summary>
    [HideInInspector]
    public bool isOpen;

    public Text header;                                 // works as popup header, spcified per popup
    public Text systemMessageText;                      // for system messages only
    public Button[] closeButton;                        // pressing any of the assigned buttons will close out the popup

    protected virtual void Start()
    {
        // Close listeners are added in Start, once per component lifetime, and null entries in
        // closeButton are skipped.
        for (int i = 0; i < closeButton.Length; i++)
        {
            if (closeButton[i] != null)
            {
                closeButton[i].onClick.AddListener(Close);
            }
        }
    }

    public virtual void Init()
    {
        animator = GetComponent<Animator>();
        isOpen = false;

        // The Reset trigger is sent only while the object is still active, before it is switched
        // off below.
        if (animator != null && gameObject.activeSelf)
        {
            animator.SetTrigger("Reset");
        }

        // disable popup game object by default
        gameObject.SetActive(false);

        if (systemMessageText != null)
        {
            systemMessageText.text = "";
        }
    }

    public virtual void Open()
    {
        // Opening first closes instantly. With the base OnAnimationFinish this clears isOpen and
        // deactivates the object, so the block below re-activates it and replays InState even when
        // the popup was already open.
        Close(true);

        if (!isOpen)
        {
            isOpen = true;
            gameObject.SetActive(true);

            if (animator != null)
            {
                animator.SetTrigger("InState");
            }
        }

        if (showPopupDim)
        {
            ShowPopupDim();
        }

        M.EM.OnPopupShow(this);

        if (pauseGame)
        {
            // Open passes false and Close passes true to PauseGame, for popups with pauseGame set.
            M.LM.PauseGame(false);
        }

        M.UI.RegisterOpenPopup(this);
    }

    /// <summary>
    /// Plays the out animation when one exists, and the object is deactivated later, in
    /// OnAnimationFinish; without an animator, OnAnimationFinish is called at the end of Close.
    /// </summary>
    public virtual void Close()
    {
        if (isOpen && animator != null)
        {
            animator.SetTrigger("OutState");
        }

        // The hide event, dim removal and the PauseGame call run on every Close call, even when
        // the popup was not open.
        M.EM.OnPopupHide(this);

        if (showPopupDim)
        {
            M.UI.popupDim.SetActive(false);
        }

        if (pauseGame)
        {
            M.LM.PauseGame(true);
        }


        // Removal from M.UI.openPopups is deferred through Invoke with zero delay rather than done
        // inline.
        Invoke("RemoveFromOpenPopups", 0);

        if (isOpen && animator == null)
        {
            OnAnimationFinish();
        }
    }

    private void RemoveFromOpenPopups()
    {
        M.UI.openPopups.Remove(this);
    }

    public virtual void OnAnimationFinish()
    {
        isOpen = false;
        gameObject.SetActive(false);
    }

    public virtual void Close(bool instant)
    {
        // An instant close skips the out animation and goes straight to OnAnimationFinish.
        if (instant)
        {
            OnAnimationFinish();
        }
        else
        {
            Close();
        }
    }


    public virtual void ShowPopupDim()
    {
        M.UI.popupDim.SetActive(true);
    }

    public virtual void OnOpenAnimationFinish()
    {

    }
    public virtual void OnClose()
    {
    
    }

    public virtual void Escape(out bool escapeHandled)
    {
        // Escape is reported as handled and closes the popup; subclasses can decline instead, as
        // PrivacyPolicyPopup does.
        escapeHandled = true;
        Close();
    }
}
