/*
 * Acts as a central hub of C# events for gameplay, menu and application happenings: code elsewhere
 * calls a public On... method, which invokes the matching delegate with its arguments, so every
 * subscriber runs synchronously in subscription order before the call returns. Init attaches a
 * logging lambda to most of these events. Each lambda turns its arguments into strings and passes
 * them to one of three private helpers, which differ only in the DebugManager.LogType they hand to
 * M.DM.SaveLogFile. Raising an event before anything has subscribed throws NullReferenceException,
 * because every raiser except OnTimelineEventStarted invokes its delegate without a null check.
 */
using UnityEngine; using System; using Rewired; using System.Collections; using System.Collections.Generic;

/// <summary>
/// All events here are instance members except UISkinChanged, which is static. Subscribers must
/// therefore attach to the same EventManager instance that the raisers are called on; a handler
/// added to another instance never runs.
/// </summary>
public class EventManager : MonoBehaviour {

#region Bonus Actions
    /// <summary>
    /// This is a public delegate field, not an event. Any code can replace its whole invocation
    /// list with =, which drops the logger Init adds, or invoke it directly without going through
    /// OnBonusEarned.
    /// </summary>
    public Action<GameplayManager.BonusType, int> BonusEarned;
    /// <summary>
    /// Invokes BonusEarned with both arguments unchanged. If no delegate is assigned, the call
    /// throws NullReferenceException.
    /// </summary>
    public void OnBonusEarned(GameplayManager.BonusType bt, int seriesSize) {
        BonusEarned(bt, seriesSize);
    }

    #endregion

    #region GAMEPLAY

    /// <summary>
    /// The event keyword lets outside code only use += and -=, so only this class can invoke it.
    /// Outside code raises it through OnItemPicked.
    /// </summary>
    public event Action<Operative, Item> ItemPicked;
    /// <summary>
    /// Runs each ItemPicked subscriber in order. An exception in one handler skips the later
    /// handlers and propagates back to the caller of OnItemPicked.
    /// </summary>
    public void OnItemPicked(Operative o, Item it) { ItemPicked(o, it); }

    public event Action InventoryFull;
    /// <summary>
    /// Carries no arguments, so subscribers learn only that the inventory filled, not whose
    /// inventory it was.
    /// </summary>
    public void OnInventoryFull() { InventoryFull(); }

    public event Action<OperativeTarget, Operative> OperativeTargetAdded;
    public void OnOperativeTargetAdded(OperativeTarget ot, Operative o) { OperativeTargetAdded(ot, o); }

    public event Action<Order, bool> OrderComplete;
    /// <summary>
    /// The bool is forwarded unchanged. Init's handler writes it with ToString as "True" or
    /// "False", next to the order's customer.
    /// </summary>
    public void OnOrderComplete(Order o, bool s) { OrderComplete(o, s); }

    public event Action<Customer, OrderTargetSimple, bool> SimpleServiceComplete;
    public void OnSimpleServiceComplete(Customer c, OrderTargetSimple ots, bool s) { SimpleServiceComplete(c, ots, s); }

    public event Action<int> ScoreAdded;
    public void OnScoreAdded(int score) { ScoreAdded(score); }

    public event Action<Customer> CustomerPaid;
    public void OnCustomerPaid(Customer c) { CustomerPaid(c); }

    public event Action<TimelineEvent> TimelineEventStarted;
    /// <summary>
    /// The only raiser in this class that checks for a null delegate, so calling it with no
    /// subscribers does nothing instead of throwing.
    /// </summary>
    public void OnTimelineEventStarted (TimelineEvent te) {
        if (TimelineEventStarted != null) {
            TimelineEventStarted(te);

        }
    }

    public event Action<Stocker> StockerRestocked;
    public void OnStockerRestocked (Stocker st) {
        StockerRestocked(st);
    }

    public event Action<Stocker> StockerDecrement;
    public void OnStockerDecrement (Stocker st) {
        StockerDecrement(st);

    }

    public event Action<ProgressPoint> ProgressPointComplete;
    public void OnProgressPointComplete (ProgressPoint pp) {
        ProgressPointComplete(pp);
    }

    public event Action<ProgressPoint> ProgressPointValueChange;
    public void OnProgressPointValueChange (ProgressPoint pp) {
        ProgressPointValueChange(pp);
    }

    /// <summary>
    /// Raised separately from PathWalkerReachedTarget further down. Each has its own subscribers
    /// and log line, so a listener on one does not hear the other.
    /// </summary>
    public event Action<ClickableActor, PathTarget> ClickableActorReachedTarget;
    public void OnClickableActorReachedTarget (ClickableActor ca, PathTarget pt) {
        ClickableActorReachedTarget(ca, pt);
    }

