/*
 * Turns mouse and gamepad input into click events on scene objects, once per frame in LateUpdate,
 * after Init has run. Each frame first handles escape and input already consumed by UI. It then
 * updates the gamepad cursor and selectable maps and derives a single down, hold or up event from
 * the gamepad action buttons or the left mouse button. That event goes to an open story popup, to
 * the tutorial blocker, or to the game object under the pointer. Hold and release are detected
 * from gamepad state kept between frames in the previous-button, previous-event and
 * previous-direction fields, and when several colliders lie under the mouse, order hints are
 * scored to pick one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using Rewired;

/*!
 * \class InputManager
 * controls all inputs and converts to Game Object events and Main Manager
*/
[RequireComponent(typeof(CharacterController))]
public class InputManager : MonoBehaviour {
	/// <summary>
	/// Radius of the circle searched around the mouse for colliders, and the base of the distance
	/// term in GetBestTarget, so proximity alone adds at most 0.3 to a score.
	/// </summary>
	public static readonly float INPUT_RADIUS = 0.3f;
	/// <summary>
	/// Weights of the GetBestTarget score: the distance term, the bonus for being hinted by an
	/// active order, the top-priority bonus and the per-hint counter. With these values a
	/// top-priority target outranks any distance difference.
	/// </summary>
	public static readonly int DISTANCE_PRIORITY_FACTOR = 1;
	public static readonly int TOP_PRIORITY_FACTOR = 100;
	public static readonly int HINT_PRIORITY_FACTOR = 1;
	public static readonly int ORDERED_PRIORITY_FACTOR = 1;

	public List<UITutorialSequence> UITutorialSequences = new List<UITutorialSequence>();

	public enum ActionButtonEventType {
		None,
		ButtonDown,
		ButtonUp,
		ButtonHold
	}

	public enum ActionButtonType {
		None,
		ButtonDown,
		ButtonRight,
		ButtonLeft,
		ButtonUp
	}

	public enum AxisDirection {
		None,
		N,
		NE,
		E,
		SE,
		S,
		SW,
		W,
		NW,
	}

	public StandaloneInputModule standaloneInputModule;
	public ReticleCursorInputModule reticleCursorInputModule;

	/// <summary>
	/// Gates gameplay reactions in CallMouseEvent: operative targets, critters and clickable actors
	/// respond only while this is true, as do gameplayOnly callbacks on down and hold events.
	/// </summary>
	public bool controlAllowed = false;

	/// <summary>
	/// Story popup that takes all clicks while active, with its image rect and camera cached by
	/// PassInput for mapping the pointer into it.
	/// </summary>
	StoryPopup _activePopup = null;
	bool _inputServedUI = false;
	RectTransform _popupImageRectTransform = null;
	Camera _popupCamera = null;
	/// <summary>
	/// Makes the next LateUpdate stop after escape handling, exactly once, so the same input does
	/// not also reach the scene. Calls from the tutorial object are ignored so its clicks still
	/// reach the tutorial logic.
	/// </summary>
	public void InputServedUI(GameObject callerObject) {
		if (callerObject == _tutorialGO) {
			return;
		}

		_inputServedUI = true;
	}



	[Header("Gamepad control settings")]
	[HideInInspector] public List<SelectableMap> selectableMaps = new List<SelectableMap>();
	/// <summary>
	/// Width in degrees of each diagonal sector in AngleToDirection; each cardinal sector gets 90
	/// minus this, so at 0 diagonals never occur.
	/// </summary>
	[SerializeField, Range(0, 90f)] private float _diagonalAxisZoneSize = 45f;
	/// <summary>
	/// Stick vectors whose magnitude is at or below this give no direction.
	/// </summary>
	[SerializeField, Range(0, 1f)] private float axisDeadZone = 0.25f;

	/// <summary>
	/// Hint data per operative target: whether any hint marked it top priority, and the sum of the
	/// hint counters, merged across orders by PrepareHintPriorities.
	/// </summary>
	class ClickPriority {
		public bool topPrority;
		public int priorityCounter;
		public ClickPriority(bool b, int i) {
			this.topPrority = b;
			this.priorityCounter = i;
		}
	}

	private bool _initialized = false;
	public UnityEngine.UI.InputField activeInputField;

