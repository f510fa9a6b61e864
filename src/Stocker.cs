using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Contains ingredient counter, which an operative can increase or decrease.
/// When taken or reduced its value is simultaneously reduced.
/// </summary>
public class Stocker : MonoBehaviour
{
    /// <summary>
    /// initial ingredient value
    /// </summary>
    [SerializeField]
    private int _initialCount = 3;

    /// <summary>
    /// max ingredient value
    /// </summary>
    [SerializeField]
    private int _maxCount = 5;

    /// <summary>
    /// value by which the ingredient will increase when operative tries to increase it
    /// </summary>
    public int incrementValue = 1;

    /// <summary>
    /// true - flying ingredients will be as many as increment value, false - fixed amount of flying ingredients
    /// </summary>
    public bool flyingItemsCountDependentOnIncrement = true;

    /// <summary>
    /// delay between two flying items spawn
    /// </summary>
    public float flyingItemDelay = 0.1f;

    /// <summary>
    /// current counter value
    /// </summary>
    private int _count;

    /// <summary>
    /// used as current ingredient value display
    /// </summary>
    private int _displayedCount;

    /// <summary>
    /// If true - the stocker will always be rendered, even with 0 count (if the sprite is assigned)
    /// </summary>
    public bool visibleWhenEmpty = true;

    /// <summary>
    /// Condition under which the stocker restocks itself automatically
    /// </summary>
    public AutoRestockType autoRestockType = AutoRestockType.None;

    /// <summary>
    /// Numer of seconds before restocking
    /// </summary>
    public float autoRestockDelay = 0;

    /// <summary>
    /// Timer used for restocking. Equals to 0 after purchase.
    /// </summary>
    private float _autoRestockTimer = 0;

    /// <summary>
    /// Renderer to toggle on empty
    /// </summary>
    public MeshRenderer meshRenderer;

    /// <summary>
    /// true - ingredient value display is made as series of images
    /// </summary>
    private bool _counterShowsImages = false;

    /// <summary>
    /// true once the stocker has been readied by Init
    /// </summary>
    private bool _initialized = false;

    /// <summary>
    /// counter displaying the current ingredient value
    /// </summary>
    private StockerCounter _counter;

    /// <summary>
    /// sprite representing current ingredient value
    /// </summary>
    private SpriteRenderer _spriteRenderer;

    /// <summary>
    /// list of items assigned to this object. It supports multiple and dynamically assigned items.
    /// </summary>
    private List<Item> _items;

    /// <summary>
    /// target point on this stocker that operative transitions to, after being sent to retrieve it.
    /// </summary>
    private OperativeTarget _operativeTarget;

    /// <summary>
    /// operative that belongs to this interactive object (if any)
    /// </summary>
    private Operative _operative;

    /// <summary>
    /// contains item makers, which can use this stocker to create food.
    /// </summary>
    private ItemMaker _itemMaker;

    /// <summary>
    /// Read-only. Gets the current ingredient value.
    /// </summary>
    public int Count
    {
        get
        {
            return _count;
        }
    }

    /// <summary>
    /// Read-only. Gets the current value displayed in the stocker.
    /// </summary>
    public int DisplayedCount
    {
        get
        {
            return _displayedCount;
        }
    }

    /// <summary>
    /// Read-only. Returns maximum ingredient amount, which can fit in this stocker.
    /// </summary>
    public int MaxCount
    {
        get
        {
            return _maxCount;
        }
    }

    private void Start()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _counter = GetComponentInChildren<StockerCounter>();
        _itemMaker = GetComponent<ItemMaker>();
        _items = GetItemsToRestock();
        _operativeTarget = GetComponent<OperativeTarget>();