    public event Action<ItemCooker, ItemCooker.State, ItemCooker.CookerRecipe> CookerChangeState;
    /// <summary>
    /// r may be null here; Init's handler copes with that. c must not be null, because the handler
    /// reads its name without a guard.
    /// </summary>
    public void OnCookerChangeState (ItemCooker c, ItemCooker.State s, ItemCooker.CookerRecipe r) {
        CookerChangeState(c, s, r);
    }

    public event Action<Item, bool> CompoundIgredientAdded;
    public void OnCompoundIgredientAdded (Item i, bool first) {
        CompoundIgredientAdded(i, first);
    }

    public event Action<Actor, Spine.TrackEntry> AnimationStarted;
    public event Action<Actor, Spine.TrackEntry> AnimationEnded;
    /// <summary>
    /// Init adds no handler to this event, so OnAnimationMissing throws NullReferenceException
    /// unless some other code has subscribed first.
    /// </summary>
    public event Action<Actor, string> AnimationMissing;

    public void OnAnimationStarted (Actor actor, Spine.TrackEntry trackEntry) {
        AnimationStarted(actor, trackEntry);
    }

    /// <summary>
    /// Init's handler reads trackEntry.Animation.Name, so a TrackEntry whose Animation is null
    /// makes that handler throw inside this call.
    /// </summary>
    public void OnAnimationEnded (Actor actor, Spine.TrackEntry trackEntry) {
        AnimationEnded(actor, trackEntry);
    }

    public void OnAnimationMissing (Actor actor, string animationName) {
        AnimationMissing(actor, animationName);
    }

    public event Action<LevelManager.TimelineType, Timeline> TimelineStarted;
    public void OnTimelineStarted (LevelManager.TimelineType tlt, Timeline tl) {
        TimelineStarted(tlt, tl);
    }

    public event Action<LevelManager.TimelineType, Timeline, bool> TimelineFinished;
    /// <summary>
    /// lastStepSkipped is passed through unchanged. Init's handler logs it after the timeline type
    /// and the value C.GetID gives for tl.
    /// </summary>
    public void OnTimelineFinished (LevelManager.TimelineType tlt, Timeline tl, bool lastStepSkipped) {
        TimelineFinished(tlt, tl, lastStepSkipped);
    }

    public event Action<LevelManager.TimelineType, Timeline, int> TimelineSkipped;
    /// <summary>
    /// currentStepNumber reaches the log as decimal text. For example, 4 is written as "4" after
    /// the type and timeline ID.
    /// </summary>
    public void OnTimelineSkipped(LevelManager.TimelineType tlt, Timeline tl, int currentStepNumber) {
        TimelineSkipped(tlt, tl, currentStepNumber);
    }

    /// <summary>
    /// These raisers call events that are declared below them. That is valid because members can be
    /// used before their declaration within a class.
    /// </summary>
    public void OnOrderService (Operative op, Order o, List<Item> items) {
        OrderService(op, o, items);
    }
    /// <summary>
    /// Init's handler iterates c.order.items, so the customer's order and its item list must
    /// already be set when this is raised.
    /// </summary>
    public void OnCustomerOrder (Customer c) {
        CustomerOrder(c);
    }
    public void OnCustomerCheckout (Customer c) {
        CustomerCheckout(c);
    }
    /// <summary>
    /// Init gives no handler to Checkout or CustomerTimeout. This raiser and OnCustomerTimeout
    /// therefore throw NullReferenceException unless other code has subscribed.
    /// </summary>
    public void OnCheckout (PathWalker walker, CheckoutRegister checkoutRegister) {
        Checkout(walker, checkoutRegister);
    }
    public void OnCustomerTimeout (OrderTarget ot, Customer c) {
        CustomerTimeout(ot, c);
    }


    public event Action<Customer> CustomerOrder;
    public event Action<Customer> CustomerCheckout;
    public event Action<PathWalker, CheckoutRegister> Checkout;
    public event Action<OrderTarget, Customer> CustomerTimeout;
    public event Action<Operative, Order, List<Item>> OrderService;
    /// <summary>
    /// state and lastStepNumber are plain ints passed straight through. Init logs all four values
    /// in the order level, timeline type, state, last step.
    /// </summary>
    public event Action<string, LevelManager.TimelineType, int, int> CutsceneWatched;
    public void OnCutsceneWatched (string levelName, LevelManager.TimelineType timelineType, int state, int lastStepNumber) {
        CutsceneWatched(levelName, timelineType,state, lastStepNumber);
    }