	private int _playerId = 0;
	private CharacterController _characterController;
	private Rewired.Player _rewiredPlayer;
	private SelectableMap _currentSelectableMap;
	public ControllerCursor controllerCursor;
	/// <summary>
	/// Rebuilt by PrepareHintPriorities right before each GetBestTarget call on the mouse path.
	/// </summary>
	private Dictionary<OperativeTarget, ClickPriority> _operativeTargetPriorities;
	/// <summary>
	/// Previous-frame gamepad state: the last direction sent to the current map (directions are
	/// forwarded only on change), the event type stored by LateUpdate, and the button that went
	/// with it, replayed as the released button.
	/// </summary>
	private AxisDirection _previousDirection = AxisDirection.None;
	private ActionButtonEventType _previousEventType = ActionButtonEventType.None;
	private ActionButtonType _previousButtonType = ActionButtonType.None;

	public bool Initialized { get { return _initialized; } }

	/// <summary>
	/// Screen pixels converted to world space through the main camera; the Physics2D queries use
	/// only x and y.
	/// </summary>
	public Vector3 MousePosition {
		get { return M.CM.MainCamera.ScreenToWorldPoint(Input.mousePosition); }
	}

	/// <summary>
	/// Must run before LateUpdate does anything, since Initialized gates it and the Rewired player
	/// for id 0 is fetched here. The controller cursor starts hidden.
	/// </summary>
	public void Init() {
		this._characterController = this.GetComponent<CharacterController>();
		this._rewiredPlayer = ReInput.players.GetPlayer(_playerId);

		if (this.controllerCursor != null) {
			this.controllerCursor.SetActive(false);
		}

		_initialized = true;
	}

	/// <summary>
	/// Maps a button to the Rewired action it is polled by; None gives an empty name.
	/// </summary>
	private string GetButtonName(ActionButtonType buttonType) {
		switch (buttonType) {
			case ActionButtonType.ButtonDown:
				return "Action Down";
			case ActionButtonType.ButtonRight:
				return "Action Right";
			case ActionButtonType.ButtonLeft:
				return "Action Left";
			case ActionButtonType.ButtonUp:
				return "Action Up";
			default:
				return "";
		}
	}

	/// <summary>
	/// Reports at most one held button per frame, checked in the order down, right, left, up, so
	/// when several are held the earlier one wins.
	/// </summary>
	private ActionButtonType GetButton() {
		if (this._rewiredPlayer.GetButton(this.GetButtonName(ActionButtonType.ButtonDown))) {
			return ActionButtonType.ButtonDown;
		} else if (this._rewiredPlayer.GetButton(this.GetButtonName(ActionButtonType.ButtonRight))) {
			return ActionButtonType.ButtonRight;
		} else if (this._rewiredPlayer.GetButton(this.GetButtonName(ActionButtonType.ButtonLeft))) {
			return ActionButtonType.ButtonLeft;
		} else if (this._rewiredPlayer.GetButton(this.GetButtonName(ActionButtonType.ButtonUp))) {
			return ActionButtonType.ButtonUp;
		}

		return ActionButtonType.None;
	}

	/// <summary>
	/// With the defaults, (0.1, 0.1) has magnitude 0.14 and gives None, while (1, 0) has a signed
	/// angle of -90 and maps to E.
	/// </summary>
	private AxisDirection GetAxisDirection(Vector2 axisVector) {
		AxisDirection direction = AxisDirection.None;

		if (axisVector.magnitude <= this.axisDeadZone) {
			return direction;
		}

		// Measured from up, positive counter-clockwise, so left is +90 and right is -90.
		float angle = Vector2.SignedAngle(Vector2.up, axisVector);

		return this.AngleToDirection(angle);
	}

	private Vector2 GetAxisVector() {
		float horizontal = Input.GetAxis("Horizontal");
		float vertical = Input.GetAxis("Vertical");

		return new Vector2(horizontal, vertical);
	}

	/// <summary>
	/// These actions are read as edges, true only in the frame the button changes.
	/// </summary>
	private bool GetRightBumperDown() {
		return this._rewiredPlayer.GetButtonDown("Show Cursor");
	}

	private bool GetRightBumperUp() {
		return this._rewiredPlayer.GetButtonUp("Show Cursor");
	}

	private bool GetLeftBumperDown() {
		return this._rewiredPlayer.GetButtonDown("Activate Map");
	}

	private bool GetLeftBumperUp() {
		return this._rewiredPlayer.GetButtonUp("Activate Map");
	}

