/*
 * Drives a selectable station with up to four interaction objects. Start gathers the configured
 * interactions in order and gives each a controller button, Select shows the matching hint objects
 * next to them, and GetInteractionGameObject maps a pressed button back to an interaction object.
 * A station counts as active only while its GameObject, at least one interaction, its key object
 * and every ISelectableActivationCondition on it allow it. An override GameObject set through
 * SetOverrideGameObject replaces both the key object and the returned object, and switches hints
 * to the any-button hint until ResetOverrideGameObject clears it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/* Stations can be objects/subobjecs of SelectableMaps. They can contain up to four interactions.
 * They will show a Hint (relevant ControllerHint) at the hint place of the interaction, or at the bottom right corner of the interaction object.
 * 
 * Multiple interactions on a station are possible, in which case separate buttons are required to be pressed and separate ControllerHints will be shown.
 * A single interaction reacts to any button. Two interactions use Left and Right, three use Left, Up and Right, four use Left, Up, Right and Down,
 * in the order of the interactions set in the inspector. A custom button set on an interaction takes precedence.
 * 
 * They also use a key object (one of the interaction objects) which has to be active for the station to be active.
 * */
[Serializable]
public class SelectableStation : SelectableObject
{
    public enum ObjectType { None, Interaction1, Interaction2, Interaction3, Interaction4 }   // Assigned in the inspector the object device which is considered a main objecct (chairs -> SitPoint)

    [Serializable]
    public class Interaction
    {
        /// <summary>
        /// Cached offset from the interaction object to its hint. Only x is ever filled, with half
        /// the width.
        /// </summary>
        private Vector2 _bottomRightCorner = Vector2.zero;

        private bool _cornerFound;

        public GameObject interactionObject;
        [SerializeField]
        private Transform controllerHintPlaceTransform;
        [HideInInspector]
        public InputManager.ActionButtonType interactionButton;
        [SerializeField]
        private InputManager.ActionButtonType customInteractionButton;

        public bool IsActive { get { return interactionObject != null && interactionObject.activeInHierarchy; } }
        public InputManager.ActionButtonType CustomInteractionButton { get { return customInteractionButton; } }

        /// <summary>
        /// An explicit hint place wins. Otherwise the hint sits at the object's position, moved by
        /// GetBottomRightCorner through Transform.Translate, which works in the hint's local space
        /// by default.
        /// </summary>
        public void SetHintPoistion(Transform hintTransform)
        {
            if (controllerHintPlaceTransform != null)
            {
                hintTransform.position = controllerHintPlaceTransform.position;
            }
            else
            {
                hintTransform.position = interactionObject.transform.position;
                Vector2 bottomRightCorner = GetBottomRightCorner();
                hintTransform.Translate(bottomRightCorner);
            }
        }

        public Vector2 GetBottomRightCorner()
        {
            if (_cornerFound)
            {
                return _bottomRightCorner;
            }

            // The flag is set before the null check, so a missing object caches a zero offset from
            // then on.
            _cornerFound = true;

            _bottomRightCorner = Vector2.zero;

            if (interactionObject == null)
            {
                return _bottomRightCorner;
            }

            SpriteRenderer interactionRenderer = interactionObject.GetComponent<SpriteRenderer>();
            BoxCollider2D interactionCollider = interactionObject.GetComponent<BoxCollider2D>();

            if (interactionRenderer != null)
            {
                // Sprite extents take precedence over collider extents. A sprite 2 units wide
                // gives x = 1, and y stays 0.
                _bottomRightCorner.x = interactionRenderer.sprite.bounds.extents.x;
            }
            else if (interactionCollider != null)
            {
                _bottomRightCorner.x = interactionCollider.bounds.extents.x;
            }

            return _bottomRightCorner;
        }
    }

    public ObjectType keyObjectType;

    [SerializeField]
    private Interaction interaction1;
    [SerializeField]
    private Interaction interaction2;
    [SerializeField]
    private Interaction interaction3;
    [SerializeField]
    private Interaction interaction4;
    /// <summary>
    /// Holds only the interactions that have an object, compacted in 1..4 order. The positions in
    /// this list, not the field numbers, decide the default buttons.
    /// </summary>
    private List<Interaction> _interactions;
    private SpriteRenderer spriteRenderer;
    private bool _interactOnAnyButton;

    private ISelectableActivationCondition[] _conditions;
    