    public event Action<SideObjective, int, int> SideObjectiveProgress;
    public void OnSideObjectiveProgress (SideObjective so, int currentProgress, int targetProgress) {
        SideObjectiveProgress(so, currentProgress, targetProgress);
    }

    public event Action<SideObjective, bool> SideObjectiveComplete;
    public void OnSideObjectiveComplete (SideObjective so, bool success) {
        SideObjectiveComplete(so, success);
    }

    public event Action<string> DiamondEarned;
    public void OnDiamondEarned (string levelName) {
        DiamondEarned(levelName);
    }

    public event Action<string, bool, bool[]> LevelComplete;
    /// <summary>
    /// diamondsArray is passed to every subscriber as the same array reference. A subscriber that
    /// changes an element changes what later subscribers and the caller see.
    /// </summary>
    public void OnLevelComplete (string levelID, bool firstComplete, bool[] diamondsArray) {
        LevelComplete(levelID, firstComplete, diamondsArray);
    }

    public event Action<string> LevelFailed;
    public void OnLevelFailed(string levelID) {
        LevelFailed(levelID);
    }


    public event Action<string> LevelStarted;
    public void OnLevelStarted(string levelID) {
        LevelStarted(levelID);
    }

    public event Action<string> LevelFinished;
    public void OnLevelFinished(string levelID) {
        LevelFinished(levelID);
    }

    public event Action<Item> ItemWasted;
    public void OnItemWasted(Item it) {
        ItemWasted(it);
    }

    public event Action<HiddenObject> HiddenObjectFound;
    public void OnHiddenObjectFound (HiddenObject ho) {
        HiddenObjectFound(ho);
    }

    /// <summary>
    /// Carries the interaction type with a count; Init's handler logs both as text, e.g. (type, 5)
    /// logs the enum name and "5".
    /// </summary>
    public event Action<OperativeTarget.InteractionType, int> InteractionSeries;
    public void OnInteractionSeries (OperativeTarget.InteractionType  type, int count) {
        InteractionSeries(type, count);
    }
    public event Action<Stageable, int> StageableChanged;
    /// <summary>
    /// stageIndex is forwarded as given. Init logs it next to the Stageable's name with ToString.
    /// </summary>
    public void OnStageableChanged (Stageable s, int stageIndex) {
        StageableChanged(s, stageIndex);
    }
    public event Action<string> CritterFound;
    public void OnCritterFound (string levelName) {
        CritterFound(levelName);
    }
    public event Action CritterShowed;
    public void OnCritterShowed () {
        CritterShowed();
    }
    public event Action<Operative> OperativeIdle;
    public void OnOperativeIdle (Operative o) {
        OperativeIdle(o);
    }
    /// <summary>
    /// hearts is passed as an int with no range check here, so subscribers see whatever value the
    /// caller supplies.
    /// </summary>
    public event Action<Customer, int> CustomerHeartsChange;
    public void OnCustomerHeartsChange (Customer cust, int hearts) {
        CustomerHeartsChange(cust, hearts);
    }

    public event Action<PathWalker, PathTarget> PathWalkerReachedTarget;
    public void OnPathWalkerReachedTarget (PathWalker pw,  PathTarget pt) {
        PathWalkerReachedTarget(pw, pt);
    }

    public event Action<OrderTarget, bool> OrderTargetSetDirty;
    public void OnOrderTargetSetDirty (OrderTarget ot, bool isDirty) {
        OrderTargetSetDirty(ot, isDirty);
    }

    /// <summary>
    /// starsCount is forwarded unchanged. Init's handler logs it under the label "Star nr".
    /// </summary>
    public event Action<int> StarReached;
    public void OnStarReached (int starsCount) {
        StarReached(starsCount);
    }

    public event Action MLTransitionAnimationEnded;
    public void OnMLTransitionAnimationEnded () {
        MLTransitionAnimationEnded();
    }

    /// <summary>
    /// The second argument tells subscribers whether this purchase completed the set. It is logged
    /// as "True" or "False".
    /// </summary>
    public event Action<Collectible, bool> CollectiblePurchased;
    public void OnCollectiblePurchased (Collectible collectible, bool allCollectiblesPurchased) {
        CollectiblePurchased(collectible, allCollectiblesPurchased);
    }

    public event Action<string> CollectibleUnlocked;
    public void OnCollectibleUnlocked (string collectibleName) {
        CollectibleUnlocked(collectibleName);
    }