	/// <summary>
	/// Steps clockwise through N to NW, wrapping from NW, the last member, back to N; None stays
	/// None. GetPreviousDirection mirrors this and wraps N to NW.
	/// </summary>
	public AxisDirection GetNextDirection(AxisDirection givenDirection) {
		if (givenDirection == AxisDirection.None) {
			return AxisDirection.None;
		} else if (givenDirection == (AxisDirection)(System.Enum.GetValues(typeof(AxisDirection)).Length - 1)) {
			return AxisDirection.N;
		}

		return (AxisDirection)((int)givenDirection + 1);
	}

	public AxisDirection GetPreviousDirection(AxisDirection givenDirection) {
		if (givenDirection == AxisDirection.None) {
			return AxisDirection.None;
		} else if (givenDirection == AxisDirection.N) {
			return (AxisDirection)(System.Enum.GetValues(typeof(AxisDirection)).Length - 1);
		}

		return (AxisDirection)((int)givenDirection - 1);
	}

	/// <summary>
	/// Lowers a boundary from 180 by alternating a cardinal half-width, then diagonal and cardinal
	/// widths, and picks the first sector the angle exceeds. With the 45 default the boundaries are
	/// 157.5 S, 112.5 SW, 67.5 W, 22.5 NW, -22.5 N, -67.5 NE, -112.5 E and -157.5 SE. Angles at or
	/// below -157.5 fall through to S, closing the circle.
	/// </summary>
	private AxisDirection AngleToDirection(float angle) {
		float movementZoneAngle = (90f - this._diagonalAxisZoneSize);
		float directionAngle = 180 - (movementZoneAngle / 2);

		if (angle > directionAngle) {
			return AxisDirection.S;
		}

		directionAngle -= this._diagonalAxisZoneSize;

		if (angle > directionAngle) {
			return AxisDirection.SW;
		}

		directionAngle -= movementZoneAngle;

		if (angle > directionAngle) {
			return AxisDirection.W;
		}

		directionAngle -= this._diagonalAxisZoneSize;

		if (angle > directionAngle) {
			return AxisDirection.NW;
		}

		directionAngle -= movementZoneAngle;

		if (angle > directionAngle) {
			return AxisDirection.N;
		}

		directionAngle -= this._diagonalAxisZoneSize;

		if (angle > directionAngle) {
			return AxisDirection.NE;
		}

		directionAngle -= movementZoneAngle;

		if (angle > directionAngle) {
			return AxisDirection.E;
		}

		directionAngle -= this._diagonalAxisZoneSize;

		if (angle > directionAngle) {
			return AxisDirection.SE;
		}

		return AxisDirection.S;
	}

	/// <summary>
	/// Runs only with controller input. It registers the map once, makes it current and activates
	/// it, and only then deactivates the previous current map if that was a different one.
	/// </summary>
	public void HandleMapEnable(SelectableMap map) {
		if (!M.CFG.mainConfig.useController) {
			return;
		}

		if (!this.selectableMaps.Contains(map)) {
			this.selectableMaps.Add(map);
		}

		SelectableMap oldMap = this._currentSelectableMap;
		this.SetActiveMap(map);

		if (oldMap != null && oldMap != map) {
			oldMap.Deactivate();
		}
	}

	/// <summary>
	/// The disabled map stays registered; if it was current, SetActiveMap picks a replacement from
	/// the list.
	/// </summary>
	public void HandleMapDisable(SelectableMap map) {
		if (!M.CFG.mainConfig.useController) {
			return;
		}

		map.Deactivate();

		if (this._currentSelectableMap == map) {
			this.SetActiveMap();
		}
	}

	/// <summary>
	/// With no argument the map comes from C.FindActiveListElement over selectableMaps and may be
	/// null, in which case nothing is activated.
	/// </summary>
	public void SetActiveMap(SelectableMap map = null) {
		if (map != null) {
			this._currentSelectableMap = map;
		} else {
			this._currentSelectableMap = C.FindActiveListElement(this.selectableMaps, false);
		}

		if (this._currentSelectableMap != null) {
			this._currentSelectableMap.Activate();
		}
	}

