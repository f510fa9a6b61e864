/*
 * Models one purchasable item in a tree of collectibles. Each node is Locked, Unlocked or
 * Purchased, and a node not yet bought becomes Unlocked only when its parent is Purchased. Init
 * initializes child collectibles recursively, finds the click target and hooks up the purchase
 * popup; UpdateState then sets states and visuals from the top of the tree down. Purchase spends
 * coins and records the item in M.PP. Without an Animator it then at once unlocks the children,
 * notifies M.EM and shows the bought visuals. CollectibleRoot sits above the top nodes and
 * supplies the shared random-object list and price refreshes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class Collectible : MonoBehaviour {

    [Serializable]
    public class AdditionalObject {
        public GameObject gameObject;
        [HideInInspector]
        public Animator animator;

        /// <summary>
        /// Caches the Animator so Show can choose between the skip and animate triggers. An object
        /// without an Animator is simply activated.
        /// </summary>
        public void Init() {
            if (gameObject != null) {
                animator = gameObject.GetComponent<Animator>();
            }
        }

        public void Show(bool instant) {
            if (gameObject == null) {
                return;
            }

            gameObject.SetActive(true);
            if (animator != null) {
                // Restoring a purchased state passes instant, which fires skip. A fresh purchase
                // passes false, which fires animate.
                string triggerName = instant ? "skip" : "animate";
                animator.SetTrigger(triggerName);
            }
        }

        public void Hide() {
            if (gameObject == null) { return; }
            gameObject.SetActive(false);
        }
    }

    public enum OnPurchaseBehaviour {
        Show,
        Hide
    }

    public enum State {
        Locked,
        Unlocked,
        Purchased
    }

    /// <summary>
    /// FormerlySerializedAs keeps values that were saved under the earlier field names when the
    /// asset is loaded.
    /// </summary>
    [FormerlySerializedAs("collectibleName")]
    [SerializeField]
    string _collectibleName;

    [FormerlySerializedAs("collectibleDescription")]
    [SerializeField]
    string _collectibleDescription;

    [FormerlySerializedAs("price")]
    [SerializeField]
    int _price;

    /// <summary>
    /// Names the level that must be completed before purchase. Init resolves it through
    /// M.PP.GetLevelData, and a null result counts as no requirement.
    /// </summary>
    [SerializeField]
    string _requiredLevel;
    private PlayerProfile.LevelData _requiredLevelData;

    [SerializeField]
    private Root.SkinableText priceLabel;
    [SerializeField]
    private Image lockIcon;
    [SerializeField]
    private Root.SkinableImage priceLabelBackground;

    private State state = State.Locked;

    public OnPurchaseBehaviour onPurchaseBehaviour;
    public Sprite purchaseImage;

    protected List<Collectible> _childrenCollectibles = new List<Collectible>();

    [SerializeField]
    private AdditionalObject[] additionalObjects = new AdditionalObject[0];

    private SpriteRenderer _spriteRenderer;
    private ClickCallback _clickCallback;
    private RandomObjectSpawner _randomObjectSpawner;
    private Animator _animator;
    private CollectibleRoot _root;

    public string CollectibleName { get { return _collectibleName; } }
    public string CollectibleDescription { get { return _collectibleDescription; } }
    public int Price { get { return _price; } }
    public string RequiredLevel { get { return _requiredLevel; } }
    public bool RequiredLevelComplete { get { return _requiredLevelData == null || _requiredLevelData.completed; } }
    /// <summary>
    /// Needs both enough coins and a completed required level. The price text colour uses
    /// IsAffordable alone, while the label background uses this combined check.
    /// </summary>
    public bool CanBePurchased { get { return IsAffordable && RequiredLevelComplete; } }

    public bool IsAffordable { get { return M.PP.GetCoins() >= Price; } }
    /// <summary>
    /// Ownership is looked up by GameObject name, so two collectibles with the same name share
    /// purchase state.
    /// </summary>
    public bool Purchased { get { return M.PP.GetPurchasedCollectibles().Contains(name); } }

    public void Init() {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _randomObjectSpawner = GetComponent<RandomObjectSpawner>();
        _requiredLevelData = M.PP.GetLevelData(_requiredLevel);
        // Without a dedicated purchase image, the current sprite is used. This needs a
        // SpriteRenderer on the object.
        if (purchaseImage == null) {
            purchaseImage = _spriteRenderer.sprite;
        }

        _root = GetComponentInParent<CollectibleRoot>();

        _animator = GetComponent<Animator>();

        // Only direct children are checked. A child with a Collectible becomes a branch node and
        // is initialized recursively. Otherwise, the last child that has a ClickCallback becomes
        // the click target.
        for (int i = 0; i< transform.childCount; i++) {
            Transform child = transform.GetChild(i);
            ClickCallback clickCallback = child.GetComponent<ClickCallback>();
            Collectible collectible = child.GetComponent<Collectible>();

            if (collectible != null) {
                _childrenCollectibles.Add(collectible);
                collectible.Init();
            } else if(clickCallback != null) {
                _clickCallback = clickCallback;
            }
        }

        for (int i = 0; i < additionalObjects.Length; i++) {
            additionalObjects[i].Init();
        }

        // Items already bought get no popup action. A fresh purchase leaves the action registered
        // and disables the click target's collider instead.
        if (!Purchased) {
            _clickCallback.AddAction(InputManager.ActionButtonEventType.ButtonUp, OpenPurchasePopup);
        }
        // Every spawner object starts hidden; ShowAsPurchased later activates the picked subset.
        HideRandomObjects();
    }

    /// <summary>
    /// Sets this node's state from its parent's, then updates the children with this node's new
    /// state, so one call from the root refreshes the whole branch. Children are always passed true
    /// for random objects, even when this call passed false.
    /// </summary>
    public void UpdateState(State parentState, bool allowRandomObjects = true) {
        SetState(parentState);

        switch (state) {
            case State.Locked:
                ShowAsLocked();
                break;
            case State.Unlocked:
                ShowAsUnlocked();
                break;
            case State.Purchased:
                ShowAsPurchased(allowRandomObjects);
                break;
            default:
                break;
        }

        foreach(var c in _childrenCollectibles) {
            c.UpdateState(this.state, true);
        }
    }

    private void SetState(State parentState) {
        // Ownership wins over the parent's state, so a bought item stays Purchased even under a
        // locked parent.
        if (Purchased) {
            state = State.Purchased;
            return; 
        }

        // Only a purchased parent unlocks a node. The price label is refreshed at that point so
        // the price and colours match the current coins.
        if(parentState == State.Purchased) {
            state = State.Unlocked;
            UpdatePriceLabel();
            return;
        }

        state = State.Locked;
    }

    private void ShowAsLocked() {
        // With an Animator, no locked trigger is fired here. Without one, Show-type items hide
        // their sprite and the click target is turned off.
        if (_animator == null) {
            _spriteRenderer.enabled = onPurchaseBehaviour != OnPurchaseBehaviour.Show;
            _clickCallback.gameObject.SetActive(false);
        }
        HideAdditionalObjects();
    }

    private void ShowAsUnlocked() {
        if(_animator != null) {
            _animator.SetTrigger("unlocked");
        } else {
            // The sprite rule matches the locked case; only the click target's active state
            // differs.
            _spriteRenderer.enabled = onPurchaseBehaviour != OnPurchaseBehaviour.Show;
            _clickCallback.gameObject.SetActive(true);
        }
        HideAdditionalObjects();
    }

    private void ShowAsPurchased(bool allowRandomObjects) {
        if (allowRandomObjects) {
            SpawnRandomObjects();
        }

        if (_animator != null) {
            _animator.SetTrigger("purchased");
        } else {
            _clickCallback.gameObject.SetActive(false);
            // Once bought, Show items reveal their sprite and Hide items lose it, the reverse of
            // the locked and unlocked cases.
            _spriteRenderer.enabled = onPurchaseBehaviour == OnPurchaseBehaviour.Show ? true : false;
        }
        // A purchased state shows the extra objects instantly, skipping their animation.
        ShowAdditionalObjects(true);
    }

    private void ShowAdditionalObjects(bool instant) {
        foreach (var additionalObject in additionalObjects) {
            additionalObject.Show(instant);
        }
    }

    private void HideAdditionalObjects() {
        foreach (var additionalObject in additionalObjects) {
            additionalObject.Hide();
        }
    }

    void OpenPurchasePopup() {
        M.UI.PurchasePopup.Open(this, Purchase, null);
    }

    void Purchase() {
        _clickCallback.GetComponent<Collider2D>().enabled = false;
        // The coin spend and the purchase record in M.PP happen before any visuals change.
        M.PP.SpendCoins(_price);
        M.UI.collectiblesMenu.UpdateCoinsCount();
        M.PP.PurchaseCollectible(name);

        ShowAdditionalObjects(false);

        // Without an Animator, the end-of-purchase step runs at once. With one, this method only
        // fires the purchase trigger.
        if (_animator != null) {
            _animator.SetTrigger("purchase");
        } else {
            OnPurchaseAnimationEnd();
        }

        // Root prices and labels are refreshed after the coins are spent, so affordability
        // reflects the new balance.
        _root.UpdateCheapestUnlockedPrice();
        _root.UpdatePriceLabels();
    }

    private void OnPurchaseAnimationEnd() {
        foreach (var collectible in _childrenCollectibles) {
            collectible.Unlock();
        }

        // allPurchased depends only on the M.PP records, which Purchase has already updated.
        var allPurchased = _root.AreAllCollectiblesPurchased();
        M.EM.OnCollectiblePurchased(this, allPurchased);
        ShowAsPurchased(false);
    }

    private void OnUnlockAnimationEnd() {
        M.EM.OnCollectibleUnlocked(name);
        ShowAsUnlocked();
    }

    private void Unlock() {
        if (_animator != null) {
            _animator.SetTrigger("unlock");
        } else {
            OnUnlockAnimationEnd();
        }
    }

    private void SpawnRandomObjects() {
        if(_randomObjectSpawner == null || _root == null) {
            return;
        }
        // The root's shared list is passed in and then extended with each spawned name, so later
        // collectibles in the same refresh see what earlier ones picked.
        var listToSpawn = _randomObjectSpawner.GetRandomObjects(_root.rolledRandomObjects);
        foreach (var objectToSpawn in listToSpawn) {
            objectToSpawn.gameObject.SetActive(true);
            _root.rolledRandomObjects.Add(objectToSpawn.name);
        }
    }

    private void HideRandomObjects() {
        if (_randomObjectSpawner == null) {
            return;
        }

        var listToSpawn = _randomObjectSpawner.GetAllObjects();
        foreach (var objectToSpawn in listToSpawn) {
            objectToSpawn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns 999 when nothing in the branch can be bought: a Locked node and a Purchased leaf
    /// both give 999. An Unlocked node returns its own price without checking its children. A
    /// Purchased node returns the lowest value among its children; for example, unlocked children
    /// priced 40 and 25 give 25.
    /// </summary>
    public int GetCheapestUnlockedInBranch() {
        int cheapest = 999;

        if(state == State.Purchased) {
            int cheapestChild = 999;
            int childCheapest = 999;
            foreach(var child in _childrenCollectibles) {
                childCheapest = child.GetCheapestUnlockedInBranch();
                if(childCheapest >= 0 && childCheapest < cheapestChild) {
                    cheapestChild = childCheapest;
                }
                cheapest = cheapestChild;
            }
        }

        if (state == State.Unlocked) {
            cheapest = _price;
        }
        return cheapest;
    }

    public void UpdatePriceLabel() {
        if (lockIcon != null) {
            // Until the required level is complete, the lock icon is shown in place of the price
            // label.
            lockIcon.gameObject.SetActive(!RequiredLevelComplete);
        }

        if (priceLabel != null) {
            priceLabel.gameObject.SetActive(RequiredLevelComplete);
            priceLabel.text = Price.ToString();
            priceLabel.skinType = IsAffordable ? Root.TextSkinType.CollectibleSignPriceCanPurchase : Root.TextSkinType.CollectibleSignPriceCannotPurchase;
            priceLabel.UIGameSkin();
        }

        if (priceLabelBackground != null) {
            priceLabelBackground.imageSkinType = CanBePurchased ? Root.ImageSkinType.CollectiblesCostBackgroundCanPurchase : Root.ImageSkinType.CollectiblesCostBackgroundCannotPurchase;
            priceLabelBackground.UIGameSkin();
        }

        // Recurses, so a call from the root refreshes every label in the tree, including those of
        // locked items.
        for (int i = 0, c = _childrenCollectibles.Count; i < c; i++) {
            _childrenCollectibles[i].UpdatePriceLabel();
        }
    }

    /// <summary>
    /// True only if this node and every node below it are recorded as purchased. A leaf reduces to
    /// its own Purchased flag.
    /// </summary>
    public bool IsBranchPurchased() {
        bool branchPurchased = Purchased;
        for (int i = 0, c = _childrenCollectibles.Count; i < c; i++) {
            var child = _childrenCollectibles[i];
            branchPurchased &= child.IsBranchPurchased();
        }
        return branchPurchased;
    }
}
