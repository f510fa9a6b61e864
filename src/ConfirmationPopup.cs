/*
 * Generic popup with a title, a message and confirm and decline buttons. Open fills the texts and
 * stores the callbacks. OnConfirm and OnDecline close the popup and then run their stored callback
 * at most once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationPopup : Popup
{
    public Text titleText, descriptionText, okText, cancelText;
    public Button confirmButton, declineButton;

    protected Action _onConfirm, _onDecline;

    protected override void Start()
    {
        base.Start();

        confirmButton.onClick.AddListener(OnConfirm);
        declineButton.onClick.AddListener(OnDecline);
    }

    public void Open(Action onConfirm = null, Action onDecline = null, string title = "Confirmation", string message = "Are you sure?", string confirm = "OK", string cancel = "CANCEL")
    {
        titleText.text = title;
        descriptionText.text = message;
        okText.text = confirm;
        cancelText.text = cancel;
        _onConfirm = onConfirm;
        _onDecline = onDecline;
        declineButton.gameObject.SetActive(true);
        base.Open();
    }

    /*Message with only one button*/
    public void Open(Action onConfirm, string title, string msg, string confirm = "OK")
    {
        _onConfirm = onConfirm;
        _onDecline = null;
        titleText.text = title;
        descriptionText.text = msg;
        okText.text = confirm;
        declineButton.gameObject.SetActive(false);
        base.Open();
    }

    public void OnConfirm()
    {
        Close();
        if (_onConfirm != null)
        {
            // The callback is cleared before it runs, so a callback that reopens this popup with
            // new callbacks keeps them.
            Action cb = _onConfirm;
            _onConfirm = null;
            cb();
        }
    }

    public void OnDecline()
    {
        Close();
        if (_onDecline != null)
        {
            Action cb = _onDecline;
            _onDecline = null;
            cb();
        }
    }

    /// <summary>
    /// Escape presses decline when it is visible, otherwise confirm as in the one-button form, and
    /// leaves any other case to the base class.
    /// </summary>
    public override void Escape(out bool escapeHandled)
    {
        escapeHandled = true;

        if (declineButton.gameObject.activeInHierarchy)
        {
            declineButton.onClick.Invoke();
        }
        else if (confirmButton.gameObject.activeInHierarchy)
        {
            confirmButton.onClick.Invoke();
        }
        else
        {
            base.Escape(out escapeHandled);
        }
    }
}