    // Override interaction. This allows this station to do other interactions (handled the same way as the interaction instances above) If this bool is set to true
    private bool useOverrideGameObject;
    private GameObject overrideGameObject;
    [SerializeField]
	private Transform overrideControllerHintPlaceTransform;
    private bool toDeselectFlag;

    private void Start()
    {
        _interactions = new List<Interaction>();

        // Conditions are read once at Start, so components added later are not checked.
        _conditions = GetComponents<ISelectableActivationCondition>();

        if (interaction1.interactionObject != null)
        {
            _interactions.Add(interaction1);
        }

        if (interaction2.interactionObject != null)
        {
            _interactions.Add(interaction2);
        }

        if (interaction3.interactionObject != null)
        {
            _interactions.Add(interaction3);
        }

        if (interaction4.interactionObject != null)
        {
            _interactions.Add(interaction4);
        }

        // Buttons depend on the final interaction count, so they are assigned only after the list
        // is built.
        AssignButtons();
    }

    private bool AllConditionsAreMet()
    {
        if (_conditions != null)
        {
            for (int i = 0; i < _conditions.Length; i++)
            {
                if (!_conditions[i].ConditionIsMet())
                {
                    return false;
                }
            }
        }
        return true;
    }

    private void AssignButtons()
    {
        int intCount = _interactions.Count;
        InputManager.ActionButtonType[] assigningButtons = new InputManager.ActionButtonType[intCount];

        _interactOnAnyButton = false;

        // Example: with only interaction1 and interaction3 set, the count is 2, so they get Left
        // and Right.
        if (intCount == 0)
        {
            M.DM.LogWarning("SelectableStation: " + name + " has no interactions");
        }
        else if (intCount == 1)
        {
            // A single interaction answers any button; ButtonDown is only its nominal button.
            _interactOnAnyButton = true;
            assigningButtons[0] = InputManager.ActionButtonType.ButtonDown;
        }
        else if (intCount == 2)
        {
            assigningButtons[0] = InputManager.ActionButtonType.ButtonLeft;
            assigningButtons[1] = InputManager.ActionButtonType.ButtonRight;
        }
        else if (intCount == 3)
        {
            assigningButtons[0] = InputManager.ActionButtonType.ButtonLeft;
            assigningButtons[1] = InputManager.ActionButtonType.ButtonUp;
            assigningButtons[2] = InputManager.ActionButtonType.ButtonRight;
        }
        else
        {
            assigningButtons[0] = InputManager.ActionButtonType.ButtonLeft;
            assigningButtons[1] = InputManager.ActionButtonType.ButtonUp;
            assigningButtons[2] = InputManager.ActionButtonType.ButtonRight;
            assigningButtons[3] = InputManager.ActionButtonType.ButtonDown;
        }

        for (int i = 0; i < intCount; i++)
        {
            Interaction interaction = _interactions[i];
            // A custom button other than None replaces the positional one, even if it matches
            // another interaction's button.
            if (interaction.CustomInteractionButton != InputManager.ActionButtonType.None)
            {
                interaction.interactionButton = interaction.CustomInteractionButton;
            }
            else
            {
                interaction.interactionButton = assigningButtons[i];
            }
        }
    }

    public override bool CheckIfActive()
    {
        // All four checks must pass. AnyObjectActive also stays true while an override is in use
        // or a reset is pending.
        return gameObject.activeInHierarchy && AnyObjectActive() && KeyObjectActive() && AllConditionsAreMet();
    }

    public override void Select()
    {
        // With an override, only interaction1's hint is shown, and GetHintObjectByButtonType
        // returns the any-button hint for it.
        if (useOverrideGameObject)
        {
            // Just activate the first interaction controller hint to display the overrideObject controller hint
            DisplayControllerHint(interaction1);
        }
        else
        {
            for (int i = 0; i < _interactions.Count; i++)
            {
                DisplayControllerHint(_interactions[i]);
            }
        }
    }

    private void DisplayControllerHint(Interaction interaction)
    {
        GameObject interactionHintObj = GetHintObjectByButtonType(interaction.interactionButton);
        if (interactionHintObj == null)
        {
            return;
        }

		// If interaction1's object is itself active, the hint is still placed at that object even
		// while an override is in use.
		if (interaction.interactionObject != null && interaction.interactionObject.activeInHierarchy)
		{
			interactionHintObj.SetActive(true);
			interaction.SetHintPoistion(interactionHintObj.transform);
		}
		else if (useOverrideGameObject && overrideGameObject != null && overrideControllerHintPlaceTransform != null)
        {
            // The override hint needs both the object and a hint place; without either, the hint
            // is hidden.
            interactionHintObj.SetActive(true);
            interactionHintObj.transform.position = overrideControllerHintPlaceTransform.position;
        }
        else
        {
            interactionHintObj.SetActive(false);
        }
    }

