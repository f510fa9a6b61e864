/*
 * Popup that lists profile slots and lets the player activate, delete or create a profile. Open
 * builds the per-slot button, name and checkmark arrays once from profilesLayout. DisplayButtons
 * then resets every slot to an empty, disabled look and fills in the names from M.PP, checking and
 * highlighting the slot that matches the current name. selectedProfileIndex is shared by the
 * handlers: a click reskins the old and new selection, OK switches to the chosen slot, and delete
 * asks for confirmation and then reopens the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Root;
using Text = UnityEngine.UI.Text;
using Image = UnityEngine.UI.Image;
using Button = UnityEngine.UI.Button;

public class ChangeProfilePopup : Popup
{
    public Transform[] profilesLayout;
    public Button newProfileButton, deleteProfileButton, okButton;

    private SkinableButton[] _profileButtons;
    private Text[] _profileNames;
    private Image[] _profileCheckmarks;
    /// <summary>
    /// Index of the slot whose name equals the current profile name; it is set only in
    /// DisplayButtons.
    /// </summary>
    int _currentProfile;

    private const string CHECKMARK_NAME = "Checkmark";

    /// <summary>
    /// -1 means nothing is selected, and ReskinButton ignores indexes out of range.
    /// </summary>
    int selectedProfileIndex = -1;

    public override void Open()
    {
        InitProfileButtons();
        DisplayButtons();

        // New profiles can only be started while M.PP reports a free slot.
        newProfileButton.interactable = M.PP.AvailableSlots();

        base.Open();
    }

    void InitProfileButtons()
    {
        // Open and Start both call this, so the guard keeps listeners from being added twice.
        if (_profileButtons != null)
        {
            return;
        }

        _profileButtons = new SkinableButton[profilesLayout.Length];
        _profileNames = new Text[profilesLayout.Length];
        _profileCheckmarks = new Image[profilesLayout.Length];

        for (int i = 0; i < profilesLayout.Length; i++)
        {
            // A per-iteration copy, so each lambda keeps its own slot number instead of the shared
            // loop variable.
            int index = i;
            SkinableButton button = profilesLayout[i].GetComponentInChildren<SkinableButton>();
            _profileButtons[i] = button;
            button.onClick.AddListener(() => OnClickProfile(index));
            _profileNames[i] = button.transform.GetComponentInChildren<Text>();
            // Each layout entry must have a direct child named by CHECKMARK_NAME with an Image on
            // it.
            _profileCheckmarks[i] = profilesLayout[i].transform.Find(CHECKMARK_NAME).GetComponent<Image>();
        }
    }
    protected override void Start()
    {
        base.Start();
        InitProfileButtons();

        // Closes this popup before opening the new profile popup.
        newProfileButton.onClick.AddListener(() => { Close(); M.UI.newProfilePopup.Open(); });
        deleteProfileButton.onClick.AddListener(OnClickDeleteProfile);
        okButton.onClick.AddListener(OnClickOkButton);
    }

    private void DisplayButtons()
    {
        for (int i = 0; i < _profileButtons.Length; i++)
        {
            SkinableButton b = _profileButtons[i];
            b.interactable = false;
            b.skinType = ButtonSkinType.emptyProfile;
            b.UIGameSkin();
            _profileNames[i].text = "Empty";
            _profileCheckmarks[i].gameObject.SetActive(false);
        }

        string[] namesSlots = M.PP.GetSlotsNames();
        string current = M.PP.GetCurrentName();
        // Bounded by both counts, so names beyond the layout are not shown. If no name matches the
        // current one, the previous selection is kept.
        for (int i = 0; i < namesSlots.Length && i < profilesLayout.Length; i++)
        {
            SkinableButton b = _profileButtons[i];
            if (current == namesSlots[i])
            {
                _currentProfile = i;
                selectedProfileIndex = _currentProfile;
                _profileCheckmarks[i].gameObject.SetActive(true);
                b.skinType = ButtonSkinType.activeProfile;
            }
            else
            {
                b.skinType = ButtonSkinType.profile;
            }

            b.interactable = true;
            b.UIGameSkin();
            _profileNames[i].text = namesSlots[i];
        }
    }

    public void OnClickProfile(int index)
    {
        ReskinButton(selectedProfileIndex, ButtonSkinType.profile);
        selectedProfileIndex = index;
        ReskinButton(selectedProfileIndex, ButtonSkinType.activeProfile);
    }

    void ReskinButton(int index, ButtonSkinType skinType)
    {
        if (_profileButtons != null && index < _profileButtons.Length && index >= 0)
        {
            _profileButtons[index].skinType = skinType;
            _profileButtons[index].UIGameSkin();
        }
    }

    public void OnClickOkButton()
    {
        if (selectedProfileIndex < M.PP.GetSlotsCount())
        {
            // Picking the already active slot leaves the popup open without saving.
            if (selectedProfileIndex != _currentProfile)
            {
                M.PP.SelectSlot(selectedProfileIndex);
                M.PP.Save(false);
                M.UI.mainMenu.UpdateProfile();
                Close();
            }
        }
    }

    public void OnClickDeleteProfile(int index)
    {
    }

    /// <summary>
    /// Closes first, then asks for confirmation. On yes, the selected slot is deleted. If the
    /// selection now points past the end (3 slots, delete index 2, count becomes 2), it moves to
    /// index 1. The popup reopens unless the new profile popup is open; on no it reopens at once.
    /// </summary>
    public void OnClickDeleteProfile()
    {
        if (selectedProfileIndex < 0)
        {
            return;
        }
        Close();
        M.UI.confirmationPopup.Open(
            () =>
            {
                M.PP.DeleteSlot(selectedProfileIndex);
                if (M.PP.GetSlotsCount() <= selectedProfileIndex)
                {
                    selectedProfileIndex = M.PP.GetSlotsCount() - 1;
                }
                M.UI.mainMenu.UpdateProfile();
                if (!M.UI.newProfilePopup.isOpen)
                {
                    Open();
                }
            },
            () => { Open(); },
            M.LANG["ui_delete_profile_header"],
            M.LANG["ui_delete_profile_content"] + _profileNames[selectedProfileIndex].text + "?",
            M.LANG["ui_yes"],
            M.LANG["ui_no"]
            );
    }

    public void OnClickResetButton()
    {
        Close();
    }
}