    /// <summary>
    /// Passes both the spawning OrderTargetVariantSwitch and the new OrderTarget. Init's handler
    /// reads both names, so neither may be null.
    /// </summary>
    public event Action<OrderTargetVariantSwitch, OrderTarget> OrderTargetSpawned;
    public void OnOrderTargetSpawned (OrderTargetVariantSwitch factory, OrderTarget orderTarget) {
        OrderTargetSpawned(factory, orderTarget);
    }

    public event Action<ServicePoint> ServicePointDespawned;
    public void OnServicePointDespawned (ServicePoint servicePoint) {
        ServicePointDespawned(servicePoint);
    }


    #endregion

    #region ROOT
    public event Action<Root.Button> ButtonClick;
    /// <summary>
    /// The raiser's name differs from the event's name, ButtonClick, so search for both when
    /// tracing click handling.
    /// </summary>
    public void OnButtonClicked(Root.Button btn) {
        ButtonClick(btn);
    }

    public event Action<Popup> PopupShow;
    public void OnPopupShow (Popup popup) {
        PopupShow(popup);
    }

    public event Action<Popup> PopupHide;
    public void OnPopupHide (Popup popup) {
        PopupHide(popup);
    }

    /// <summary>
    /// Static, so its invocation list belongs to the class and is shared by every instance. Init
    /// adds no handler here, so OnUISkinChanged throws NullReferenceException when nothing else has
    /// subscribed.
    /// </summary>
    public static event Action UISkinChanged;
    public static void OnUISkinChanged() { UISkinChanged(); }

    public event Action<string, DownloadManager.DownloadType, string, bool> DownloadPopupClosed;
    /// <summary>
    /// Init's handler converts the DownloadType with ToString and writes the two strings exactly as
    /// given, followed by the canceled flag.
    /// </summary>
    public void OnDownloadPopupClosed (string popupType, DownloadManager.DownloadType packageName, string connectionType, bool canceled) {
        DownloadPopupClosed(popupType, packageName ,connectionType, canceled);
    }

    public event Action<string> UITutorialSequenceFinished;
    public void OnUITutorialSequenceFinished (string sequenceID) {
        UITutorialSequenceFinished(sequenceID);
    }

    public event Action<string, LevelManager.TimelineType, string> CutsceneWatchedFirstTime;
    public void OnCutsceneWatchedFirstTime (string levelName, LevelManager.TimelineType timelineType, string levelType) {
        CutsceneWatchedFirstTime(levelName, timelineType, levelType);
    }

    public event Action ApplicationStarted;
    public void OnApplicationStarted () {
        ApplicationStarted();
    }

    public event Action<MainManager.ContentType, MainManager.ContentType, string> ContentLoaded;
    /// <summary>
    /// Both enum arguments have the same type, so argument order matters: subscribers receive the
    /// loaded content type first and the source content type second.
    /// </summary>
    public void OnContentLoaded (MainManager.ContentType type, MainManager.ContentType sourceContentType, string levelID) {
        ContentLoaded(type, sourceContentType, levelID);
    }

    public event Action<Menu, MainManager.ContentType> MenuShown;
    public void OnMenuShown (Menu menu, MainManager.ContentType contentType) {
        MenuShown(menu, contentType);
    }

    public event Action MenuTransitionEnded;
    public void OnMenuTransitionEnded () {
        MenuTransitionEnded();
    }

    public event Action<MenuBackground, MainManager.ContentType, MainManager.ContentType> MenuBackgroundShown;
    /// <summary>
    /// contentType comes before sourceContent, the same order OnContentLoaded uses for its two
    /// ContentType values.
    /// </summary>
    public void OnMenuBackgroundShown (MenuBackground background, MainManager.ContentType contentType, MainManager.ContentType sourceContent) {
        MenuBackgroundShown(background, contentType, sourceContent);
    }

    public event Action<LocationMarker> LocationMarkerStateShown;
    public void OnLocationMarkerStateShown (LocationMarker marker) {
        LocationMarkerStateShown(marker);
    }

    public event Action<C.SupportedLanguages, C.SupportedLanguages> LanguageChanged;
    /// <summary>
    /// Arguments come old language first, then new, and Init logs them in that order under "Old /
    /// New".
    /// </summary>
    public void OnLanguageChanged (C.SupportedLanguages oldLanguage, C.SupportedLanguages newLanguage) {
        LanguageChanged(oldLanguage, newLanguage);
    }