	/// <summary>
	/// With controller input the stick either moves the visible cursor or sends a changed direction
	/// to the current map. An action button gives ButtonDown on its first frame, ButtonHold while
	/// held, and ButtonUp with the remembered button on the first frame after release. Mouse button
	/// 0 is read only when the gamepad produced nothing. Example: a button held for three frames
	/// and then released gives Down, Hold, Hold, Up, then None.
	/// </summary>
	private ActionButtonEventType GetActionButtonEventType() {
		ActionButtonEventType eventType = ActionButtonEventType.None;
		ActionButtonType type = ActionButtonType.None;

		if (M.CFG.mainConfig.useController) {
			type = this.GetButton();
			Vector2 axisVector = this.GetAxisVector();
			// Depends on LateUpdate storing this method's result in _previousEventType each frame
			// it reaches that point.
			bool wasPreviouslyPressed = (this._previousEventType == ActionButtonEventType.ButtonDown || this._previousEventType == ActionButtonEventType.ButtonHold);

			if (this.controllerCursor != null && this.controllerCursor.IsActive) {
				this.controllerCursor.Move(axisVector);
			} else {
				AxisDirection newDirection = this.GetAxisDirection(axisVector);

				// A stick returning to rest also counts as a change, so the map receives None
				// once.
				if (newDirection != _previousDirection && this._currentSelectableMap != null) {
					this._previousDirection = newDirection;
					this._currentSelectableMap.HandleDirection(newDirection);
				}
			}

			if (type != ActionButtonType.None) {
				if (wasPreviouslyPressed) {
					eventType = ActionButtonEventType.ButtonHold;
				} else {
					eventType = ActionButtonEventType.ButtonDown;
				}
			} else if ((this._previousButtonType != ActionButtonType.None) && wasPreviouslyPressed) {
				type = this._previousButtonType;
				eventType = ActionButtonEventType.ButtonUp;
			}

			if (this._currentSelectableMap != null && type != ActionButtonType.None && eventType != ActionButtonEventType.None) {
				this._currentSelectableMap.HandleButtonEvent(type, eventType);
			}

			// On a release frame this keeps the released button, which GetTargetGameObject then
			// passes to the map to get its interaction object.
			this._previousButtonType = type;
		} else {
			// Without controller input every registered map is deactivated each frame.
			for (int i = 0; i < this.selectableMaps.Count; i++) {
				SelectableMap selectableMap = this.selectableMaps[i];

				if (selectableMap != null) {
					selectableMap.Deactivate();
				}
			}
		}

		if (eventType == ActionButtonEventType.None) {
			if (Input.GetMouseButtonDown(0)) {
				eventType = ActionButtonEventType.ButtonDown;
			} else if (Input.GetMouseButtonUp(0)) {
				eventType = ActionButtonEventType.ButtonUp;
			} else if (Input.GetMouseButton(0)) {
				eventType = ActionButtonEventType.ButtonHold;
			}
		}

		return eventType;
	}

	private bool IfUseController() {
		return M.CFG.mainConfig.useController;
	}

	private bool IfCursorActive() {
		return this.controllerCursor != null && this.controllerCursor.IsActive;
	}

	private bool IfControllerInputValid() {
		return this._currentSelectableMap != null && this._previousButtonType != ActionButtonType.None;
	}

	/// <summary>
	/// Takes one of three routes. While the cursor is hidden it uses the current map's object for
	/// the button just pressed or released; while the cursor is shown it uses the cursor's
	/// receiver. Otherwise it uses colliders within INPUT_RADIUS of the mouse, which is also the
	/// route when controller input has no recorded button.
	/// </summary>
	private GameObject GetTargetGameObject() {
		GameObject targetGameObject = null;

		if (IfUseController() && IfControllerInputValid() && !IfCursorActive()) {
			targetGameObject = this._currentSelectableMap.GetInteractionGameObject(this._previousButtonType);
		} else if (IfUseController() && IfCursorActive()) {
			targetGameObject = this.controllerCursor.GetReceiver();
		} else {
			Collider2D[] colliders = Physics2D.OverlapCircleAll(this.MousePosition, InputManager.INPUT_RADIUS);
			Collider2D collider = null;

			// Hints are rebuilt only when there is a choice; a single hit is taken as is.
			if (colliders.Length > 1) {
				PrepareHintPriorities();
				collider = GetBestTarget(this.MousePosition, colliders);
			} else if (colliders.Length == 1) {
				collider = colliders[0];
			}

			if (collider != null) {
				targetGameObject = collider.gameObject;
			}
		}

		return targetGameObject;
	}

