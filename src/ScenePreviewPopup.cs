/*
 * Scene preview popup listing one ScenePreviewSlot per level, so intros and outros can be
 * replayed. Init wires up the rect scroller, the slot spawner, the scroll rect and the arrow
 * buttons. Open activates the popup with its content hidden, creates the slots once and loads
 * level miniatures through a coroutine. It then updates each slot with them, shows the content and
 * resets its x position a frame later. Close drops the miniatures and, when assets come from
 * bundles, unloads the miniature bundle.
 */
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

public class ScenePreviewPopup : Popup
{
    public Transform slotsParentTransform;
    public Transform contentTransform;
    public GameObject slotPrefab;
    public Button scrollLeftButton;
    public Button scrollRightButton;
    /// <summary>
    /// Magnitude of the horizontal velocity given to the scroll rect by the arrow buttons and by
    /// ScenePreviewRectScroller.
    /// </summary>
    public float scrollSpeed = 2000f;

    private ScrollRect _scrollRect;
    private ISelectableSlotSpawner _selectableSlotSpawner;

    private List<ScenePreviewSlot> _slots = new List<ScenePreviewSlot>();

    private Sprite[] sceneMiniatures = new Sprite[0];
    /// <summary>
    /// Slots are created only on the first open; later opens only refresh their state.
    /// </summary>
    private bool populated;
    private IRectScroller _rectScroller;

    public override void Init()
    {
        base.Init();
        _rectScroller = GetComponent<IRectScroller>();
        _rectScroller.Init();
        _selectableSlotSpawner = new ScenePreviewSelectableSlotSpawner();

        _scrollRect = GetComponentInChildren<ScrollRect>();

        scrollLeftButton.onClick.RemoveListener(() => SetScrollRectVelocity(-scrollSpeed));
        scrollLeftButton.onClick.RemoveListener(() => SetScrollRectVelocity(scrollSpeed));
        // The left button gets a positive velocity and the right button a negative one.
        scrollLeftButton.onClick.AddListener(() => SetScrollRectVelocity(scrollSpeed));
        scrollRightButton.onClick.AddListener(() => SetScrollRectVelocity(-scrollSpeed));
    }

    public override void Open()
    {
        gameObject.SetActive(true);
        // The content stays hidden until the miniatures are loaded and every slot is updated.
        contentTransform.gameObject.SetActive(false);
        base.Open();
        StartCoroutine(OpenCoroutine());
    }

    private IEnumerator OpenCoroutine()
    {
        yield return StartCoroutine(OnEnableCoroutine());
    }

    private IEnumerator OnEnableCoroutine()
    {
        if (populated == false)
        {
            Populate();
        }

        // The callback replaces sceneMiniatures with the loaded array, and the slots are updated
        // only after the load coroutine finishes.
        yield return StartCoroutine(M.MM.LoadLevelMiniaturesCoroutine(resultSprites => 
        {
            sceneMiniatures = resultSprites;
        }));

        foreach (var slot in _slots)
        {
            slot.UpdateState(sceneMiniatures);

        }

        contentTransform.gameObject.SetActive(true);
        StartCoroutine(SetPositionCoroutine());
    }

    private IEnumerator SetPositionCoroutine()
    {
        // One frame after the content is reactivated, x is set to 0 while y and z are kept.
        yield return null;
        contentTransform.position = new Vector3(0, contentTransform.position.y, contentTransform.position.z);
    }

    private void Populate()
    {
        // Slot order is "0_1" first when the level sheet has it, then each level from
        // M.PP.GetLevels in enumeration order, then "0_2" if present.
        if(M.MM.LevelSheet.rows.ContainsKey("0_1"))
        {
            CreateSlot("0_1");
        }

        foreach (var levelData in M.PP.GetLevels())
        {
            CreateSlot(levelData.Key);
        }

        if(M.MM.LevelSheet.rows.ContainsKey("0_2"))
        {
            CreateSlot("0_2");
        }

        InitializeSelectableMap();

        populated = true;
    }

    private void InitializeSelectableMap()
    {
        // Spawns selectable slots and neighbour links for the created slots. When a slot exists
        // for the level before the current one, its intro button becomes the map's current slot.
        var selectableMap = GetComponentInChildren<SelectableMap>();

        _selectableSlotSpawner.SpawnSlots(_slots);
        _selectableSlotSpawner.AssignNeighbours(_slots);

        var scenePreviousSlot = GetSlotByLevel(M.PP.GetPreviousLevel(M.PP.GetCurrentLevel()));

        if(scenePreviousSlot != null)
        {
            selectableMap.currentSlot = scenePreviousSlot.introButton.GetComponent<SelectableSlot>();
        }
    }

    

    private void CreateSlot(string levelName)
    {
        var slot = Instantiate(slotPrefab, slotsParentTransform).GetComponent<ScenePreviewSlot>();      
        _slots.Add(slot);
        slot.Init(levelName);
    }

    public void SetScrollRectVelocity(float velocity)
    {
        // Only x carries the velocity; y is set to zero.
        _scrollRect.velocity = new Vector2(velocity, 0);
    }

    public override void Close()
    {
        // The miniature array is emptied before the base close, so the next open starts without
        // stale sprites.
        sceneMiniatures = new Sprite[0];
        base.Close();

        if (C.IF_LOAD_ASSETS_FROM_BUNDLES)
        {
            M.MM.UnloadLevelMiniaturesAssetBundle();
        }
    }

    private ScenePreviewSlot GetSlotByLevel(string levelName)
    {
        // Linear search by level name; returns null when no slot matches.
        foreach (var slot in _slots)
        {
            if(slot.LevelName == levelName)
            {
                return slot;
            }
        }

        return null;
    }
}
