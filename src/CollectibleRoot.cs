/*
 * Sits at the top of the collectible tree. On Awake it prepares the menu camera, clears the rolled
 * random objects, initializes its direct child collectibles and gives them Purchased as their
 * parent state, so top-level items start at least Unlocked. It also provides tree-wide price-label
 * refreshes, the cheapest-price lookup and the all-purchased check that Collectible calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollectibleRoot : MonoBehaviour {

    protected List<Collectible> _childrenCollectibles = new List<Collectible>();

    public List<string> rolledRandomObjects = new List<string>();

    private void Awake() {
        M.UI.cameraManager.InitMenuCalculation(true);
        rolledRandomObjects.Clear();
        Init();
        UpdateState();
    }

    public virtual void Init() {
        _childrenCollectibles.Clear();
        for (int i = 0; i < transform.childCount; i++) {
            Transform child = transform.GetChild(i);
            Collectible collectible = child.GetComponent<Collectible>();

            if (collectible!= null) {
                _childrenCollectibles.Add(collectible);
                collectible.Init();
            }
        }
    }

    public void UpdateState() {
        foreach (var collectible in _childrenCollectibles) {
            collectible.UpdateState(Collectible.State.Purchased, true);
        }
        UpdateCheapestUnlockedPrice();
    }

    public void UpdateCheapestUnlockedPrice() {
        if(_childrenCollectibles.Count > 0) {
            // Only the first child's branch is searched, so other top-level collectibles do not
            // affect the stored price. 999 is stored when nothing in that branch can be bought.
            var cost = _childrenCollectibles[0].GetCheapestUnlockedInBranch();
            M.PP.SetCheapestCollectiblePrice(cost);     
        }
    }

    public void UpdatePriceLabels() {
        for (int i = 0, c = _childrenCollectibles.Count; i < c; i++) {
            _childrenCollectibles[i].UpdatePriceLabel();
        }
    }

    public bool AreAllCollectiblesPurchased() {
        // With no children, this stays true.
        bool allPurchased = true;
        for (int i = 0, c = _childrenCollectibles.Count; i < c; i++) {
            var child = _childrenCollectibles[i];
            allPurchased &= child.IsBranchPurchased();
        }
        return allPurchased;
    }
}