	/// <summary>
	/// Walks backwards so RemoveAt does not shift entries still to be visited, dropping entries
	/// equal to null, as destroyed Unity objects are. The rest are copied in reverse order, so
	/// calls below can change selectableMaps without breaking the foreach. Each map gets the bumper
	/// edges and non-current maps are deactivated. A current gameplay map is enabled only in a
	/// Gameplay timeline with the cursor hidden.
	/// </summary>
	private void HandleMapActivation(bool cursorIsVisible) {
		List<SelectableMap> _cachedMaps = new List<SelectableMap>();

		for (int i = this.selectableMaps.Count - 1; i >= 0; --i) {
			SelectableMap selectableMap = this.selectableMaps[i];

			if (selectableMap == null) {
				this.selectableMaps.RemoveAt(i);
			} else {
				_cachedMaps.Add(selectableMap);
			}
		}

		foreach (SelectableMap selectableMap in _cachedMaps) {
			selectableMap.HandleActvationButtons(
				this.GetLeftBumperDown(),
				this.GetLeftBumperUp(),
				this.GetRightBumperDown(),
				this.GetRightBumperUp()
			);

			if (selectableMap != _currentSelectableMap) {
				selectableMap.Deactivate();
			}

			if (selectableMap.gameplayMap && selectableMap == _currentSelectableMap) {
				Timeline currentTimeline = M.LM.currentTimeline;

				if (!cursorIsVisible && currentTimeline != null && currentTimeline.type == LevelManager.TimelineType.Gameplay) {
					selectableMap.gameObject.SetActive(true);
					selectableMap.Activate();
				} else {
					selectableMap.Deactivate();
				}
			}
		}
	}

	/// <summary>
	/// The cursor can be shown only in a Gameplay timeline and stands in for the current map:
	/// showing it deactivates the map and hiding it reactivates it. Releasing the button hides the
	/// cursor in any timeline.
	/// </summary>
	private void HandleCursorVisibility() {
		bool rightBumperDown = this.GetRightBumperDown();
		bool rightBumperUp = this.GetRightBumperUp();
		Timeline currentTimeline = M.LM.currentTimeline;

		if (this.controllerCursor == null) {
			return;
		} else if (rightBumperDown && currentTimeline != null && currentTimeline.type == LevelManager.TimelineType.Gameplay) {
			if (!this.controllerCursor.IsActive) {
				this.controllerCursor.SetActive(true);
				if (this._currentSelectableMap != null) {
					this._currentSelectableMap.Deactivate();
				}
			}
		} else if (rightBumperUp && controllerCursor.IsActive) {
			this.controllerCursor.SetActive(false);

			if (this._currentSelectableMap != null) {
				this._currentSelectableMap.Activate();
			}
		}
	}

	private bool GetEscapeInput() {
		return this._rewiredPlayer.GetButtonDown("Escape");
	}

	// The main-loop dispatcher
	void LateUpdate() {
		if (!Initialized) {
			return;
		}

		if (activeInputField != null && !activeInputField.IsActive()) {
			activeInputField = null;
		}

		// Escape ends the frame before the UI flag is read, so a pending UI flag then swallows the
		// next frame instead.
		if (this.GetEscapeInput()) {
			C.EscapeContent();

			return;
		}

		if (_inputServedUI) {
			_inputServedUI = false;

			return;
		}

		if (M.CFG.mainConfig.useController) {
			this.HandleCursorVisibility();

			bool cursorIsVisible = this.controllerCursor != null && this.controllerCursor.IsActive;
			this.HandleMapActivation(cursorIsVisible);
		}

		ActionButtonEventType mouseEventType = this.GetActionButtonEventType();
		// Stored before the early returns below, so hold and release detection stays correct while
		// popups block gameplay.
		this._previousEventType = mouseEventType;

		// An active story popup takes all input; otherwise any open popup that blocks gameplay, or
		// the debug animation viewer, drops it.
		if (_activePopup != null && _activePopup.gameObject.activeSelf) {
			ProcessInputInPopup(mouseEventType);

			return;
		} else if (M.UI.openPopups.Any(p => p.blockGameplayControl && p.gameObject.activeSelf)) {
			return;
		} else if (C.IF_DEBUG_MODE && M.DM.animationViewer.gameObject.activeSelf) {
			return;
		}

		// A release closes both click-to-continue popups and still goes on to its target.
		if (mouseEventType == ActionButtonEventType.ButtonUp) {
			M.UI.clickToContinuePopup.Close();
			M.UI.clickToContinueTutorialPopup.Close();
		}

		if (mouseEventType != ActionButtonEventType.None) {
			// While a tutorial event or block is set, input goes only through
			// ProcessInputWhileTutorial.
			if (_tutorialTE != null || _tutorialBlockActive) {
				ProcessInputWhileTutorial(mouseEventType, MousePosition);
			} else {
				// While a story bubble is shown, a release only hides all bubbles and is consumed.
				if (mouseEventType == ActionButtonEventType.ButtonUp && M.LM.storyBubble) {
					M.LM.storyBubble = false;
					M.UI.bubbleCanvas.HideAllBubbles();

					return;
				}

				GameObject targetGO = GetTargetGameObject();
				if (targetGO != null) {
					CallMouseEvent(targetGO, mouseEventType);
				}
			}
		}
	}

