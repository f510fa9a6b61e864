/*
 * Timeline step that shows a tutorial hint. A hint can combine a text bubble, a pointer arrow over
 * a scene object, and registration as the input tutorial blocker with an optional clickable
 * object. The arg parameter decides when the hint appears: at once, at once without a clickable
 * object, or later when the inventory is full, an item deletion is attempted, or an order target
 * is set dirty. Handlers for the later cases are subscribed in Play and removed after firing or on
 * destroy. Finish undoes what ShowTutorial set up.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimelineEventTUTORIALHINT : TimelineEvent
{
    public const string POINTERONLY_PARAMETER = "pointerOnly";
    public const string INVENTORYFULL_PARAMETER = "inventoryFull";
    public const string DELETEITEM_PARAMETER = "deleteInventory";
    public const string ORDERTARGETDIRTY_PARAMETER = "orderTargetDirty";

    private string _hintedObjectName;
    private string _hintText;

    private Bubble _bubble;
    private BubbleSpeaker _bubbleSpeaker;
    private Dictionary<string, string> _arg;

    private TimelineEvent _prevBlockerTE;
    private GameObject _prevBlockerGO;
    private GameObject _arrowObject;
    private GameObject _hintedObject;

    private float _arrowRotation;
    private GameObject _arrowTargetObject;
    private Bubble.BubbleType _bubbleType;

    public void Init(string bubbleSpeakerName, 
                     string hintedObjectName, 
                     string text,
                     string arg)
    {
        // The name parameter can carry an optional rot, the arrow's z rotation in degrees, and an
        // optional apt, naming a different object for the arrow to point at.
        Dictionary<string, string> objParams =
            C.GetTimelineParams(hintedObjectName, "name");
        _hintedObjectName = objParams["name"];
        if (objParams.ContainsKey("rot"))
        {
            // A rotation that cannot be parsed leaves _arrowRotation at 0.
            float.TryParse(objParams["rot"], out _arrowRotation);
        }
        if (objParams.ContainsKey("apt"))
        {
            _arrowTargetObject = GameObject.Find(objParams["apt"]);
        }

        _hintText = M.LANG[text];
        // Play indexes the arg key of this dictionary directly.
        _arg = C.GetTimelineParams(arg, "arg");

        if (bubbleSpeakerName != "")
        {
            Dictionary<string, string> bubParams =
                C.GetTimelineParams(bubbleSpeakerName, "name");
            bubbleSpeakerName = bubParams["name"];
            GameObject speaker = GameObject.Find(bubbleSpeakerName);
            if (speaker != null)
            {
                _bubbleSpeaker = speaker.GetComponent<BubbleSpeaker>();
            }
            if (bubParams.ContainsKey("dtp"))
            {
                _bubbleType = Bubble.BubbleType.SimpleNoTip;
            }
        }
    }

    public override void Play()
    {
        base.Play();
        if (_hintedObjectName != "")
        {
            // The hinted object is searched for when the event plays rather than at Init.
            _hintedObject = GameObject.Find(_hintedObjectName);
        }

        switch (_arg["arg"])
        {
            case POINTERONLY_PARAMETER:
                ShowTutorial(_hintText, _bubbleSpeaker, null, _bubbleType);
                break;
            case INVENTORYFULL_PARAMETER:
                // The inventoryFull and deleteInventory cases finish the step at once and leave
                // the handler to show the hint later, while orderTargetDirty does not finish here.
                M.EM.InventoryFull += OnInventoryFull;
                // Calls base.Finish, not this class's Finish, so TimeScaleTutorial(false) and the
                // cleanup do not run here.
                base.Finish();
                break;
            case DELETEITEM_PARAMETER:
                M.IN.DeleteItemAttemptCallback += OnDeleteItemAttempt;
                base.Finish();
                break;
            case ORDERTARGETDIRTY_PARAMETER:
                M.EM.OrderTargetSetDirty += OnOrderTargetSetDirty;
                break;
            default:
                ShowTutorial(_hintText, _bubbleSpeaker, _hintedObject, _bubbleType);
                break;
        }
    }

    public void OnInventoryFull()
    {
        ShowTutorial(_hintText, _bubbleSpeaker, _hintedObject, _bubbleType);

        // Unsubscribes after the first call, so the hint shows once.
        M.EM.InventoryFull -= OnInventoryFull;
    }

    public void OnDeleteItemAttempt()
    {
        // Stays subscribed; a later attempt while the bubble exists is ignored. The current
        // blocker is saved before it is replaced, so Finish can restore it.
        if (_bubble == null)
        {
            M.IN.GetTutorialBlocker(out _prevBlockerTE, out _prevBlockerGO);
            ShowTutorial(_hintText, null, null, _bubbleType);
        }
    }

    public void OnOrderTargetSetDirty(OrderTarget ot, bool b)
    {
        // Without an obj argument, any order target triggers the hint; with one, only the target
        // of that name does.
        if (!_arg.ContainsKey("obj") || ot.name == _arg["obj"])
        {
            ShowTutorial(_hintText, null, null, _bubbleType);
            M.EM.OrderTargetSetDirty -= OnOrderTargetSetDirty;
        }
    }

    public void ShowTutorial(string text,
                             BubbleSpeaker bubbleSpeaker,
                             GameObject clickableObject,
                             Bubble.BubbleType bubbleType)
    {
        // Registers this event as the input blocker, replacing any previous one.
        M.IN.SetTutorialBlocker(this, clickableObject);

        if (clickableObject == null)
        {
            M.UI.clickToContinueTutorialPopup.Open();
        }
        
        // Falls back to the hinted object when no apt object was given; the fallback is stored, so
        // later calls keep it.
        if (_arrowTargetObject == null)
        {
            _arrowTargetObject = _hintedObject;
        }

        if (_arrowTargetObject != null)
        {
            _arrowObject = GameObject.Instantiate(M.HM.hintPointerPrefab);
            _arrowObject.transform.position = _arrowTargetObject.transform.position;
            // The arrow copies the target's x and y, while z is always set to -9.
            _arrowObject.transform.position = new Vector3(_arrowObject.transform.position.x, 
                                                          _arrowObject.transform.position.y,
                                                          -9);
            _arrowObject.transform.Rotate(0, 0, _arrowRotation);
            _arrowObject.SetActive(true);
        }
        
        if (text != "")
        {
            // Only hints with text slow game time through TimeScaleTutorial and move the
            // click-to-continue popup onto the bubble.
            _bubble = M.UI.bubbleCanvas.ShowTutorialBubble(bubbleSpeaker, text, bubbleType);

            M.UI.clickToContinueTutorialPopup.transform.position = _bubble.transform.position;
            M.UI.clickToContinueTutorialPopup.transform.Translate(new Vector3(0f, 0f, 0));
            M.MM.TimeScaleTutorial(true);
        }
    }

    public override void Finish()
    {
        // TimeScaleTutorial(false) runs even when no text bubble was shown.
        M.MM.TimeScaleTutorial(false);

        if (_bubble != null)
        {
            _bubble.HideBubble();
        }
        
        if (_arrowObject != null)
        {
            GameObject.Destroy(_arrowObject);
        }

        // Restores the blocker saved by OnDeleteItemAttempt, then clears the saved copy.
        if (_prevBlockerTE != null || _prevBlockerGO != null)
        {
            M.IN.SetTutorialBlocker(_prevBlockerTE, _prevBlockerGO);
            _prevBlockerTE = null;
            _prevBlockerGO = null;
        }
        base.Finish();
    }

    private void OnDestroy()
    {
        // Removes every handler Play may have added; in C#, removing a handler that was never
        // added has no effect.
        M.EM.InventoryFull -= OnInventoryFull;
        M.IN.DeleteItemAttemptCallback -= OnDeleteItemAttempt;
        M.EM.OrderTargetSetDirty -= OnOrderTargetSetDirty;
    }
}