    public event Action HowToPlayClicked;
    public void OnHowToPlayClicked () {
        HowToPlayClicked();
    }

    public event Action LanguageSpritesLoaded;
    public void OnLanguageSpritesLoaded () {
        LanguageSpritesLoaded();
    }
    #endregion



    public event Action<bool> TutorialFinished;
    public void OnTutorialFinished (bool skipped) {
        TutorialFinished(skipped);
    }

    public event Action<Achievement> AchievementUnlocked;
    public void OnAchievementUnlocked (Achievement achievement) {
        AchievementUnlocked(achievement);
    }
    public event Action<string> StoryAchievementUnlocked;
    public void OnStoryAchievementUnlocked (string title) {
        StoryAchievementUnlocked(title);
    }

    public event Action PaywallCanceled;
    public void OnPaywallCanceled () {
        PaywallCanceled();
    }

    public event Action<string, LevelManager.TimelineType> ScenePlayedFromPreviewPopup;
    public void OnScenePlayedFromPreviewPopup (string levelName, LevelManager.TimelineType timelineType) {
        ScenePlayedFromPreviewPopup(levelName, timelineType);
    }

    public event Action<bool> CreditsStarted;
    /// <summary>
    /// Init's handler ignores onGameEnd and logs only that credits started. Other subscribers still
    /// receive the flag.
    /// </summary>
    public void OnCreditsStarted (bool onGameEnd) {
        CreditsStarted(onGameEnd);
    }

    public event Action CreditsFinished;
    public void OnCreditsFinished () {
        CreditsFinished();
    }

    public event Action<string> PlayerProfileSelected;
    public void OnPlayerProfileSelected (string profileName) {
        PlayerProfileSelected(profileName);
    }

        #region SETUP

