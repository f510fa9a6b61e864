/*
 * Map marker for one location whose look follows its State and Type. ShowState fires Animator
 * triggers, toggles the ML icon and the button, and reskins the button from a key built from type
 * and state. Init must run first: it finds the parent GroupLocationLevelMenu, the animator and the
 * skinable button, and wires the click. OpenML switches the type to mysteryLocation and hands off
 * to the parent for a transition, after which OnTransitionAnimationEnd sets the marker's next
 * state. Close restores the saved type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LocationMarker : MonoBehaviour 
{
	public enum State
	{
		Locked,
		Unlocked,
		Current,
		Selected

	}

	public enum Type
	{
		timeManagement,
		mysteryLocation
	}

	public string location;
	public string LevelName
	{
		get { return _levelName; }
	}
	/// <summary>
	/// Empty means no ML level is attached. When set, it holds a full level key such as "3_2", and
	/// the part after the underscore is used as the level number.
	/// </summary>
	private string _levelName = "";
	public Type type;

	public Sprite locationPreviewSprite;

	[HideInInspector]
	public State state;

	/// <summary>
	/// Holds the type saved before OpenML switches to mysteryLocation; Close restores it.
	/// </summary>
	LocationMarker.Type originalType;
	
	GroupLocationLevelMenu _parent;

	Animator _animator;

	Dictionary<string, GameObject> _stateObjects;

	public GameObject lockedImage;
	public GameObject unlockedImage;
	public GameObject MLIcon;
	public Canvas canvas;

	Root.SkinableButton _locationButton;

	/// <summary>
	/// Set when the player reaches a new location, and consumed by the next Update, which spawns
	/// the "new location" popup once.
	/// </summary>
	bool mustInstantiateEffect = false;

	public float unlockPopupOffset;

    #region initialization methods
	public void Init()
    {
		_parent = GetComponentInParent<GroupLocationLevelMenu>();
		originalType = type;
		
		_animator = GetComponent<Animator> ();
		_stateObjects = new Dictionary<string, GameObject> ();
		// Children are keyed by GameObject name, so with duplicate names the last child wins.
		foreach (Transform child in transform) {
			_stateObjects [child.gameObject.name] = child.gameObject;
		}

		_locationButton = GetComponentInChildren<Root.SkinableButton> ();
		// Removing the listener before adding it keeps repeated Init calls from registering
		// OnClick twice.
		_locationButton.onClick.RemoveListener (OnClick);
		_locationButton.onClick.AddListener (OnClick);

	}

	

	/// <summary>
	/// The button state depends on the location marker state.
	/// </summary>
	/// <param name="s">State.</param>
	public void ShowState(State s, bool forceShow =false)
    {
		// showState decides whether the button stays active. Locked, and the unforced flag case,
		// hide it unless forceShow is set.
		bool showState = true;
        gameObject.SetActive(true);

        if (_animator != null)
		{
			// Stale triggers are cleared first so one from an earlier call cannot fire after the
			// new state.
			if(_animator.gameObject.activeSelf)
            {
                _animator.ResetTrigger("show_small");
                _animator.ResetTrigger("show_big");
                _animator.ResetTrigger("show_lock");
                _animator.ResetTrigger("show_flag");
            }

			switch (s)
			{
                case State.Locked:
                    showState = false;
                    if (lockedImage != null)
                    {
                        _animator.SetTrigger("show_lock");
                    }
                    break;

                case State.Unlocked:
                    // Unlocked and Selected animate only when forced or for timeManagement
                    // markers. An unforced mysteryLocation marker shows the flag when
                    // unlockedImage exists.
                    if (forceShow || type==Type.timeManagement)
                        _animator.SetTrigger("show_small");
                    else if (unlockedImage != null)
                    {
                        showState = false;
                        _animator.SetTrigger("show_flag");
                    }
                    break;

                case State.Selected:
                    if (forceShow || type==Type.timeManagement)
                        _animator.SetTrigger("show_big");
                    break;

                case State.Current:
                    // Current shows the big marker only if no location is open or this marker is
                    // the open one; otherwise it shows the small one.
                    if (_parent.openedLocation == null || _parent.openedLocation == this)
                        _animator.SetTrigger("show_big");
                    else
                        _animator.SetTrigger("show_small");
                    break;
			}

			_animator.SetBool("current", s == State.Current);
		}

		DisplayMLIcon(_levelName);
		M.EM.OnLocationMarkerStateShown(this);
		

		_locationButton.gameObject.SetActive (showState || forceShow);
		string buttonBaseState = "";
		switch(type)
        {
			case Type.timeManagement:
				buttonBaseState = "locationMarker";
				break;
			case Type.mysteryLocation:
				buttonBaseState = "locationMarkerMystery";
				break;
			default:
				buttonBaseState = "locationMarker";
				break;
		}

		// The skin key is the base plus the state name, so a mysteryLocation marker in Current
		// uses "locationMarkerMysteryCurrent".
		SetButtonState (buttonBaseState + s.ToString ());
	}

	public void SetButtonState(string state)
    {
		_locationButton.skinType = M.UI.GetButtonSkinType (state);
		_locationButton.UIGameSkin ();
	}

	public void UpdateState()
    {
		ShowState (state);
	}

	void Update()
    {
		if (mustInstantiateEffect)
        {
			// The popup is spawned under the same parent, unlockPopupOffset units above the
			// marker.
			var  gameObj = Instantiate (M.UI.newItemPopupPrefab, transform.parent);
			gameObj.GetComponentInChildren<Text> ().text = M.LANG["ui_new_location"];
			var pos = transform.position;
			gameObj.transform.position = new Vector3 (pos.x, pos.y+unlockPopupOffset, 0f);
			mustInstantiateEffect = false;
		}
	}

    #endregion

    #region interaction methods

    void OnClick()
    {
        // The first underscore-separated part of location is the location number, so "4_2" gives 4
        // and the play key "4_1".
        int locationNum = int.Parse(location.Split('_')[0]);
        string locationPlayKey = locationNum + "_1";
        // If the first level is not completed, the player goes straight to that level's intro. A
        // completed timeManagement marker with no ML level opens the location menu. Otherwise the
        // briefing opens for the stored level, so "4_3" opens level "3".
        if (type == Type.timeManagement && !M.PP.GetLevelData(locationPlayKey).completed)
        {
            this.Open(false);
            M.UI.mapBar.Close();
            M.UI.mapMenu.briefingPopup.Open(locationNum.ToString(), 1.ToString(), LevelManager.TimelineType.Intro, true);
        }
        else if (type == Type.timeManagement && _levelName=="")
        {
            this.Open(true);
        }
        else
        {
            M.UI.mapBar.Close();
            M.UI.mapMenu.briefingPopup.Open(locationNum.ToString(), _levelName.Split('_')[1], LevelManager.TimelineType.Intro, type== LocationMarker.Type.timeManagement);
        }
	}

	public void OnTransitionAnimationEnd()
    {
		// Only the marker holding the player's current level becomes Current, and it records that
		// level if its sheet type is "ML". Other markers that are not locked fall back to
		// Unlocked. Both paths force-show the button.
		var newLvl = M.PP.GetCurrentLevel ();
		if (_parent.GetLocationByLevel (newLvl) == this)
        {
            if(M.MM.LevelSheet.rows[newLvl].type == "ML")
            {
                _levelName = newLvl;
            }
            else
            {
                _levelName = "";
            }
			ShowState (State.Current, true);

            // The new-location popup is queued only when the current level differs from
            // M.LM.LevelID and is the first level of its location.
            if (newLvl != M.LM.LevelID && newLvl.Split('_')[1] == "1")
            {
                mustInstantiateEffect = true;
            }
		}
        else if (state != State.Locked)
        {
			ShowState (State.Unlocked,true);
		}
		M.EM.OnMLTransitionAnimationEnded ();

	}
	
	public void Open(bool showLocationPopup)
    {
        _parent.OpenMenu(this, showLocationPopup);
		ShowState (State.Selected);
	}

	public void OpenML(string levelName, bool noTransition = false)
    {
        originalType = type;
		type = Type.mysteryLocation;
		// ShowState runs before _levelName is assigned, so the ML icon reflects the previous name
		// until the next ShowState.
		ShowState (state);

		_levelName = levelName;

        LocationMarker newLocation = _parent.GetLocationByLevel(levelName, -1);
        if (!noTransition)
        {
            _parent.HideUninvolvedLocations(newLocation, this);
        }

        // When no transition is wanted, or the parent cannot play one, the parent's end handler
        // runs at once.
        if (noTransition || !_parent.TryPlayTransitionAnimation(newLocation, this, _levelName))
        {
            _parent.OnTransitionAnimationEnd();
        }
    }

	public void Close()
    {
		type = originalType;
		UpdateState ();
	}

	public void Activate()
    {
		M.PP.DiscoverLocation (location);
		state = State.Current;
		UpdateState ();
	}

	public void Complete()
    {
		// An already Unlocked marker returns early and skips the redundant ShowState.
		if (state == State.Unlocked)
			return;
		state = State.Unlocked;
		UpdateState ();
	}

	/// <param name="levelName">Level name.</param>
	public void DisplayMLIcon(string levelName)
    {
		var showMLIcon = false;
        // The ML icon appears only for level-sheet rows of type "ML". Null or empty names keep the
        // normal button icon.
        if(levelName != null && levelName != "")
        {
            showMLIcon = M.MM.LevelSheet.rows[levelName].type == "ML";
        }

		// Without an MLIcon object, the button's own icon is left untouched.
		if (MLIcon != null)
        {
			_locationButton.icon.gameObject.SetActive (!showMLIcon);
			MLIcon.SetActive (showMLIcon);
		}
	}

    public void ResetLevelName()
    {
        _levelName = "";
    }

	#endregion
}