	/// <summary>
	/// Down and hold events reach only a ClickCallback, and a gameplayOnly one only while
	/// controlAllowed. A release runs one handler, in the priority operative target, critter,
	/// clickable actor (each needing controlAllowed), then the callback, which does not.
	/// </summary>
	public void CallMouseEvent(GameObject go, ActionButtonEventType mouseEventType) {
		Bubble bubble = go.GetComponent<Bubble>();
		ClickCallback callback = go.GetComponent<ClickCallback>();
		ClickableActor clickableActor = go.GetComponent<ClickableActor>();

		if (mouseEventType == ActionButtonEventType.ButtonUp) {
			// A click on a speech bubble acts on its speaker: the speaker's clickable actor
			// replaces the bubble's, and the speaker's operative target, or else its customer's
			// order target, is told of the bubble click.
			if (bubble != null && bubble.speaker != null) {
				clickableActor = bubble.speaker.GetComponent<ClickableActor>();
				OperativeTarget speakerOT = bubble.speaker.GetComponent<OperativeTarget>();

				if (speakerOT == null) {
					Customer customer = bubble.speaker.GetComponent<Customer>();

					if (customer != null) {
						OrderTarget customerOT = customer.orderTarget;

						if (customerOT != null) {
							speakerOT = customerOT.GetComponent<OperativeTarget>();
						}
					}
				}

				if (speakerOT != null) {
					speakerOT.OnBubbleCicked();
				}
			}

			// Falls back to the object's own actor when the speaker had none.
			if (clickableActor == null) {
				clickableActor = go.GetComponent<ClickableActor>();
			}

			OperativeTarget operativeTarget = go.GetComponent<OperativeTarget>();
			Critter critter = go.GetComponent<Critter>();

			if (controlAllowed && operativeTarget != null) {
				// The operative is found by indexing operatives with the target's role; a null
				// entry falls back to the main operative.
				Operative operative = M.LM.operatives[(int)operativeTarget.OperativeRole];
				ItemCooker itemCooker = operativeTarget.GetComponent<ItemCooker>();

				// A finished cooker is marked stopped and the click proceeds, while any state
				// other than Done or Idle drops the click.
				if (itemCooker != null) {
					if (itemCooker.currentSate == ItemCooker.State.Done) {
						itemCooker.stopped = true;
					} else if (itemCooker.currentSate != ItemCooker.State.Idle) {
						return;
					}
				}

				if (operative == null) {
					operative = M.LM.GetMainOperative();
				}

				if (operative != null) {
					operative.AddTarget(operativeTarget, false, false, false);
				}
			} else if (controlAllowed && critter != null) {
				M.GM.OnCritterClicked();
			} else if (controlAllowed && clickableActor != null) {
				clickableActor.OnClick();
			} else if (callback != null) {
				ClickOnCallback(callback, mouseEventType);
			}
		} else if (callback != null) {
			if (!callback.gameplayOnly || controlAllowed) {
				ClickOnCallback(callback, mouseEventType);
			}
		}
	}

	/// <summary>
	/// Sends all later input to this popup, taking its first child as the image whose rect maps
	/// clicks. Passing null, as ReleaseInput does, returns input to the scene and leaves the cached
	/// rect and camera as they are.
	/// </summary>
	public void PassInput(StoryPopup storyPopup) {
		this._activePopup = storyPopup;

		if (_activePopup != null) {
			this._popupImageRectTransform = _activePopup.transform.GetChild(0).GetComponent<RectTransform>();
			this._popupCamera = M.UI.GetStoryPopupCamera(_activePopup);
		}
	}

	public void ReleaseInput() {
		PassInput(null);
	}