    /// <summary>
    /// Subscribes one anonymous logging lambda to each event it covers. The lambdas are never
    /// stored, so -= cannot remove them. Calling Init a second time adds a second set, and every
    /// covered event is then logged twice.
    /// </summary>
    public void Init () {
        ItemPicked += (Operative o, Item it) => {
            LogGameplayEvent("Operative picked item.", "Operative / item", o.name, it.name);
        };
        OperativeTargetAdded += (OperativeTarget ot, Operative o) => {
            LogGameplayEvent("Operative target added to operative.", "Operative target / operative", ot.name, o.name);
        };
        OrderComplete += (Order o, bool s) => {
            // o.customer must not be null, because both its name and the value C.GetID returns for
            // it are read without a guard.
            LogGameplayEvent("Order complete.", "Customer / Customer ID / Success?", o.customer.name, C.GetID(o.customer), s.ToString());
        };

        AnimationEnded += (Actor a, Spine.TrackEntry te) => {
            LogDefaultEvent("Actor ended playing animation:.", "Actor / Animation", a.name, te.Animation.Name);
        };

        CritterFound += (string levelName) => {
            LogGameplayEvent("Critter found", "Level", levelName);
        };
        StarReached += (int i) => {
            LogGameplayEvent("Star reached.", "Star nr", i.ToString());
        };

        OrderService += (Operative op, Order o, List<Item> items) => {
            // Builds a space-separated list with a trailing space: items named Tea and Cake give
            // "Tea Cake ", and an empty list gives "". A null list throws in the foreach.
            string itemsString = "";
            foreach (Item it in items) {
                itemsString += it.name + " ";
            }
            LogGameplayEvent("Order service.", "Operative / Customer / Customer ID / Served items", op.name, o.customer.name, C.GetID(o.customer), itemsString);
        };

        // Added with += to the public BonusEarned field, so any later assignment with = to that
        // field discards this logger.
        BonusEarned += (GameplayManager.BonusType bt, int seriesSize) => {
            LogGameplayEvent("Earned bonus.", "Bonus type / Series Size", bt.ToString(), seriesSize.ToString());
        };

        StockerRestocked += (Stocker st) => {
            // st.Count is read when the handler runs, so the log shows the count at the moment
            // OnStockerRestocked is called.
            LogGameplayEvent("Stocker restocked.", "Stocker / Count", st.name, st.Count.ToString());
        };

        ProgressPointComplete += (ProgressPoint pp) => {
            LogGameplayEvent("Progress point complete.", "Progress Point", pp.name);
        };

        ProgressPointValueChange += (ProgressPoint pp) => {
            // progressBar.value is read at log time, so the logged value is whatever the bar holds
            // when the event is raised, not a value carried by the event.
            LogGameplayEvent("Progress point value change.", "Progress Point / Value", pp.name, pp.progressBar.value.ToString());
        };

        ClickableActorReachedTarget += (ClickableActor ca, PathTarget pt) => {
            LogGameplayEvent("Clickable actor reached target.", "Actor / Target", ca.name, pt.name);
        };

        CustomerPaid += (Customer c) => {
            LogGameplayEvent("Customer paid.", "Customer / Customer ID", c.name, C.GetID(c));
        };

        // The third argument is the same bool array the raiser received. The label calls it a
        // coins array, and the values are logged one per element.
        LevelComplete += (string s, bool b, bool[] coinsArray) => {
            string coinsString = "";
            // Concatenates each element's ToString with a trailing space, so {true, false, true}
            // becomes "True False True ". A null array throws here.
            for (int i = 0; i < coinsArray.Length; i++) {
                coinsString += coinsArray[i].ToString() + " ";
            }
            LogRootEvent("Level complete.", "Level name / First complete / Coins Array", s, b.ToString(), coinsString);
        };

        ScoreAdded += (int i) => {
            LogGameplayEvent("Score added.", "Score amount", i.ToString());
        };
        CustomerOrder += (Customer c) => {
            string itemsString = "";
            // Reads the items from the customer's current order, not from an argument, so the log
            // reflects the order as it stands at raise time.
            foreach (Item it in c.order.items) {
                itemsString += it.name + " ";
            }
            LogGameplayEvent("Customer ordered.", "Customer / Customer ID / Items", c.name, C.GetID(c), itemsString);
        };

        CustomerCheckout += (Customer c) => {
            LogGameplayEvent("Customer checked out.", "Customer / Customer ID", c.name, C.GetID(c));
        };

        TimelineStarted += (LevelManager.TimelineType tlt, Timeline tl) => {
            LogRootEvent("Timeline started.", "Timeline type/ TimelineID", tlt.ToString(), C.GetID(tl));
        };

        TimelineFinished += (LevelManager.TimelineType tlt, Timeline tl, bool lastStepSkipped) => {
            LogRootEvent("Timeline finished.", "Timeline type/ TimelineID/ Last step skipped", tlt.ToString(), C.GetID(tl), lastStepSkipped.ToString());
        };

        TimelineSkipped += (LevelManager.TimelineType tlt, Timeline tl, int currentStepNumber) => {
            LogRootEvent("Timeline skipped.", "Timeline type/ TimelineID / Step Number", tlt.ToString(), C.GetID(tl), currentStepNumber.ToString());
        };

        CritterShowed += () => {
            LogGameplayEvent("Critter showed");
        };

        CookerChangeState += (ItemCooker c, ItemCooker.State s, ItemCooker.CookerRecipe r) => {
            // Falls back to the literal text "null" when the recipe or its input is missing, so a
            // state change without a recipe still produces a log line instead of throwing.
            string inputName = r != null && r.input != null ? r.input.name : "null";
            string outputName = r != null && r.output != null ? r.output.name : "null";
            LogGameplayEvent("Cooker changed state.", "Cooker / State / Input item / Output item", c.name, s.ToString(), inputName, outputName);
        };

        CompoundIgredientAdded += (Item i, bool first) => {
            // Logs i.ToString() instead of i.name, unlike most handlers here, so the text written
            // depends on Item's ToString.
            LogGameplayEvent("Compound ingredient added.", "Item / New compound started?", i.ToString(), first.ToString());
        };

        ContentLoaded += (MainManager.ContentType type, MainManager.ContentType sourceContentType, string levelID) => {
            LogRootEvent("Content loaded.", "Content Type / Source Content Type / Level ID", type.ToString(), sourceContentType.ToString(), levelID);
        };

        AnimationStarted += (Actor actor, Spine.TrackEntry trackEntry) => {
            // Logs the actor's name, the value from C.GetID(actor), and the animation name. The
            // AnimationEnded logger above writes only the name and animation.
            LogDefaultEvent("Actor started playing animation.", "Actor / Actor ID / Animation", actor.name, C.GetID(actor), trackEntry.Animation.Name);
        };

        ButtonClick += (Root.Button btn) => {
            LogRootEvent("Button clicked", "Button", btn.name);
        };

        PopupShow += (Popup popup) => {
            LogRootEvent("Popup show.", "Popup", popup.name);
        };

        PopupHide += (Popup popup) => {
            LogRootEvent("Popup hide.", "Popup", popup.name);
        };

        TimelineEventStarted += (TimelineEvent te) => {
            // te.GetType() returns the runtime subclass, so the log names the concrete
            // TimelineEvent type with its namespace rather than the declared base type.
            LogRootEvent("Timeline event started.", "Timeline Event Type / Timeline Event ID", te.GetType().ToString(), C.GetID(te));
        };

        SideObjectiveProgress += (SideObjective so, int current, int target) => {
            // Logs only current and target, e.g. (so, 2, 5) writes "2" and "5". The SideObjective
            // itself is not written.
            LogGameplayEvent("Side objective progress changed.", "Current / Target", current.ToString(), target.ToString());
        };

        SideObjectiveComplete += (SideObjective so, bool success) => {
            LogGameplayEvent("Side objective complete.", "Success", success.ToString());
        };

        SimpleServiceComplete += (Customer c, OrderTargetSimple ots, bool success) => {
            // Only the success flag is logged. The customer and the OrderTargetSimple are received
            // but not written.
            LogGameplayEvent("Simple service complete.", "Success", success.ToString());
        };

        ItemWasted += (Item it) => {
            LogGameplayEvent("Item wasted.", "Item", it.ToString());
        };
        HiddenObjectFound += (HiddenObject ho) => {
            LogGameplayEvent("Hidden object found.", "Object", ho.ToString());
        };

        StockerDecrement += (Stocker s) => {
            LogGameplayEvent("Stocker decrement:", "Stocker", s.ToString());
        };

        InteractionSeries += (OperativeTarget.InteractionType type, int count) => {
            LogGameplayEvent("Interation Series", "Interaction Type / Count", type.ToString(), count.ToString());
        };

        StageableChanged += (Stageable s, int stageIndex) => {
            LogGameplayEvent("Stageable changed stage:", "Stageable / Stage inex", s.name, stageIndex.ToString());
        };

        OperativeIdle += (Operative o) => {
            LogGameplayEvent("Operative Idle:", "Operative", o.name);
        };
        CustomerHeartsChange += (Customer cust, int hearts) => {
            LogGameplayEvent("Customer hearts changed: ", "Customer / hearts", cust.name, hearts.ToString());
        };
        PathWalkerReachedTarget += (PathWalker pw, PathTarget pt) => {
            LogGameplayEvent("Path Walker reached target: ", "Path Walker / Path Target", pw.name, pt.name);
        };
        OrderTargetSetDirty += (OrderTarget ot, bool isDirty) => {
            LogGameplayEvent("OrderTarget set dirty", "Order Target / is Dirty", ot.name, isDirty.ToString());
        };

        DiamondEarned += (string levelName) => {
            LogGameplayEvent("Diamond earned", "Level", levelName);
        };

        MLTransitionAnimationEnded += () => {
            LogDefaultEvent("ML transition animation ended");
        };
        CollectiblePurchased += (Collectible collectible, bool allCollectiblesPurchased) => {
            // Uses collectible.CollectibleName rather than the object's name, so the logged text
            // is whatever that member holds.
            LogGameplayEvent("Collectible purchased", "Name / All collectibles purchased", collectible.CollectibleName, allCollectiblesPurchased.ToString());
        };
        CollectibleUnlocked += (string collectibleName) => {
            LogGameplayEvent("Collectible unoked", "Collectible", collectibleName);
        };

        OrderTargetSpawned += (OrderTargetVariantSwitch factory, OrderTarget orderTarget) => {
            LogGameplayEvent("Order Target spawned by factory", "Factory / Order Target", factory.name, orderTarget.name);
        };
        ServicePointDespawned += (ServicePoint servicePoint) => {
            LogGameplayEvent("Service Point despawned", "Service Point", servicePoint.name);
        };
        CutsceneWatchedFirstTime += (string levelName, LevelManager.TimelineType timelineType, string levelType) => {
            LogGameplayEvent("Cutscene watched for the first time without skipping", "Level / Timeline type / Level type", levelName, timelineType.ToString(), levelType);
        };

        MenuShown += (Menu menu, MainManager.ContentType contentType) => {
            LogRootEvent("Menu shown", "Menu / Content Type", menu.name, contentType.ToString());
        };

        MenuTransitionEnded += () => {
            LogRootEvent("Menu Transition ended");
        };

        MenuBackgroundShown += (MenuBackground menuBackground, MainManager.ContentType contentType, MainManager.ContentType sourceContent) => {
            // Logs under the message "Menu shown", the same message MenuShown uses; tell the two
            // apart by their parameter labels.
            LogRootEvent("Menu shown", "Beckground / Content Type / Source Content", menuBackground.name, contentType.ToString(), sourceContent.ToString());
        };

        LocationMarkerStateShown += (LocationMarker marker) => {
            // marker.state is read when the handler runs, so the logged state is the one the
            // marker holds at the moment of raising.
            LogGameplayEvent("Menu shown", "Marker name / State", marker.name, marker.state.ToString());
        };

        UITutorialSequenceFinished += (string sequenceID) => {
            LogDefaultEvent("UI tutorial sequence finished", "sequence ID", sequenceID);
        };

        InventoryFull += () => {
            LogGameplayEvent("Inventory Full");
        };

        LevelFailed += (string levelName) => {
            LogDefaultEvent("Level failed", "Level Name", levelName);
        };

        LevelStarted += (string levelName) => {
            LogDefaultEvent("Level started", "Level Name", levelName);
        };

        TutorialFinished += (bool skipped) => {
            LogDefaultEvent("Tutorial finished", "Skipped", skipped.ToString());
        };

        AchievementUnlocked += (Achievement achievement) => {
            LogDefaultEvent("Achievement unlocked", "Title", achievement.title);
        };
        StoryAchievementUnlocked += (string title) => {
            LogDefaultEvent("Story achievement unlocked", "Title", title);
        };

        PaywallCanceled += () => {
            LogRootEvent("Paywall canceled");
        };

        CreditsStarted += (bool a) => {
            // The bool parameter is accepted to match the event's signature but is not written to
            // the log.
            LogRootEvent("Credits Started");
        };
        CreditsFinished += () => {
            LogRootEvent("Credits Finished");
        };

        ApplicationStarted += () => {
            LogRootEvent("Application started");
        };

        PlayerProfileSelected += (string profileName) => {
            LogRootEvent("Player Profile selected", "Name", profileName);
        };

        ScenePlayedFromPreviewPopup += (string levelName, LevelManager.TimelineType timelineType) => {
            LogDefaultEvent("Scene played from Scene Preview Popup", "Level Name / Timeline", levelName, timelineType.ToString());
        };

        CutsceneWatched += (string levelName, LevelManager.TimelineType timelineType, int state, int lastStepNumber) => {
            // state and lastStepNumber are converted with int.ToString, so 2 and 7 are logged as
            // "2" and "7".
            LogDefaultEvent("Scene watched", "Level name / timeline type / state / last step", levelName, timelineType.ToString(), state.ToString(), lastStepNumber.ToString());
        };

        LanguageChanged += (C.SupportedLanguages oldLang, C.SupportedLanguages newLang) => {
            LogRootEvent("Language changed", "Old / New", oldLang.ToString(), newLang.ToString());
        };

        HowToPlayClicked += () => {
            LogRootEvent("How To Play button clikced");
        };

        LanguageSpritesLoaded += () => {
            LogRootEvent("LanguageSpritesLoaded");
        };

        LevelFinished += (string levelName) => {
            LogDefaultEvent("Level Finished", "Level name", levelName);
        };

        DownloadPopupClosed += (string popupType, DownloadManager.DownloadType packageName, string connectionType, bool canceled) => {
            // Parameter order in the log follows the raiser: popup type, package enum, connection
            // string, then the canceled flag as "True" or "False".
            LogRootEvent("Download popup closed", "Type / Package / Connection / Canceled", popupType ,packageName.ToString(), connectionType, canceled.ToString());
        };
    }
        #endregion

        #region LOGS
        /// <summary>
        /// Writes to the Gameplay log type. paramsNames is a single slash-separated label string,
        /// and values is a params array, so a call with only msg passes an empty string and an
        /// empty array.
        /// </summary>
        void LogGameplayEvent (string msg, string paramsNames = "", params string[] values) {
            M.DM.SaveLogFile(DebugManager.LogType.Gameplay, msg, paramsNames, values);
        }

    /// <summary>
    /// Same as LogGameplayEvent but tagged DebugManager.LogType.Root. Init sends timeline, content,
    /// menu, popup, button, language and application events here.
    /// </summary>
    void LogRootEvent (string msg, string paramsNames = "", params string[] values) {
        M.DM.SaveLogFile(DebugManager.LogType.Root, msg, paramsNames, values);
    }

        /// <summary>
        /// Default-tagged variant. Init routes animation, level start, finish and failure,
        /// tutorial, achievement and cutscene-watch events here.
        /// </summary>
        void LogDefaultEvent (string msg, string paramsNames = "", params string[] values) {
            M.DM.SaveLogFile(DebugManager.LogType.Default, msg, paramsNames, values);
        }
        #endregion

    }
