using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class NewProfilePopup : Popup {
	public InputField nameInput;
	public Button acceptButton;
	public Button backButton;

	/// <summary>
	/// The minimum counts characters with spaces removed.
	/// </summary>
	public int minCharacters = 3;

	private List<char> forbiddenChars = new List<char>()
	{
		'[', ']',
		'(', ')',
		'<', '>',
		'{', '}',
		'/', '\\',
		'!', '@', '#', '$', '%', '^', '&', '*', '+', '=', '?', '.', ',', ';', ':', '~', '_'
	};

	private bool _accepted;
	private bool _editingFirstProfile;

	protected override void Start()
	{
		base.Start();
		nameInput.onEndEdit.AddListener ((string s)=> {
			OnEditEnd();
        });
		nameInput.onValueChanged.AddListener ((string s)=> {
			OnValueChanged();
		});
		backButton.onClick.AddListener(M.UI.changeProfilePopup.Open);
		acceptButton.onClick.AddListener(()=> 
		{
			_accepted = true;
			OnEditEnd();
		});
    }

    /// <summary>
    /// Opening popup and activating keyboard typing (cursor set in text field)
    /// </summary>
    public override void Open()
    {
        M.UI.changeProfilePopup.Close();
        // The back button is disabled for the first profile, so a name must be entered.
        bool firstProfile = M.PP.GetCurrentName() == "#blank_slot_name";
        backButton.interactable = !firstProfile;
		acceptButton.interactable = false;
		nameInput.text = "";
		base.Open ();
		nameInput.ActivateInputField();
		systemMessageText.text = M.LANG["player_name_too_short"];
	}

    /// <summary>
    /// Special opening for first profile. It sets flag, which skips starting new profile content upon accepting.
    /// </summary>
    /// <param name="firstProfile"></param>
    public void Open(bool firstProfile)
    {
        _editingFirstProfile = firstProfile;
        Open();
    }

    /// <summary>
    /// Accept button click event handler and ensuring that profile becomes available.
    /// </summary>
    public void OnAcceptTouchEnd()
	{
        M.UI.changeProfilePopup.Close();
		// An unnamed slot is renamed in place; otherwise a new slot is added and then selected.
		if (M.PP.GetCurrentName () == "#blank_slot_name") {
			M.PP.SetCurrentName(nameInput.text);
		}
		else 
		{
			M.PP.AddSlot(nameInput.text);
		}
		M.PP.Save (false);
		M.PP.SelectLastSlot ();
        if (!_editingFirstProfile)
        {
            M.MM.PlayNewProfile();
        }
        _editingFirstProfile = false;
		M.UI.mainMenu.UpdateProfile ();
	}

    /// <summary>
    /// OnValueChanged event handler removing forbidden characters and validating typed name
    /// </summary>
    public void OnValueChanged()
    {
	    string inputValue = nameInput.text;
	    if (inputValue != "")
	    {
		    // Only the last typed character is checked; a forbidden one is removed, and that text
		    // change calls this handler again to validate.
		    char lastCharacter = inputValue.ToCharArray()[inputValue.Length - 1];
		    if (forbiddenChars.Contains(lastCharacter))
		    {
			    inputValue = inputValue.Substring(0, inputValue.Length - 1);
			    nameInput.text = inputValue;
			    return;
		    }
	    }

	    string validationMessage = "";
	    
	    acceptButton.interactable = IsNameValid(nameInput.text, out validationMessage);

	    if (systemMessageText != null)
	    {
		    systemMessageText.text = validationMessage;
	    }
	    
    }

    /// <summary>
    /// Validate whether text name is valid
    /// </summary>
    /// <param name="name">Text name</param>
    /// <param name="validationMessage">Warning message which will indicate why name is not valid</param>
    /// <returns>Whether typed name is valid</returns>
    private bool IsNameValid(string name, out string validationMessage)
    {
	    validationMessage = "";
	    
	    // Validation reads the field text, not the name argument; they are the same at the only
	    // call.
	    if (nameInput.text.Replace(" ", string.Empty).Length < minCharacters)
	    {
		    validationMessage = M.LANG["player_name_too_short"];
		    return false;
	    }

	    string[] slotsNames = M.PP.GetSlotsNames();
	    for (int i = 0; i < slotsNames.Length; i++)
	    {
		    // Duplicates are matched exactly, so names differing only in case or spaces are
		    // allowed.
		    if (name == slotsNames[i])
		    {
			    validationMessage = M.LANG["player_name_already_taken"];
			    return false;
		    }
	    }
	    
	    return true;
    }

    /// <summary>
    /// Edit of text field has ended. If UI for accept button has been set as interactive (for example Enter key has been pressed), profile will be created.
    /// </summary>
    private void OnEditEnd()
	{
		// Creation happens only with _accepted set, so losing focus without Enter or Accept
		// creates nothing; the flag is always reset.
		if (_accepted)
		{
			if (acceptButton.interactable)
			{
				OnAcceptTouchEnd();
				Close();
			}
		}
		_accepted = false;
	}

	private void Update()
	{
		if (Input.GetKeyDown ("return") || Input.GetKeyDown("enter"))
		{
			_accepted = true;
			OnEditEnd();
		}
	}

    public override void Escape(out bool escapeHandled)
    {
        // Escape is ignored when back is disabled, which keeps the first-profile popup open.
        escapeHandled = backButton.interactable;
        if (escapeHandled)
        {
            backButton.onClick.Invoke();
        }
    }
}