        // Start clamps _initialCount into the range 0.._maxCount so Init can copy it straight into
        // _count. For example, an initial count of 7 with a max of 5 becomes 5. Init relies on
        // this, and on the components cached above, so Start must run before Init.
        if (_initialCount < 0)
        {
            M.DM.Log("Initial count for stocker: " + gameObject.name + " must be greater than 0");
            _initialCount = 0;
        }
        else if (_initialCount > _maxCount)
        {
            M.DM.Log("Initial count for stocker: " + gameObject.name
                + " must be smaller than max count");
            _initialCount = _maxCount;
        }
    }

    /// <summary>
    /// Readies the component
    /// </summary>
    public void Init()
    {
        // Update does nothing until this flag is set, so auto-restock only begins after Init.
        _initialized = true;
        _count = _initialCount;
        if (_counter != null)
        {
            _counterShowsImages = _counter.IfShowsImages();
            // When the counter draws its value as images, the stocker's own sprite stays off.
            // RefreshDisplay keeps it off as well.
            if (_counterShowsImages && _spriteRenderer != null) _spriteRenderer.enabled = false;
            _counter.Init();
        }
        // The display starts at the real count, so the first refresh does not step up from an old
        // value.
        _displayedCount = _count;
        RefreshDisplay();
    }

    /// <summary>
    /// Retrieves a list of items that this stocker contains
    /// </summary>
    /// <returns>Returns a list of items in this stocker</returns>
    private List<Item> GetItemsToRestock()
    {
        List<Item> result = new List<Item>();
        if (_itemMaker != null)
        {
            foreach (ItemMaker.Recipe recipe in _itemMaker.recipes)
            {
                Item resultItem = recipe.output;
                // Several recipes may share one output item; each item is listed once.
                if (!result.Contains(resultItem))
                {
                    result.Add(resultItem);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Increases the ingredient value
    /// </summary>
    public void Increment()
    {
        // Adds incrementValue and caps the result at _maxCount. For example, count 4 plus
        // increment 3 with max 5 gives 5. This resets the restock timer so the next auto-restock
        // waits a full delay. The display is not refreshed here; Update calls RefreshDisplay right
        // after.
        _count += incrementValue;
        _autoRestockTimer = 0;

        if (_count > _maxCount) _count = _maxCount;
        _displayedCount = _count;

        M.EM.OnStockerRestocked(this);
    }

    /// <summary>
    /// Decreases the ingredient value
    /// </summary>
    public void Decrement()
    {
        // Unlike SetCounter, this does not clamp at zero, so call it only while Count is above
        // zero.
        _count -= 1;
        _displayedCount = _count;
        _autoRestockTimer = 0;
        RefreshDisplay();

        M.EM.OnStockerDecrement(this);
    }

    /// <summary>
    /// Sets given ingredient value
    /// </summary>
    /// <param name="i">new ingredient value</param>
    public void SetCounter(int i)
    {
        // Clamps the value to 0.._maxCount. For example, -2 becomes 0, and 9 with max 5 becomes 5.
        _count = i;
        if (_count > _maxCount) _count = _maxCount;
        if (_count < 0) _count = 0;
        _displayedCount = _count;
        RefreshDisplay();
    }

    /// <summary>
    /// Updates the way stocker is displayed
    /// </summary>
    public void RefreshDisplay()
    {
        if (_spriteRenderer != null)
        {
            // The sprite shows when the stocker is non-empty or visibleWhenEmpty is set, but never
            // while the counter uses images.
            _spriteRenderer.enabled = (visibleWhenEmpty || _count > 0) && !_counterShowsImages;
        }

        if (meshRenderer != null)
        {
            meshRenderer.enabled = visibleWhenEmpty || _count > 0;
        }

        if (_counter != null)
        {
            // The displayed value climbs at most one step per call toward _count and never steps
            // down here. Callers that lower the count set _displayedCount directly.
            if (_displayedCount < _count) _displayedCount++;
            _counter.Refresh(_displayedCount);
        }
    }

    /// <summary>
    /// Updates amount of ingredient amounth displayed
    /// </summary>
    /// <param name="increment">amount to increase displayed value by</param>
    public void RefreshDisplay(int increment)
    {
        RefreshDisplay();
    }

    /// <summary>
    /// Checks if the stocker needs to be refilled (before next delivery)
    /// </summary>
    private void Update()
    {
        // Don't do anything if not initialized or the game is not running
        if (!_initialized || !M.GM.IsActive)
        {
            return;
        }

        // Deciding if we should advance the restock timer
        bool shouldIncreaseTimer = false;
        switch (autoRestockType)
        {
            case AutoRestockType.None:
                shouldIncreaseTimer = false;
                break;
            case AutoRestockType.WhenNotFull:
                shouldIncreaseTimer = Count < MaxCount;
                break;
            case AutoRestockType.WhenEmpty:
                shouldIncreaseTimer = Count == 0;
                break;
            case AutoRestockType.WhenEmptyAndNotInTray:
                // Restock also waits while the main operative holds any item made from this
                // stocker.
                shouldIncreaseTimer = Count == 0 && !M.LM.GetMainOperative().HasItemFromList(_items);
                break;
            case AutoRestockType.WhenEmptyAndNotInTrayAndNeverDelivered:
                shouldIncreaseTimer = Count == 0 && !M.LM.GetMainOperative().HasItemFromList(_items);
                foreach (Item item in _items)
                {
                    // If any of this stocker's items is in deliveredItems, the timer stops
                    // advancing.
                    shouldIncreaseTimer &= !M.OM.deliveredItems.Contains(item);
                }
                break;
        }

        // Make sure we have a operative to restock
        if (_operative == null)
        {
            // The operative is looked up lazily and cached. While none with the matching role
            // exists, the lookup is retried every frame and nothing restocks. This needs an
            // OperativeTarget on the same GameObject.
            _operative = M.LM.GetOperativeByRole(_operativeTarget.OperativeRole);
        }
        if (_operative == null)
        {
            return;
        }

        // Advancing the timer
        if (shouldIncreaseTimer && _operative.currentInteractiontarget != _operativeTarget)
        {
            // Increment resets the timer to 0 and deltaTime is then added. With a delay of 2 s,
            // restocks come about 2 s apart while the condition holds. With a delay of 0, one
            // restock happens every frame.
            if (_autoRestockTimer >= autoRestockDelay)
            {
                Increment();
                RefreshDisplay();
            }
            _autoRestockTimer += Time.deltaTime;
        }
    }

    public enum AutoRestockType
    {
        None,
        WhenNotFull,
        WhenEmpty,
        WhenEmptyAndNotInTray,
        WhenEmptyAndNotInTrayAndNeverDelivered
    }
}
