/*
 * Privacy policy popup that shows one link button per LinkButtonParams entry and waits for
 * acceptance. Accepting sets C.PRIVACY_POLICY_ACCEPTED, calls M.CFG.publishingManager.Init and
 * closes the popup. When the close finishes, OnAnimationFinish advances with M.MM.PlayNextContent.
 * Escape is refused, so the popup is left only through its buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PrivacyPolicyPopup : Popup
{
    /// <summary>
    /// Serialized pair of label text and web address for one link button.
    /// </summary>
    [Serializable]
    public class LinkButtonParams
    {
        [SerializeField]
        private string _text;

        [SerializeField]
        private string _link;

        public string Text => _text;
        public string Link => _link;
    }

    [SerializeField]
    private Text _message;

    [SerializeField]
    private Text _disclaimer;

    [SerializeField]
    private GameObject _linkButtonPrefab;

    [SerializeField]
    private Transform _linkButtonsParent;

    [SerializeField]
    private Button _acceptButton;

    /// <summary>
    /// Buttons spawned by earlier Open calls; they are destroyed at the start of the next one.
    /// </summary>
    private List<GameObject> spawnedLinkButtons =
        new List<GameObject>();

    protected override void Start()
    {
        base.Start();

        // Without an accept button Start logs an error and binds nothing, though the close buttons
        // bound by base.Start still work.
        if (_acceptButton == null)
        {
            M.DM.LogError("Accept button for Privacy Policy Popup is not set");
            return;
        }

        _acceptButton.onClick.AddListener(OnAcceptButtonClicked);
    }

    private void OnAcceptButtonClicked()
    {
        C.PRIVACY_POLICY_ACCEPTED = true;

        M.CFG.publishingManager.Init();

        Close();
    }

    public override void OnAnimationFinish()
    {
        base.OnAnimationFinish();

        // Content advances only when the close followed acceptance; closing without accepting just
        // hides the popup.
        if (C.PRIVACY_POLICY_ACCEPTED)
        {
            M.MM.PlayNextContent();
        }
    }

    public void Open(LinkButtonParams[] buttonParams)
    {
        // Destroys the buttons from earlier opens before spawning the new set, then opens through
        // the base Open.
        foreach (var spawned in spawnedLinkButtons)
        {
            Destroy(spawned);
        }

        for (int i = 0; i < buttonParams.Length; i++)
        {
            SpawnLinkButton(buttonParams[i]);
        }

        Open();
    }

    private void SpawnLinkButton(LinkButtonParams buttonParams)
    {
        var spawned =
            Instantiate(_linkButtonPrefab, _linkButtonsParent);

        spawnedLinkButtons.Add(spawned);

        var textChild = spawned.GetComponentInChildren<Text>();

        if (textChild != null)
        {
            textChild.text = buttonParams.Text;
        }

        var button     = spawned.GetComponent<Button>();

        if (button != null)
        {
            // The lambda captures this entry's params, so each button opens its own Link.
            button.onClick.AddListener(() => 
            {
                Application.OpenURL(buttonParams.Link);
            });
        }
    }

    public override void Escape(out bool escapeHandled)
    {
        // Escape is reported as unhandled and the popup stays open.
        escapeHandled = false;
    }
}