	public void ProcessInputInPopup(ActionButtonEventType mouseEventType) {
		if (mouseEventType != ActionButtonEventType.None) {
			Vector2 rectPosition = Vector2.zero;

			// Calculate relative on screen mouse position to image from story popup.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(_popupImageRectTransform, Input.mousePosition, M.UI.cameraManager.ingamePopupsCamera, out rectPosition);
			// The local point is relative to the rect's pivot; adding half the size gives
			// coordinates from the lower-left corner when the pivot is centred, which are then
			// used as a screen point of the popup camera.
			rectPosition.x += _popupImageRectTransform.rect.width / 2;
			rectPosition.y += _popupImageRectTransform.rect.height / 2;
			Vector3 worldPoint = _popupCamera.ScreenToWorldPoint(rectPosition);

			// Only the first collider at the point is tried, and it is handed a world-space point.
			Collider2D[] colliders = Physics2D.OverlapPointAll(worldPoint);

			if (colliders.Length != 0) {
				ClickCallback callback = colliders[0].GetComponent<ClickCallback>();

				if (callback != null) {
					callback.Click(mouseEventType, worldPoint);
				}
			}
		}
	}

	/// <summary>
	/// Raised by OnDeleteItemAttempt; nothing happens without subscribers.
	/// </summary>
	public event System.Action DeleteItemAttemptCallback;

	public void OnDeleteItemAttempt() {
		if (DeleteItemAttemptCallback != null) {
			DeleteItemAttemptCallback();
		}
	}

	/// <summary>
	/// Tutorial blocker: the event to finish, the object whose click finishes it, and a flag that
	/// blocks input without an event.
	/// </summary>
	TimelineEvent _tutorialTE = null;
	GameObject _tutorialGO = null;
	bool _tutorialBlockActive = false;


	public void SetTutorialBlocker(TimelineEvent tutorialEvent, GameObject go) {
		_tutorialGO = go;
		_tutorialTE = tutorialEvent;
	}

	public void GetTutorialBlocker(out TimelineEvent te, out GameObject go) {
		te = _tutorialTE;
		go = _tutorialGO;
	}

	/// <summary>
	/// True while either the flag or an event is set; setting it changes only the flag.
	/// </summary>
	public bool TutorialBlockActive {
		get {
			return _tutorialBlockActive || this._tutorialTE != null;
		}
		set {
			_tutorialBlockActive = value;
		}
	}

	/// <summary>
	/// With only the flag set this returns at once, so every click is swallowed. Only releases
	/// count, and only on the tutorial object, although without a tutorial object any release
	/// finishes the event. The blocker is cleared before Finish, so a blocker set during Finish is
	/// kept. The click is delivered only if it hit the tutorial object.
	/// </summary>
	void ProcessInputWhileTutorial(ActionButtonEventType mouseEventType, Vector3 mousePosition) {
		if (_tutorialTE == null) {
			return;
		}

		if (mouseEventType != ActionButtonEventType.ButtonUp) {
			return;
		}

		GameObject receiverGO = GetTargetGameObject();

		if (receiverGO != this._tutorialGO) {
			receiverGO = null;
		}

		if (_tutorialGO == null || receiverGO != null) {
			TimelineEvent te = _tutorialTE;
			SetTutorialBlocker(null, null);
			te.Finish();
		}

		if (receiverGO != null) {
			CallMouseEvent(receiverGO, mouseEventType);
		}
	}

	/// <summary>
	/// Same result as a release on the tutorial object, without hit testing; does nothing when no
	/// event is set.
	/// </summary>
	public void ForceTutorialClick() {
		if (_tutorialTE == null) {
			return;
		}

		GameObject tutorialGO = this._tutorialGO;
		TimelineEvent te = this._tutorialTE;
		SetTutorialBlocker(null, null);
		te.Finish();

		if (tutorialGO != null) {
			CallMouseEvent(tutorialGO, ActionButtonEventType.ButtonUp);
		}
	}

	/// <summary>
	/// Leaves the table empty when M.HM is not initialized, so GetBestTarget ranks by distance
	/// alone. Otherwise each item of each active order may name one target, whose flags are ORed
	/// and counters summed: hits with counters 2 and 3, one of them top, give (true, 5).
	/// </summary>
	void PrepareHintPriorities() {
		if (_operativeTargetPriorities == null) {
			_operativeTargetPriorities = new Dictionary<OperativeTarget, ClickPriority>();
		} else {
			_operativeTargetPriorities.Clear();
		}

		if (!M.HM.Initialized) {
			return;
		}

		foreach (Order order in M.OM.orders) {
			if (order.Active) {
				foreach (Item item in order.items) {
					if (item == null) {
						continue;
					}

					bool topPrority = false;
					int counter = 0;
					OperativeTarget operativeTarget = M.HM.GetOperativeTarget(order, item, ref counter, ref topPrority);

					if (operativeTarget == null) {
						continue;
					}

					if (!_operativeTargetPriorities.ContainsKey(operativeTarget)) {
						_operativeTargetPriorities[operativeTarget] = new ClickPriority(topPrority, counter);
					} else {
						ClickPriority cp = _operativeTargetPriorities[operativeTarget];
						cp.topPrority = cp.topPrority || topPrority;
						cp.priorityCounter = cp.priorityCounter + counter;
					}
				}
			}
		}
	}

