/*
 * Confirmation dialog for deleting one profile slot or resetting all profiles. Open(type,
 * slotIndex) stores the choice and sets the prompt text before opening. Yes performs the stored
 * action, refreshes the main menu's profile and returns to the change-profile popup. No returns
 * there without changing anything.
 */
using UnityEngine;
using UnityEngine.UI;

public class AreYouSurePopup : Popup
{
    private int _slotIndex;
    private InfoType _type;
    public Text profileLabel;
    public Text titleLabel;
    public Button yesButton;
    public Button noButton;

    public enum InfoType { Single, All };

    protected override void Start()
    {
        base.Start();
        yesButton.onClick.AddListener(OnClickYes);
        noButton.onClick.AddListener(OnClickNo);
    }

    /// <summary>
    /// slotIndex is read only for InfoType.Single, where it indexes the list of slot names, so it
    /// must be a valid slot.
    /// </summary>
    public void Open(InfoType type, int slotIndex = 0)
    {
        _type = type;
       
        _slotIndex = slotIndex;
        // text for single delete
        if (_type == InfoType.Single)
        {
            titleLabel.text = "Are you sure you want to delete profile:";
            titleLabel.alignment = TextAnchor.UpperCenter;
            profileLabel.gameObject.SetActive(true);
            profileLabel.text = M.PP.GetSlotsNames()[_slotIndex];
        }
        // text for reset all
        else if (_type == InfoType.All)
        {
            titleLabel.text = "Are you sure you want to reset all the profiles";
            titleLabel.alignment = TextAnchor.MiddleCenter;
            profileLabel.gameObject.SetActive(false);
        }

        Open();
    }

    public void OnClickYes()
    {
        switch(_type)
        {
            case InfoType.Single:
                M.PP.DeleteSlot(_slotIndex);
            break;
            case InfoType.All:
                M.PP.ResetAll();
            break;
        }

        // Refreshed after either action, so the menu shows the changed slots.
        M.UI.mainMenu.UpdateProfile();
        M.UI.changeProfilePopup.Open();
    }

    public void OnClickNo()
    {
        M.UI.changeProfilePopup.Open();
    }
}