    private void HideControllerHints()
    {
        M.UI.controllerHintDown.SetActive(false);
        M.UI.controllerHintRight.SetActive(false);
        M.UI.controllerHintLeft.SetActive(false);
        M.UI.controllerHintUp.SetActive(false);
        M.UI.controllerHintAny.SetActive(false);
    }

    private GameObject GetHintObjectByButtonType(InputManager.ActionButtonType buttonType)
    {
        // One interaction or an override both share controllerHintAny, so only that hint object is
        // used in those cases.
        if (_interactOnAnyButton || useOverrideGameObject)
        {
            return M.UI.controllerHintAny;
        }
        else
        {
            switch (buttonType)
            {
                case InputManager.ActionButtonType.ButtonDown:
                    return M.UI.controllerHintDown;
                case InputManager.ActionButtonType.ButtonUp:
                    return M.UI.controllerHintUp;
                case InputManager.ActionButtonType.ButtonLeft:
                    return M.UI.controllerHintLeft;
                case InputManager.ActionButtonType.ButtonRight:
                    return M.UI.controllerHintRight;
            }
        }

        // Reached for None or a custom button outside the four directions, in which case no hint
        // is shown.
        return null;
    }

    public override void Deselect()
    {
        if (spriteRenderer != null)
        {
            spriteRenderer.color = Color.white;
        }

        // Clearing the flag ends the grace period set by ResetOverrideGameObject.
        toDeselectFlag = false;
        HideControllerHints();
    }

    public void SetOverrideGameObject(GameObject obj)
    {
        // The override counts only if the object is active at the moment of the call. An inactive
        // object is stored but not used.
        useOverrideGameObject = obj != null && obj.activeInHierarchy;
        overrideGameObject = obj;
    }

    public void ResetOverrideGameObject()
    {
        SetOverrideGameObject(null);
        // Keeps AnyObjectActive true until the next Deselect, so the station can still be found
        // and deselected after its override goes away.
        toDeselectFlag = true;
    }

    // Get the GameObject (which contains an InteractionObject component) which is in the corrent selected direction
    public override GameObject GetInteractionGameObject(InputManager.ActionButtonType buttonType)
    {
        GameObject retGameObj = gameObject;
        // With an active override, every path returns overrideGameObject.
        if (useOverrideGameObject)
        {
            retGameObj = overrideGameObject;
        }

        for (int i = 0; i < _interactions.Count; i++)
        {
            Interaction interaction = _interactions[i];
            if (interaction.IsActive)
            {
                // The first active interaction bound to the button wins; with a single
                // interaction, any button matches.
                if (interaction.interactionButton == buttonType || _interactOnAnyButton)
                {
                    if (useOverrideGameObject)
                    {
                        return overrideGameObject;
                    }
                    else
                    {
                        return interaction.interactionObject;
                    }
                }
            }
        }

        // With no match, this falls back to the station's own GameObject.
        return retGameObj;
    }

    private bool AnyObjectActive()
    {
        for (int i = 0; i < _interactions.Count; i++)
        {
            if (_interactions[i].IsActive)
            {
                return true;
            }
        }

        return useOverrideGameObject || toDeselectFlag;
    }

    private GameObject GetKeyObject()
    {
        // An override replaces the configured key object.
        if (useOverrideGameObject)
        {
            return overrideGameObject;
        }

        switch (keyObjectType)
        {
            case ObjectType.Interaction1:
                return interaction1.interactionObject;

            case ObjectType.Interaction2:
                return interaction2.interactionObject;

            case ObjectType.Interaction3:
                return interaction3.interactionObject;

            case ObjectType.Interaction4:
                return interaction4.interactionObject;
            default:
                return null;
        }
    }

    private bool KeyObjectActive()
    {
        // With no key object set and no override, the key check passes.
        if (keyObjectType == ObjectType.None && !useOverrideGameObject)
        {
            return true;
        }

        GameObject obj = GetKeyObject();

        if (obj != null && obj.activeInHierarchy)
        {
            return true;
        }

        return false;
    }
}