	/// <summary>
	/// An OrderTargetSimple with forceClickPriority wins outright, the first one in array order.
	/// Otherwise the highest strictly positive score wins and ties keep the earlier collider.
	/// Example: A, with the pointer inside its bounds, scores 0.3; B, 0.25 away with counter 2,
	/// scores 0.05 + 1 + 2 = 3.05 and is picked.
	/// </summary>
	public Collider2D GetBestTarget(Vector3 mousePosition, Collider2D[] targets) {
		Collider2D bestTarget = null;
		float bestTargetInfo = 0;

		foreach (Collider2D collider in targets) {
			OrderTargetSimple orderTargetSimple = collider.GetComponent<OrderTargetSimple>();
			if (orderTargetSimple != null) {
				if (orderTargetSimple.forceClickPriority) {
					return collider;
				}
			}
		}

		foreach (Collider2D collider in targets) {
			float currentTargetInfo = 0;

			OperativeTarget operativeTarget = collider.GetComponent<OperativeTarget>();

			// Measured to the bounding box, so a pointer inside the box gives 0.
			float distance = Vector2.Distance(mousePosition, collider.bounds.ClosestPoint(mousePosition));

			currentTargetInfo += (INPUT_RADIUS - distance) * DISTANCE_PRIORITY_FACTOR;

			ClickPriority cp = null;

			if (operativeTarget != null && this._operativeTargetPriorities.ContainsKey(operativeTarget)) {
				currentTargetInfo += ORDERED_PRIORITY_FACTOR;
				cp = this._operativeTargetPriorities[operativeTarget];
				currentTargetInfo += cp.topPrority ? TOP_PRIORITY_FACTOR : 0;
				currentTargetInfo += cp.priorityCounter * HINT_PRIORITY_FACTOR;
			}

			if (currentTargetInfo > bestTargetInfo) {
				bestTarget = collider;
				bestTargetInfo = currentTargetInfo;
			}
		}

		return bestTarget;
	}

	/// <summary>
	/// Resets only tutorial state; popup routing and gamepad state stay.
	/// </summary>
	public void Clear() {
		this._tutorialBlockActive = false;
		this._tutorialGO = null;
		this._tutorialTE = null;
	}

	/// <summary>
	/// Scans from index 1, skipping the first entry. It returns the first map active in the
	/// hierarchy that is not a gameplay map or is seen during a Gameplay timeline, or null if there
	/// is none.
	/// </summary>
	public SelectableMap GetPreviousMap() {
		for (int i = 1; i < this.selectableMaps.Count; i++) {
			SelectableMap map = this.selectableMaps[i];

			if (map != null && map.gameObject.activeInHierarchy) {
				if (!map.gameplayMap || M.LM.currentTimeline.type == LevelManager.TimelineType.Gameplay) {
					return map;
				}
			}
		}

		return null;
	}

	public bool MapIsCurrent(SelectableMap map) {
		return map == this._currentSelectableMap;
	}

	/// <summary>
	/// While the button blocker is shown, only the callback it maps from this caller may run; if
	/// there is none, a release clicks the blocker's own button instead. The callback receives the
	/// screen-space mouse position.
	/// </summary>
	void ClickOnCallback(ClickCallback callback, ActionButtonEventType eventType) {
		ClickCallback possibleCallback = callback;
		ButtonBlocker buttonBlocker = M.UI.buttonBlocker;

		if (buttonBlocker.gameObject.activeInHierarchy) {
			possibleCallback = M.UI.buttonBlocker.GetCallbackByCaller(callback);

			if (possibleCallback == null && eventType == ActionButtonEventType.ButtonUp) {
				buttonBlocker.Button.onClick.Invoke();
			}
		}

		if (possibleCallback != null) {
			possibleCallback.Click(eventType, Input.mousePosition);
		}
	}
}
