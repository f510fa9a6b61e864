/*
 * Chooses one game object to point a hint arrow at and shows the arrow on a timer. Each frame,
 * Update ticks two self-clearing timers. When neither is pending and no arrow is visible, it takes
 * the hintable customer with the lowest satisfaction, provided that customer is at or below a
 * threshold. GetObjectToHint, GetOperativeTargetByPriority and GetFirstStepItemMaker then walk
 * from that customer's state and order back through recipe chains to the first step that can be
 * acted on. The chosen target is queued and shown when the pre-spawn timer fires. Event handlers
 * hide the arrow once its purpose is met, and each hide starts a cooldown before the next search.
 * The component also builds a recipe source graph when a gameplay timeline starts, and drives
 * autoplay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[Serializable]
public class HintManager : MonoBehaviour
{
    #region Class Members

    /// <summary>
    /// Maps a target's GameObject to its HintPoint. The first registration for a GameObject wins,
    /// and Init empties the map.
    /// </summary>
    private Dictionary<GameObject, HintPoint> hintPoints = new Dictionary<GameObject, HintPoint>();

    /// <summary>
    /// Start sorts this table by customerCount, largest first, and GetSatisfactionTreshold returns
    /// the first entry whose customerCount is below the current customer count.
    /// </summary>
    [SerializeField]
    public SatisfactionThreshold[] satisfactionThresholds;

    /// <summary>
    /// One row of the threshold table: a customer count paired with the satisfaction level at or
    /// below which hinting begins.
    /// </summary>
    [Serializable]
    public struct SatisfactionThreshold
    {
        public int customerCount;
        public float satisfactionValue;
    }

    [Serializable]
    private class Timer
    {
        public delegate void TimerExpiredAction();

        private float timer;
        private float alertTime;

        private TimerExpiredAction onTimerExpired;
        /// <summary>
        /// Keeps every added action so OnDestroy can unsubscribe each one individually.
        /// </summary>
        private List<TimerExpiredAction> delegates;

        public Timer(float alertTime, TimerExpiredAction action = null)
        {
            this.alertTime = alertTime;
            this.timer = 0;
            this.delegates = new List<TimerExpiredAction>();
            // A null action is ignored by AddAction, so a Timer built without one starts with no
            // actions.
            this.AddAction(action);
        }

        public void AddAction(TimerExpiredAction action)
        {
            if (action == null)
                return;

            onTimerExpired += action;
            delegates.Add(action);
        }

        /// <summary>
        /// A plain method rather than a Unity message, since Timer is not a MonoBehaviour;
        /// ClearTimer calls it. After it runs onTimerExpired is null, so later UpdateTimer calls
        /// fire nothing.
        /// </summary>
        public void OnDestroy()
        {
            foreach (var action in delegates)
            {
                onTimerExpired -= action;
            }
        }

        /// <summary>
        /// Returns true if timer expired.
        /// </summary>
        public bool UpdateTimer(float delta)
        {
            // With alertTime 0.5 and deltas 0.3 then 0.3, the first call leaves timer at 0.3 and
            // returns false; the second reaches 0.6 and fires.
            timer += delta;
            bool timerExpired = TimerExpired;

            // Actions run in the order they were added, and they fire on every call after expiry
            // for as long as any remain subscribed.
            if (timerExpired && onTimerExpired != null)
                onTimerExpired();

            return timerExpired;
        }

        public bool TimerExpired => timer >= alertTime;
    }

    /// <summary>
    /// A node of the recipe graph built by CreateReceiptTree: the maker, one of its recipes, the
    /// cooking time for cookers, and a source link to the receipt chosen to supply it.
    /// </summary>
    private class HintReceipt
    {
        public ItemMaker target;
        public ItemMaker.Recipe recipe;
        public float cookingTime;
        public ItemCooker cooker;
        public HintReceipt source;

        public override string ToString()
        {
            // Formats as maker(input, output). A missing input prints a space and a missing output
            // prints nothing.
            return target.name + "(" + (recipe.input != null ? recipe.input.name : " ") + ", " + (recipe.output != null ? recipe.output.name : "") + ")";
        }
    }

    /// <summary>
    /// Scores added to the priority that accumulates while a recipe chain is walked. Each step adds
    /// HINT_SCORE_STEP through GetPriority, continuing with a virtual input adds 100, a finished
    /// cooker adds 50, and cooker raw time is multiplied by HINT_SCORE_COOKER_TIME_SCALER.
    /// </summary>
    public static int HINT_SCORE_STEP = 1;
    public static int HINT_SCORE_VIRTUAL_CONTINUATION = 100;
    public static int HINT_SCORE_COOKER_DONE = 50;
    public static int HINT_SCORE_COOKER_TIME_SCALER = 1;

    /// <summary>
    /// Used by GetSatisfactionTreshold in place of the table lookup while autoplay is on.
    /// </summary>
    private const float SATISFACTION_THRESHOLD_IN_AUTOPLAY = 5f;

    /// <summary>
    /// Seconds HideHint waits before another hint search may run. FormerlySerializedAs keeps values
    /// that were saved under the old field name.
    /// </summary>
    [FormerlySerializedAs("hintTimeTreshold")] public float hintTimeCooldown = 0.5f;
    /// <summary>
    /// Seconds between choosing a target in Update and showing it.
    /// </summary>
    [SerializeField]
    private float hintSpawnDelay = 0.5f;
    /// <summary>
    /// Values saved by Autoplay before it zeroes both delays; AutoplayOff writes them back.
    /// </summary>
    private float _autoplayStoredCooldown;
    private float _autoplayStoredSpawnDelay;

    private bool _hintsEnabled = true;

    /// <summary>
    /// Each timer field is null while idle. The two expiry properties test for null rather than
    /// elapsed time, because each timer's own action clears its field when it fires.
    /// </summary>
    private Timer hintCooldown;          
    private Timer hintPreSpawnTimer;

    private bool HintCooldownExpired => hintCooldown == null;
    private bool HintPreSpawnTimerExpired => hintPreSpawnTimer == null;

    /// <summary>
    /// Set by GetFirstStepItemMaker when a compound item is being assembled. While true, the spawn
    /// delay and the hide cooldown are both 0. HideHint resets it.
    /// </summary>
    private bool compoundItemInAssembly;

    /// <summary>
    /// Refreshed from M.LM on every GetFirstStepItemMaker call. GetRestockingItemMaker reads
    /// _itemMakers, so it relies on that call having run first.
    /// </summary>
    private ItemCooker[] _itemCookers;
    private ItemMaker[] _itemMakers;
    private CheckoutRegister _checkoutRegister;
    /// <summary>
    /// Rebuilt for each hint search in Update. GetObjectToHint removes customers as it moves on to
    /// them so the same customer is not picked again.
    /// </summary>
    private List<Customer> _uncheckedCustomers;
    /// <summary>
    /// FIFO of chosen targets. Update enqueues one each time it starts the pre-spawn timer, and the
    /// parameterless ShowHint dequeues one when that timer fires.
    /// </summary>
    private Queue<HintRequestArguments> showHintRequests = new Queue<HintRequestArguments>();

    private void SetHintCooldown(float timeToWait)
    {        
        // Update runs no search while this timer is non-null, and ClearHintCooldown nulls it when
        // it expires.
        hintCooldown = new Timer(timeToWait);
        hintCooldown.AddAction(ClearHintCooldown);
    }

    private void SetHintPreSpawnTimerCooldown(float timeToWait)
    {        
        hintPreSpawnTimer = new Timer(timeToWait);
        // Order matters here: ShowHint runs before ClearHintPreSpawnTimer on the same expiry call.
        // Even with a delay of 0, the timer first fires on the next frame's UpdateTimer, because
        // Update ticks timers before it searches.
        hintPreSpawnTimer.AddAction(ShowHint);
        hintPreSpawnTimer.AddAction(ClearHintPreSpawnTimer);
    }

    private void ClearHintCooldown()
    {
        ClearTimer(ref hintCooldown);
    }

    private void ClearHintPreSpawnTimer()
    {
        ClearTimer(ref hintPreSpawnTimer);
    }

    /// <summary>
    /// Takes the field by ref so the caller's field itself becomes null, after every action has
    /// been unsubscribed.
    /// </summary>
    private void ClearTimer(ref Timer timer)
    {
        if (timer != null)
        {
            timer.OnDestroy();
            timer = null;
        }
    }

    /// <summary>
    /// A missing timer counts as expired. Update ignores the return value and relies on the timers'
    /// own actions.
    /// </summary>
    private bool UpdateTimer(Timer timer, float delta)
    {
        if (timer == null)
            return true;

        return timer.UpdateTimer(delta);
    }

    public GameObject hintPointerPrefab;
	public GameObject UIhintPointerPrefab;
	private bool _initialized = false;

    public bool Initialized => _initialized;

    private HintPointer _hintPointer;

    #endregion Class Members

    private void Start()
	{
        // Subscribes to M.EM events. Most handlers hide the hint when its target is dealt with,
        // and the rest build the receipt tree or drive autoplay.
        M.EM.OperativeTargetAdded += OnOperativeTargetAdded;
        M.EM.OrderComplete += OnOrderComplete;
        M.EM.OrderService += OnOrderService;
        M.EM.Checkout += OnCheckout;
        M.EM.CustomerTimeout += OnCustomerTimeout;
        // ItemWasted and ItemPicked are adapted through lambdas that drop the arguments the
        // handlers don't take.
        M.EM.ItemWasted += i =>
        {
            OnItemWasted();
        };
        M.EM.ItemPicked += (op, it) =>
        {
            OnItemAdded(op);
        };

        // For gameplay timelines the receipt tree is rebuilt first; OnTimelineStarted is
        // subscribed afterwards for the autoplay handling.
        M.EM.TimelineStarted += (LevelManager.TimelineType timelineType, Timeline timeline) =>
        {
            if (timelineType == LevelManager.TimelineType.Gameplay)
                CreateReceiptTree();
        };
        M.EM.TimelineStarted += OnTimelineStarted;

        M.EM.LevelComplete += OnLevelComplete;

        M.EM.PopupShow += OnPopupShow;

        M.EM.ContentLoaded += OnContentLoaded;

        M.EM.SimpleServiceComplete += OnSimpleServiceComplete;
        M.EM.OrderTargetSetDirty += OnOrderTargetSetDirty;

        SortCustomerSatisfactionThresholds();
    }

    private void SortCustomerSatisfactionThresholds()
    {
        // The comparison is reversed so larger customer counts come first, which is the order
        // GetSatisfactionTreshold's first-match scan depends on.
        Array.Sort(satisfactionThresholds, delegate (SatisfactionThreshold x, SatisfactionThreshold y)
        {
            return y.customerCount.CompareTo(x.customerCount);
        });
    }

    /// <summary>
    /// Must run before Update does any hinting. It creates the pointer from the prefab and adds a
    /// HintPointer if the prefab lacks one. It also empties hintPoints, so RegisterHintPoint calls
    /// made before Init are discarded, and it reads the stored show-hints preference.
    /// </summary>
    public void Init()
	{
        var hintPointerInstance = Instantiate(hintPointerPrefab);
        _hintPointer = hintPointerInstance.GetComponent<HintPointer>();

        if (_hintPointer == null)
        {
            _hintPointer = hintPointerInstance.AddComponent<HintPointer>();
        }
        HideHint();
	    hintPoints.Clear();
	    _hintsEnabled = M.PP.GetCurrentShowHints();

	    _initialized = true;
	}

    /// <summary>
    /// Gets the lowest satisfaction customer from the received list
    /// </summary>
    private Customer GetLowestSatisfactionCustomer(List<Customer> customers)
    {
        // A linear scan that skips null customers and those at or below 0 satisfaction. Because
        // the comparison is strict, ties keep the earlier customer. Returns null for an empty list
        // or when every customer is leaving.
        Customer lowestSatisfactionCustomer = null;
        foreach (Customer customer in customers)
        {
            if (customer != null && CheckIfLowestSatisfactionCustomer(customer, lowestSatisfactionCustomer) && !CustomerIsLeaving(customer))
            {
                lowestSatisfactionCustomer = customer;
            }
        }
        return lowestSatisfactionCustomer;
    }

    private bool CustomerIsLeaving(Customer customer)
    {
        return customer.satisfaction <= 0;
    }

    private bool CheckIfLowestSatisfactionCustomer(Customer customer, Customer lowestCustomer)
    {
        return lowestCustomer == null || customer.satisfaction < lowestCustomer.satisfaction;
    }

    private MonoBehaviour GetObjectToHint(Customer customer, out Customer blockingCustomer)
    {
        MonoBehaviour target = null;
        blockingCustomer = customer;        

        if (customer == null)
        {          
            return null;
        }

        Customer.Action action = customer.CurrentAction;
        switch (action)
        {
            case Customer.Action.Occupy:
            case Customer.Action.ProceedToCheckout:
                // A customer already standing at its order target needs nothing here, so the
                // search moves on to the lowest-satisfaction customer still unchecked.
                if (customer.currentTarget == customer.orderTarget)
                {
                    // Select from rest
                    var nextCustomer = GetLowestSatisfactionCustomer(_uncheckedCustomers);
                    if (nextCustomer == null)
                        return null;
                    _uncheckedCustomers.Remove(nextCustomer);
                    return GetObjectToHint(nextCustomer, out blockingCustomer);
                }
                
                
                // IF CUSTOMER ORDER KEY - WALK DIRECT TO OP THAT HAS KEY
                if (customer.key != null)
                {
                    int priority = 0;
                    bool topPriority = false;
                    ItemMaker im;
                    im = GetFirstStepItemMaker(customer.key, ref priority, ref topPriority);
                    if (im != null)
                    {
                        // The key maker is returned only when its KeySetter's variantSwitch
                        // reports a slot. Otherwise the first dirty keyed order point decides, and
                        // its cleaning step may itself be null.
                        KeySetter ks = im.GetComponent<KeySetter>();
                        if (ks.variantSwitch.GetSlot() != null)
                        {
                            return im;
                        }
                    }

                    foreach (OrderTarget ot in M.OM.orderPoints)
                    {
                        if (ot.key != null && ot.isDirty)
                        {
                            return GetFirstStepCleaningTarget(ot);
                        }
                    }
                }

                // GET CUSTOMER CHECKOUT TARGETS
                QueueTarget qt = customer.currentTarget.GetComponent<QueueTarget>();
                // Order targets that share this customer's queue target.
                List<OrderTarget> checkoutOrderTargets = M.OM.GetOrderTargetsByQueueTarget(qt);

                //GO THROUGH THOSE TARGETS TO SEE IF YOU SHOULD HINT FOR A DIRTY ORDER TARGET
                List<Customer> customersNearTarget = new List<Customer>();
                // A free, dirty target is hinted for cleaning straight away. An occupied target
                // contributes its customer. A free occupiable target contributes the customer of
                // its first occupant's Follower.
                foreach (OrderTarget checkoutOrderTarget in checkoutOrderTargets)
                {
                    if (checkoutOrderTarget.customer == null && checkoutOrderTarget.isDirty)
                    {
                        return GetFirstStepCleaningTarget(checkoutOrderTarget);
                    }

                    if (checkoutOrderTarget.customer != null) {
                        customersNearTarget.Add(checkoutOrderTarget.customer);
                    } else
                    {
                        OrderTargetOccupiable orderTargetOccupiable = checkoutOrderTarget.GetComponent<OrderTargetOccupiable>();
                        if (orderTargetOccupiable != null && orderTargetOccupiable.occupants.Count > 0)
                        {
                            Follower follower = orderTargetOccupiable.occupants[0].GetComponent<Follower>();
                            if (follower != null)
                                customersNearTarget.Add(follower.customer);
                        }
                    }

                }

                // Only while unchecked customers remain does the lowest-satisfaction customer near
                // these targets become the blocker that the search recurses on; otherwise target
                // stays null.
                if (_uncheckedCustomers.Count > 0)
                {
                    blockingCustomer = GetLowestSatisfactionCustomer(customersNearTarget);
                    _uncheckedCustomers.Remove(blockingCustomer);
                    target = GetObjectToHint(blockingCustomer, out blockingCustomer);
                }
                break;
            case Customer.Action.Order:
                // Hints only for an active order, choosing among its items in
                // GetOperativeTargetByPriority.
                if (blockingCustomer.order != null && blockingCustomer.order.Active)
                {
                    target = GetOperativeTargetByPriority(customer.order);
                }
                break;
            case Customer.Action.Checkout:
                // The register that Update cached from M.LM this frame.
                return _checkoutRegister;
            default:

                // For any other action, a cleaning step at any order point takes precedence;
                // otherwise the search moves to the next customer.
                MonoBehaviour targetToClean = null;
                //Check If There's ANY table to clean first.
                foreach (OrderTarget ot in M.OM.orderPoints)
                {
                    targetToClean = GetFirstStepCleaningTarget(ot);
                    if (targetToClean != null)
                    {
                        break;
                    }
                }
                if (targetToClean != null)
                {
                    return targetToClean;
                }

                var newCustomer = GetLowestSatisfactionCustomer(_uncheckedCustomers);
                if (newCustomer == null)
                    return null;
                _uncheckedCustomers.Remove(newCustomer);
                return GetObjectToHint(newCustomer, out blockingCustomer);
        }
        return target;
    }

    private MonoBehaviour GetFirstStepCleaningTarget(OrderTarget ot)
    {
        // Returns null when the target is clean or already being cleaned. It prefers the first
        // maker for the cleaning item, and falls back to the order target itself when no cleaning
        // item is needed or the main operative already holds one.
        if (!ot.isDirty || ot.isBeingCleaned)
        {
            return null;
        }

        int priority = 0;
        bool topPriority = false;
        ItemMaker cleanIM = null;

        if (ot.cleaningItem != null)
        {
            cleanIM = GetFirstStepItemMaker(ot.cleaningItem, ref priority, ref topPriority);
        }

        if (cleanIM != null)
        {
            return cleanIM;
        }
        Operative mainOperative = M.LM.GetMainOperative();
        if (ot.cleaningItem == null || mainOperative.HasInventoryItem(ot.cleaningItem))
            return ot;
        return null;
    }

    private float GetSatisfactionTreshold()
    {
        // Example with the table sorted as {5, 0.6}, {2, 0.3}: 6 customers return 0.6, 3 customers
        // return 0.3, and 2 customers match neither row and return 1.
        if (M.DM.autoplay) return SATISFACTION_THRESHOLD_IN_AUTOPLAY;
        int count = M.OM.customers.Count;
        for (int i = 0; i < satisfactionThresholds.Length; i++)
        {
            SatisfactionThreshold threshold = satisfactionThresholds[i];
            if (count > threshold.customerCount)
            {
                return threshold.satisfactionValue;
            }
        }
        return 1;
    }

    private bool CheckIfCustomerBelowSatisfactionThreshold(Customer customer)
    {
        // A null customer counts as not below the threshold, so Update stops when there is no
        // candidate.
        return customer != null && customer.satisfaction <= GetSatisfactionTreshold();
    }

    private void Update()
    {
        // Timers are ticked before any early return, so cooldowns keep running during tutorial
        // blocks and while hints are disabled or uninitialized.
        float deltaSec = Time.deltaTime;
        UpdateTimer(hintCooldown, deltaSec);
        UpdateTimer(hintPreSpawnTimer, deltaSec);
        // A tutorial block suspends hinting; under autoplay it is clicked through.
        if (M.IN.TutorialBlockActive)
        {
            if (M.DM.autoplay)
            {
                M.IN.ForceTutorialClick();
            }

            return;
        }

        if (!_initialized) return;

        if (_hintPointer == null) return;

        if (!_hintsEnabled)
        {
            if (_hintPointer.IsActive())
            {
                HideHint();
            }
            return;
        }
        // Re-read each frame so the cached register follows the one M.LM currently reports.
        if (_checkoutRegister != M.LM.CheckoutRegister)
        {
            _checkoutRegister = M.LM.CheckoutRegister;
        }

        // A new search runs only when no cooldown is pending, no target is waiting to spawn and no
        // arrow is shown.
        if (!HintCooldownExpired || !HintPreSpawnTimerExpired || _hintPointer.IsActive())
        {          
            return;
        }

        // A copy, so the removals made during the search leave the source collection untouched.
        _uncheckedCustomers = new List<Customer>(M.OM.GetHintableCustomers());

        Customer customerWithLowestSatisfaction = GetLowestSatisfactionCustomer(_uncheckedCustomers);
        if (!CheckIfCustomerBelowSatisfactionThreshold(customerWithLowestSatisfaction))
        {         
            return;
        }
        // Removing the starting customer keeps the recursion from picking it again.
        _uncheckedCustomers.Remove(customerWithLowestSatisfaction);
        Customer blockingCustomer = null;
        MonoBehaviour hintTarget = GetObjectToHint(customerWithLowestSatisfaction, out blockingCustomer);
        if (hintTarget != null)
        {
            // Only Buttons and objects with a Collider2D can be pointed at. For anything else this
            // frame ends without showing or hiding.
            if (!(hintTarget is Button) && hintTarget.GetComponent<Collider2D>() == null)
            {               
                return;
            }

            //Moved this code here to better filter hints that need to be hidden
            OperativeTarget ot = hintTarget.GetComponent<OperativeTarget>();
            Operative targetHintOperative = null;
            Operative mainOperative = null;
            if (ot != null)
            {
                targetHintOperative = M.LM.GetOperativeByRole(ot.operativeRole);
                mainOperative = M.LM.GetMainOperative();
            }
            // Skipped when the target's role operative or the main operative already has it
            // scheduled or is working on it. When the target has no OperativeTarget, both
            // operatives are null and the check passes.
            if (!CheckIfOperativeHasTargetScheduledOrWorkedOn(targetHintOperative, ot) && !CheckIfOperativeHasTargetScheduledOrWorkedOn(mainOperative, ot))
            {
                // Queuing the request and starting the timer together keeps one request per timer
                // firing.
                SetHintPreSpawnTimerCooldown(compoundItemInAssembly ? 0 : hintSpawnDelay);
                showHintRequests.Enqueue(new HintRequestArguments(hintTarget, blockingCustomer, true));
            }
        }
        else
        {
            HideHint();
        }
    }

    /// <summary>
    /// The pre-spawn timer's callback; it shows the oldest queued request.
    /// </summary>
    private void ShowHint()
    {
        HintRequestArguments showRequest = showHintRequests.Dequeue();
        ShowHint(showRequest.TargetToHint, showRequest.BlockingCustomer, showRequest.Show);
    }

    /// <summary>
    /// A snapshot of one hint request, queued between choosing a target and showing it.
    /// </summary>
    struct HintRequestArguments
    {
        public MonoBehaviour TargetToHint { get; private set; }
        public Customer BlockingCustomer { get; private set; }
        public bool Show { get; private set; }

        public HintRequestArguments(MonoBehaviour target, Customer customer, bool show)
        {
            TargetToHint = target;
            BlockingCustomer = customer;
            Show = show;
        }
    }

    private bool CheckIfOperativeHasTargetScheduledOrWorkedOn(Operative operative, OperativeTarget operativeTarget)
    {
        // False for a null operative, which lets hints for non-operative targets through.
        return operative != null && (operative.HasTargetInSchedule(operativeTarget) || operative.currentInteractiontarget == operativeTarget);
    }

    /// <summary>
    /// Hides the arrow and stops Update from hinting until Init runs again; does nothing when not
    /// initialized.
    /// </summary>
    public void Clear()
	{
	    if (_initialized)
	    {
	        HideHint();
	        _initialized = false;
	    }
	}

	/// <summary>
	/// Unlike ToggleHints, this does not save the preference.
	/// </summary>
	public void EnableHints()
	{
		_hintsEnabled = true;
	}

	public void DisableHints()
	{
		_hintsEnabled = false;
		HideHint();
	}

	/// <summary>
	/// Saves the preference but does not hide the arrow; Update hides it on the next frame when
	/// disabled.
	/// </summary>
	public void ToggleHints(bool value)
    {
	    _hintsEnabled = value;
	    M.PP.SetCurrentShowHints(value);
	}

    private bool RequireRestock(ItemMaker stockedIM)
    {
        Stocker stocker = stockedIM.GetComponent<Stocker>();
        // True only when a Stocker exists and its Count is not positive.
        return !(stocker == null) && !(stocker.Count > 0);
    }

    private ItemMaker GetRestockingItemMaker(ItemMaker stockedItemMaker)
    {
        // The stocked item is the Item component on the stocked maker. The result is the first
        // other maker in _itemMakers with a recipe that outputs it, or null.
        Item stockedItem = stockedItemMaker.GetComponent<Item>();
        for (int o = 0; o < _itemMakers.Length; o++)
        {
            
            if (_itemMakers[o] != stockedItemMaker)
            {                
                foreach (ItemMaker.Recipe recipe in _itemMakers[o].recipes)
                {                   
                    if (stockedItem == recipe.output)
                    {
                        return _itemMakers[o];
                    }
                }
            }
        }
        return null;
    }

    private ServicePoint GetServicePoint(Order order)
    {
        ServicePoint targetToHint = null;
        // Returns the ServicePoint on the customer's order target, but only if the operative for
        // its role can still schedule it; otherwise null.
        if (order.customer.orderTarget == null) {
            return null;            
        }
        ServicePoint itemServicePoint = order.customer.orderTarget.GetComponent<ServicePoint>();       

        if (itemServicePoint != null)
        {
            Operative operative = M.LM.GetOperativeByRole(itemServicePoint.operativeRole);
            if (CheckIfOperativeCanScheduleTargetServicePoint(operative, itemServicePoint))
            {
                targetToHint = itemServicePoint;
            }
        }

        return targetToHint;
    }

    private bool CheckIfOperativeHasAWorkingServicePointNode(Operative operative, ServicePoint servicePoint) {
        // True when the operative stands on the service point's node and the point is working.
        return operative.Current == servicePoint.node && servicePoint.IsWorking;
    }

    private bool CheckIfOperativeCanScheduleTargetServicePoint(Operative operative, ServicePoint servicePoint) {        
        // Schedulable only when not already in the operative's schedule and the operative is not
        // standing on the point's node while it works.
        return !operative.HasTargetInSchedule(servicePoint) && !CheckIfOperativeHasAWorkingServicePointNode(operative, servicePoint);        
    }

    bool CheckIfOperativeHasVirtualItemAndWontUseIt<T>(Operative operative, OperativeTarget target, T recipe) where T : ItemMaker.Recipe
    {
        return operative.virtualItem == recipe.input && !operative.IsGonnaUseItemElsewhere(recipe.input, target);
    }

    bool CheckIfOperativeIsGettingItemAndWontUseIt<T>(Operative operative, OperativeTarget target, T recipe) where T : ItemMaker.Recipe
    {
        return operative.IsGettingItem(recipe.input) && !operative.IsGonnaUseItemElsewhere(recipe.input, target);
    }

    bool CheckIfRecipeInputIsViableToContinue<T>(Operative operative, OperativeTarget target, T recipe) where T : ItemMaker.Recipe
    {
        // True when the input is not needed at another target and the operative either holds it as
        // its virtual item or is fetching it.
        bool itemIsNotNeededElsewhere = !operative.IsGonnaUseItemElsewhere(recipe.input, target);
        bool operativeHasVirtual = operative.virtualItem == recipe.input;
        bool operativeIsGandingItem = operative.IsGettingItem(recipe.input);
        return itemIsNotNeededElsewhere && (operativeHasVirtual || operativeIsGandingItem);
    }

    private ItemMaker GetFirstStepItemMaker(Item item, ref int priority, ref bool topPriority, int allowedQuantityInInventory = 1)
    {
        ItemMaker.Recipe recipeItem = null;
        ItemMaker targetToHint = null;
        ItemMaker[] possibleTargets = M.LM.GetItemMakersForItem(item);
        ItemCooker[] itemCookers = M.LM.GetItemCookersForItem(item);
        _itemCookers = M.LM.itemCookers.ToArray();
        _itemMakers = M.LM.itemMakers.ToArray();
        ItemMaker itemMaker = null;

        // An item with no maker and no cooker returns null; services are silent and anything else
        // is logged.
        if (possibleTargets.Length == 0 && itemCookers.Length == 0)
        {
            if(item.type == Item.Type.Service)
                return null;
            M.DM.LogError("Ordered item " + item.name + " has no ItemMaker");
            return null;
        }
        float cookTime = 0;
        ItemCooker cooker = null;
        if (itemCookers.Length > 0)
        {            
            // Only the first cooker is considered. A cooker that is neither Idle nor Done returns
            // null, since its result isn't ready.
            cooker = itemCookers[0];
            itemMaker = cooker;

            Item currentCookedItem = cooker.GetCookedItem();
            if (cooker.currentSate != ItemCooker.State.Idle && cooker.currentSate != ItemCooker.State.Done)
            {
                return null;
            }
            // When the cooker already holds this item, a recipe with no input is made so the chain
            // ends at the cooker.
            if (currentCookedItem != null && currentCookedItem == item)
            {
                recipeItem = new ItemMaker.Recipe {input = null, output = item};
            }
            else
            {
                recipeItem = cooker.cookerRecipes.Find(r => r.output == item);
            }

            if (recipeItem == cooker.CurrentCookerRecipe)
            {
                return null;
            }

            // A finished cooker is hinted directly so its item gets collected, and it adds 50 to
            // the priority.
            if (cooker.currentSate == ItemCooker.State.Done)
            {               
                priority += HINT_SCORE_COOKER_DONE;
                return cooker;
            }
            cookTime = cooker.rawTime;            
        }
        else
        {
            // With several makers, the last one that has a stocker is chosen. If none has one,
            // itemMaker stays null, no recipe is found and the method returns null.
            if (possibleTargets.Length > 1)
            {
                foreach (ItemMaker possibleTarget in possibleTargets)
                {
                    if (possibleTarget.stocker != null)
                    {
                        itemMaker = possibleTarget;
                    }
                }
            }
            else
            {
                itemMaker = possibleTargets[0];
            }

            if (itemMaker != null)
            {
                recipeItem = itemMaker.recipes.Find(r => r.output == item);
            }
        }

        if (recipeItem != null)
        {
            OperativeTarget itemMakerOperativeTarget = itemMaker.operativeTarget;
            Operative otOperative = null;//if currentInteractiontarget is null, we're not using an operative target for the recipe
            if (itemMakerOperativeTarget != null)
            {
                otOperative = M.LM.GetOperativeByRole(itemMakerOperativeTarget.operativeRole);
            }
            Operative mainOperative = M.LM.GetMainOperative();

            // Falls back to the main operative when no role-specific operative exists.
            if (otOperative == null)
                otOperative = mainOperative;

            if (recipeItem.input != null && recipeItem.input.type == Item.Type.Virtual)
            {
                // Continuing an assembly whose virtual input is already held or being fetched
                // outranks other steps: it adds 100 and sets topPriority.
                if (CheckIfRecipeInputIsViableToContinue(otOperative, itemMakerOperativeTarget, recipeItem) || CheckIfRecipeInputIsViableToContinue(mainOperative, itemMakerOperativeTarget, recipeItem))
                {
                    priority += HINT_SCORE_VIRTUAL_CONTINUATION;
                    topPriority = true;

                    //Workaround: We need to make sure the hint duration is extended wayyy too long if the compound item is in assembly.
                    compoundItemInAssembly = (recipeItem.output.type == Item.Type.Virtual);
                }                
            }
            else if (recipeItem.output != null && recipeItem.output.type == Item.Type.Virtual)
            {
                if (CheckIfRecipeInputIsViableToContinue(otOperative, itemMakerOperativeTarget, recipeItem) || CheckIfRecipeInputIsViableToContinue(mainOperative, itemMakerOperativeTarget, recipeItem))
                {
                    //Workaround: We need to make sure the hint duration is extended wayyy too long if the compound item is in assembly.
                    compoundItemInAssembly = true;
                }
            }

            // allowedQuantityInInventory comes from the order's count. If an order asks for 2 of
            // an item and the operative holds 1, the check fails and the search continues.
            bool operativeHasItemOnHands = otOperative.GetItemCount(recipeItem.output) >= allowedQuantityInInventory;
            bool mainOperativeHasItemOnHands = mainOperative.GetItemCount(recipeItem.output) >= allowedQuantityInInventory;
            bool operativeHasOutputVirtualItem = otOperative.virtualItem == recipeItem.output;
            bool isOperativeGettingtheItem = otOperative.IsGettingItem(recipeItem.output);
            bool canPlaceRecipeItemOnOrder = M.OM.orderPoints.Exists(_op => _op.key == item);

            // When the output is held, being fetched or can already go on an order, no step is
            // needed. topPriority then only reflects whether either operative is already at this
            // maker.
            if (operativeHasItemOnHands || mainOperativeHasItemOnHands || operativeHasOutputVirtualItem || isOperativeGettingtheItem || canPlaceRecipeItemOnOrder)
            {
                topPriority = itemMakerOperativeTarget == otOperative.currentInteractiontarget || itemMakerOperativeTarget == mainOperative.currentInteractiontarget;
                return null;
            }
            bool canPutInputItemInOperativeInventory = recipeItem.input == null || otOperative.HasInventoryItem(recipeItem.input);
            bool doesOpeativeHasVirtualInput = otOperative.virtualItem == recipeItem.input;
            bool isOperativeGettingInputItem = otOperative.IsGettingItem(recipeItem.input);
            // The input is available, so this maker is the step, unless it is a stocker that first
            // needs restocking.
            if (canPutInputItemInOperativeInventory || doesOpeativeHasVirtualInput || isOperativeGettingInputItem)
            {                
                ItemMaker restockingItemMaker = null;
                if (RequireRestock(itemMaker))
                {
                    Item stockedItem = itemMaker.GetComponent<Item>();

                    // When the stocker itself is the item, hint the other maker that produces it,
                    // then the first step for that recipe's input. Otherwise recurse for the
                    // stocked item and keep that maker only if it isn't already scheduled.
                    if (stockedItem == item)
                    {
                        itemMaker = GetRestockingItemMaker(itemMaker);
                        if (itemMaker != null)
                        {
                            ItemMaker.Recipe recipeItem2 = itemMaker.recipes.Find(r => r.output == item);
                            if (recipeItem2.input != null)
                            {
                                itemMaker = GetFirstStepItemMaker(recipeItem2.input, ref priority, ref topPriority);
                            }
                        }
                    }
                    else 
                    {
                        restockingItemMaker = GetFirstStepItemMaker(stockedItem, ref priority, ref topPriority);
                        if (restockingItemMaker != null
                            && !otOperative.HasTargetInSchedule(restockingItemMaker.GetComponent<OperativeTarget>()))
                        {
                            itemMaker = restockingItemMaker;
                        }
                        else
                            return null;
                    }
                }

                // An idle cooker whose recipe takes a virtual input returns null.
                if (itemMaker == cooker && cooker != null && cooker.currentSate == ItemCooker.State.Idle && recipeItem.input != null && recipeItem.input.type == Item.Type.Virtual)
                {
                    return null;
                }
                
                if (itemMaker != null) {
                    priority += GetPriority(itemMaker.name, ref topPriority);
                }

                return itemMaker;
            }
            
            // The input is not available, so this step scores 1 plus whole seconds of cook time
            // (3.7 counts as 3), and the search recurses on the input. For example, if X needs Y
            // and maker B makes Y with no input, B is returned with priority 2.
            priority += GetPriority(itemMaker.name, ref topPriority);
            priority += ((int)cookTime * HINT_SCORE_COOKER_TIME_SCALER);

            targetToHint = GetFirstStepItemMaker(recipeItem.input, ref priority, ref topPriority);
        }

        return targetToHint;
    }

    public OperativeTarget GetOperativeTarget(Order order, Item item, ref int priority, ref bool topPriority)
    {
        OperativeTarget targetToHint = null;        

        // Counting the item in the order sets how many copies must be held for the item to count
        // as in hand.
        int count = 0;
        foreach (var orderItem in order.items)
        {
            if (orderItem == item)
                count++;
        }
        ItemMaker firstStepItemMaker = GetFirstStepItemMaker(item, ref priority, ref topPriority, count);
        if (firstStepItemMaker != null)
        {           
            ItemCooker cooker = firstStepItemMaker.GetComponent<ItemCooker>();
            // A cooker that is still working returns null.
            if (cooker != null
                && (cooker.currentSate != ItemCooker.State.Idle
                    && cooker.currentSate != ItemCooker.State.Done))
            {                
                return null;
            }           

            targetToHint = firstStepItemMaker.GetComponent<OperativeTarget>();
        }
        else
        {
            // With no step to take, the order is servable when it has no items or when the main
            // operative holds enough of every non-service item; then its service point is the
            // target.
            bool canServe = order.items.Count == 0;
            foreach (var itemInOrder in order.items)
            {
                canServe = true;
                Operative mainOperative = M.LM.GetMainOperative();
                if (mainOperative == null || mainOperative.GetItemCount(itemInOrder) < order.GetItemCount(itemInOrder))
                {
                    if (itemInOrder.type != Item.Type.Service)
                    {
                        canServe = false;
                        break;
                    }
                }
            }
            if (canServe)
            {
                                
                ServicePoint servicePoint = GetServicePoint(order);

                if (servicePoint != null)
                {
                    targetToHint = servicePoint;
                }
            }
        }

        return targetToHint;
    }

    private MonoBehaviour GetOperativeTargetByPriority(Order o)
    {
        OperativeTarget targetToHint = null;
        Button buttonTarget = null;
        int priority = -1;
        bool topPriority = false;

        List<Item> orderItems = new List<Item>();
        if (o.customer.orderTarget != null)
        {
            orderItems = o.customer.orderTarget.GetOrderItems();
        }
        else if (o.customer.currentTarget != null)
        {
            orderItems = o.customer.currentTarget.GetOrderItems();
        }

        if (orderItems.Count == 0) {
            return o.customer.orderTarget;
        }

        for (int i = 0; i < orderItems.Count; i++)
        {
            bool topstep = false;
            int priority2 = 0;
            OperativeTarget otS = GetOperativeTarget(o, orderItems[i], ref priority2, ref topstep);

            Operative targetOP = null;
            if (otS != null)
            {
                targetOP = M.LM.GetOperativeByRole(otS.operativeRole);            
            }
            if(targetOP == null)
                targetOP = M.LM.GetMainOperative();

            // A full inventory blocks a needed step. The hint then points at the order target of
            // an active order that uses a held item, or else at the inventory slot button so the
            // item can be freed.
            if (targetOP.InventoryCount >= targetOP.InventorySize && priority2 > 0)
            {
                Item foundItem;
                buttonTarget = GetInventoryButtonToFree(orderItems, targetOP, out foundItem);               

                Order activeOrder = M.OM.FindActiveOrderContainingItem(foundItem);
                if (activeOrder != null)
                    return activeOrder.customer.orderTarget;
                
                if (buttonTarget != null)
                {
                    return buttonTarget;
                }
            }

            if (!topPriority || topstep)
            {
                if (topstep && !topPriority)
                {
                    topPriority = topstep;
                    targetToHint = otS;
                    priority = priority2;
                }
                else if (priority2 > priority)
                {
                    priority = priority2;
                    targetToHint = otS;
                }
            }
        }

        if (buttonTarget != null)
            return buttonTarget;

        return targetToHint;
    }

    private Button GetInventoryButtonToFree(List<Item> orderItems, Operative operative, out Item foundItem)
    {
        Button buttonTarget = null;
        // Takes the first held item the order doesn't need. Its 0-based inventory index becomes
        // the 1-based slot name, so index 0 looks up Slot_01.
        foundItem = operative.GetFirstInventoryItemNotInList(orderItems);
        int itemIndex = operative.GetItemIndexInInventory(foundItem);
        if (itemIndex >= 0)
        {
            GameObject view = GameObject.Find("Slot_0" + (itemIndex + 1).ToString());
            if(view != null)
                buttonTarget = view.GetComponent<Button>();
        }
        return buttonTarget;
    }

    private int GetPriority(string otName, ref bool topPriority)
    {        
        // Sets topPriority when the target's name is not among the visited target names; the score
        // itself is always HINT_SCORE_STEP.
        topPriority = topPriority || !M.PP.GetVisitedOperativeTargetNames().Contains(otName);

        return HINT_SCORE_STEP;
    }

    private OperativeTarget GetTargetToClean(out Item cleaningI)
    {
        // Returns the service point of the first cleanable, dirty order target and outputs its
        // cleaning item; null when there is none.
        cleaningI = null;
        OrderTarget[] orderPoints = FindObjectsOfType<OrderTarget>();

        foreach (OrderTarget orderTarget in orderPoints)
        {
            if (orderTarget.cleanable && orderTarget.isDirty)
            {
                cleaningI = orderTarget.cleaningItem;
                return orderTarget.servicePoint;
            }
        }
        return null;
    }

    private void OnOperativeTargetAdded(OperativeTarget ot, Operative o)
    {
        //Get if target is the currently hinted one
        if(_hintPointer.currentHintTarget != null && _hintPointer.currentHintTarget.gameObject == ot.gameObject)
        {
            HideHint();
        }
    }

    private void OnOrderComplete(Order o, bool s)
    {
        // The hinted customer's order is done.
        if (o.customer == _hintPointer.customer)
        {
            HideHint();
        }
    }  

    private void OnOrderService(Operative op, Order o, List<Item> items)
    {
        // The hinted customer's order has been served.
        if (o.customer == _hintPointer.customer)
        {
            HideHint();
        }
    }

    private void OnCheckout(PathWalker pw, CheckoutRegister cr)
    {
        // The hinted register has been used for checkout.
        if (_hintPointer.currentHintTarget == cr)
        {
            HideHint();
        }
    }

    private void OnCustomerTimeout(OrderTarget ot, Customer c)
    {
        // Hides the hint when a register hint is shown and the timed-out target is in the
        // register's line.
        if (_hintPointer.currentHintTarget == _checkoutRegister && _checkoutRegister.IsCheckoutLine(ot))
        {
            HideHint();
        }
    }

    public void OnItemWasted()
    {
        // Hides the hint when the hinted object carries an ItemView.
        if (_hintPointer.currentHintTarget != null && _hintPointer.currentHintTarget.GetComponent<ItemView>() != null)
        {
            HideHint();
        }
    }

    public void OnItemAdded(Operative op)
    {
        // A full inventory makes the current hint moot.
        if (op.InventoryCount >=  op.InventorySize)
        {
            HideHint();
        }

    }

    public void OnSimpleServiceComplete(Customer c, OrderTargetSimple ots, bool b)
    {
        // The hinted customer's simple service is done.
        if (c == _hintPointer.customer)
        {
            HideHint();
        }
    }

    public void OnOrderTargetSetDirty(OrderTarget ot, bool dirty)
    {
        // Hides the hint when the hinted target has just been cleaned.
        if(_hintPointer != null && _hintPointer.currentHintTarget == ot.GetComponent<OperativeTarget>() && !dirty)
        {
            HideHint();
        }
    }

    /// <summary>
    /// itemSources maps each output item to the receipt chosen to produce it; receipts holds every
    /// recipe found in the scene.
    /// </summary>
    private Dictionary<Item, HintReceipt> itemSources;
    private List<HintReceipt> receipts;

    public void CreateReceiptTree()
    {
        // Rebuilt from scratch on each gameplay timeline start, in three passes: collect receipts,
        // pick one producer per output, then link stockers to their restocking source.
        if (itemSources == null)
            itemSources = new Dictionary<Item, HintReceipt>();
        else
            itemSources.Clear();

        if (receipts == null) 
            receipts = new List<HintReceipt>();
        else
            receipts.Clear();

        ItemMaker[] itemMakers;
        // An ItemCooker is assignable to ItemMaker (GetFirstStepItemMaker relies on this), so
        // cookers also appear in this pass with their plain recipes.
        itemMakers = FindObjectsOfType<ItemMaker>();

        ItemCooker[] itemCookers;
        itemCookers = FindObjectsOfType<ItemCooker>();

        foreach (ItemMaker itemMaker in itemMakers)
        {
            if (itemMaker != null)
            {
                foreach (ItemMaker.Recipe recipe in itemMaker.recipes)
                {
                    HintReceipt receipt = new HintReceipt
                    {
                        target = itemMaker,
                        recipe = recipe
                    };
                    receipts.Add(receipt);
                }
            }
        }

        foreach (ItemCooker itemCooker in itemCookers)
        {
            if (itemCooker != null)
            {
                foreach (ItemCooker.CookerRecipe recipe in itemCooker.cookerRecipes)
                {
                    HintReceipt receipt = new HintReceipt
                    {
                        target = itemCooker,
                        recipe = recipe,
                        cookingTime = itemCooker.doneTime,
                        cooker = itemCooker
                    };
                    receipts.Add(receipt);
                }
            }
        }

        // The first receipt for an output is registered. On a clash with a cooker, the non-cooker
        // receipt takes the entry and points at the cooker's receipt. On a clash between
        // non-cookers, the one on a Stocker takes the entry and points at the other.
        foreach (HintReceipt receipt in receipts)
        {
            Item key = receipt.recipe.output;
            if (itemSources.ContainsKey(key))
            {
                HintReceipt source = itemSources[key];
                if (source.cooker != null || receipt.cooker != null)
                {
                    HintReceipt target = null;
                    HintReceipt assembly = null;
                    if (source.cooker != null && receipt.cooker != null)
                    {
                        // Two cookers for the same output only produce a warning, and the first
                        // stays registered.
                        M.DM.LogWarning("Remove one of concurent cooking recipes " + receipt + " <-> " + source);
                    }
                    else
                    {
                        if (source.cooker != null)
                        {
                            assembly = source;
                            target = receipt;
                        }
                        if (receipt.cooker != null)
                        {
                            assembly = receipt;
                            target = source;
                        }

                        if (target != null)
                        {
                            // A target that already has a source keeps it, and a warning is
                            // logged.
                            if (target.source != null)
                            {
                                M.DM.LogWarning("Remove one of concurent cooking recipes " + assembly + " <-> " + target.source);
                            }
                            else
                            {
                                target.source = assembly;
                                itemSources[key] = target;
                            }
                        }
                    }
                }
                else
                {
                    HintReceipt fromReceipt = null;
                    HintReceipt toReceipt = null;
                    if (receipt.target.GetComponent<Stocker>() != null)
                    {
                        fromReceipt = receipt;
                        toReceipt = source;
                    }
                    if (source.target.GetComponent<Stocker>() != null)
                    {
                        // Two stocker producers for the same output are logged and skipped.
                        if (fromReceipt != null || toReceipt != null)
                        {
                            M.DM.LogWarning("Concurent cooking recipes(hint fixates on one of them) " + receipt + " <-> " + source.source);
                            continue;
                        }
                        else
                        {
                            fromReceipt = source;
                            toReceipt = receipt;
                        }
                    }

                    // Neither side is a stocker, so the first registration stays.
                    if (fromReceipt == null || toReceipt == null)
                    {
                        M.DM.LogWarning("Remove one of concurent recipes " + receipt + " <-> " + source);
                    }
                    else
                    {
                        fromReceipt.source = toReceipt;
                        itemSources[key] = fromReceipt;
                    }
                }

            }
            else
            {
                itemSources.Add(key, receipt);
            }
        }

        //temporary hack to ensure restocking works - add stocking machines to item sourcing and hint for restocking
        foreach (HintReceipt receipt in receipts)
        {
            // A stocker receipt with no source is linked to the producer of the Item on the
            // stocker. An error is logged when nothing produces it.
            Stocker stocker = receipt.target.GetComponent<Stocker>();
            if (stocker != null && receipt.source == null)
            {
                Item key = stocker.GetComponent<Item>();
                if (!itemSources.ContainsKey(key))
                {
                    M.DM.LogError("There is no way to restock " + key.name);
                    continue;
                }
                receipt.source = itemSources[key];
            }
        }
    }

    public void OnTimelineStarted(LevelManager.TimelineType timelineType, Timeline timeline)
    {
        // Under autoplay, non-gameplay timelines are skipped after a one-second Invoke by method
        // name.
        if (M.DM.autoplay && timelineType != LevelManager.TimelineType.Gameplay)
        {
            M.DM.Log("ON TIMELINE STARTED " + timelineType.ToString());
            Invoke("AutoplaySkipTimeline", 1f);
        }
    }

    public void AutoplaySkipTimeline()
    {
        // Checked again because autoplay may be switched off during that second.
        if (M.DM.autoplay)
            M.LM.SkipCurrentTimeline(true, true);
    }

    /// <summary>
    /// Invoked by name from OnPopupShow.
    /// </summary>
    public void AutoplayLoadCurrentLevel()
    {        
        M.MM.PlayCurrentLevel();
    }

    void OnLevelComplete(string obj, bool firstComplete, bool[] coinsArray)
    {
    }

    public void OnPopupShow(Popup popup)
    {
        // Under autoplay, the summary popup is closed and the current level reloads one second
        // later.
        if (M.DM.autoplay && popup == M.UI.summaryPopup)
        {
            popup.Close();
            Invoke("AutoplayLoadCurrentLevel", 1f);
        }
    }

    public void OnContentLoaded(MainManager.ContentType type, MainManager.ContentType spurceType, string level)
    {
        // When non-gameplay content loads under autoplay, the current level is started with its
        // Summary timeline. _autoplayLevel stops this from repeating for the same level.
        if (!M.DM.autoplay) return;

        if (type != MainManager.ContentType.GamePlay)
        {
            if(M.PP.GetCurrentLevel() == _autoplayLevel)
                return;
            _autoplayLevel = M.PP.GetCurrentLevel();
            M.MM.PlayLevel(_autoplayLevel, LevelManager.TimelineType.Summary);
        }
    }

    private string _autoplayLevel = "";

    public void Autoplay()
    {
        // Only non-zero delays are stored, so a second call doesn't overwrite them with 0. If
        // Autoplay runs twice from 0.5, the stored cooldown stays 0.5 and AutoplayOff restores it.
        _autoplayLevel = "";
        if (hintTimeCooldown != 0)
        {
            _autoplayStoredCooldown = hintTimeCooldown;
            // Clearing the timers lets a new search start immediately under the zero delays.
            ClearHintCooldown();
            ClearHintPreSpawnTimer();
        }
        if (hintSpawnDelay != 0)
        {
            _autoplayStoredSpawnDelay = hintSpawnDelay;
        }
        hintTimeCooldown = 0;
        hintSpawnDelay = 0;
        // Outside gameplay, this only starts the current level.
        if (M.MM.GetContentType != MainManager.ContentType.GamePlay)
        {
            M.MM.PlayCurrentLevel();
            return;
        }

        //Skip the timelines in the gameplay if both the summary and the tutorial are not playing.
        if (M.LM.currentTimelineType - 1 != LevelManager.TimelineType.Summary && M.LM.currentTimelineType != LevelManager.TimelineType.None)
        {
            M.LM.SkipCurrentTimeline(true, true); //Always skip to complete and OutroTimeline
        }

        // No timeline and a visible summary popup mean the level has ended, so it is replayed.
        if (M.LM.currentTimelineType == LevelManager.TimelineType.None && M.UI.summaryPopup.gameObject.activeSelf)
        {
            M.MM.PlayCurrentLevel();
            return;
        }

        //Make sure the hint manager is initialized.
        if (!_initialized) return;
        _hintPointer.Autoplay();
    }

    public void AutoplayOff()
    {
        // Stored values are 0 if Autoplay never saw non-zero delays.
        hintTimeCooldown = _autoplayStoredCooldown;
        hintSpawnDelay = _autoplayStoredSpawnDelay;
    }

    private void ShowHint(MonoBehaviour ot, Customer cust, bool show)
    {
        _hintPointer.DisplayHint(ot, cust, show);
    }

    private void HideHint()
    {
        // Does nothing unless the arrow is visible. Each real hide starts the cooldown, which is 0
        // while a compound item is in assembly, and then clears that flag.
        if (_hintPointer != null && _hintPointer.IsActive())
        {
            _hintPointer.Hide();
            SetHintCooldown(compoundItemInAssembly ? 0 : hintTimeCooldown);
            compoundItemInAssembly = false;
        }
    }

    public void RegisterHintPoint(GameObject target, HintPoint hintPoint)
    {
        // The first registration for a target wins, and later ones are ignored.
        if (!hintPoints.ContainsKey(target))
        {
            hintPoints.Add(target, hintPoint);
        }
    }

    public HintPoint GetHintPoint(MonoBehaviour target)
    {
        // Looks the target up by its GameObject; returns null when it was never registered.
        GameObject go = target.gameObject;
        if (hintPoints.ContainsKey(go))
        {
            return hintPoints[go];
        }

        return null;
    }
}
