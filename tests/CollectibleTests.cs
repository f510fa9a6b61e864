/*
 * Checks that a collectible is bought only when the player can pay its price and its required
 * level allows it. The test builds a small collectibles scene while it is inactive, sets the
 * collectible's private price and level, and then activates it. It clicks the collectible the way
 * the input manager does and confirms the purchase popup. The finally block puts back the
 * profile's coins, purchased list and cheapest price, so the shared booted game is left as it was
 * found.
 */
using UnityEngine;
using Xunit;

public class CollectibleTests
{
    [Theory]
    [InlineData(5, "", true)]
    [InlineData(2, "", false)]
    [InlineData(5, "1_2", false)]
    public void CollectibleIsBoughtWithCoinsOnlyWhenAffordableAndItsLevelIsDone(int coins, string requiredLevel, bool bought)
    {
        BootedGame.ToMainMenu();
        int savedCoins = M.PP.GetCoins();
        int savedCheapest = M.PP.GetCheapestCollectiblePrice();
        // AddCoins takes a change, not a total, so adding the difference sets the balance to
        // coins; with 12 saved and 5 wanted it adds -7.
        M.PP.AddCoins(coins - savedCoins);
        // A collectibles scene: the root, a collectible of price 3 and its click target.
        GameObject root = new GameObject("collectibles");
        // The root stays inactive until the fields are set, because Unity runs a component's Awake
        // only once its object becomes active.
        root.SetActive(false);
        GameObject lamp = new GameObject("testLamp", typeof(SpriteRenderer), typeof(Collectible));
        lamp.transform.SetParent(root.transform, false);
        GameObject target = new GameObject("target", typeof(ClickCallback), typeof(BoxCollider2D));
        target.transform.SetParent(lamp.transform, false);
        Collectible collectible = lamp.GetComponent<Collectible>();
        // A price of 3 lies between the two balances: 5 coins can pay it and 2 cannot, and the
        // third case has enough coins but requires level "1_2".
        BootedGame.SetField(collectible, "_price", 3);
        BootedGame.SetField(collectible, "_requiredLevel", requiredLevel);
        root.AddComponent<CollectibleRoot>();
        root.SetActive(true);
        try
        {
            // What the input manager does when the collectible is clicked.
            target.GetComponent<ClickCallback>().Click(InputManager.ActionButtonEventType.ButtonUp, Vector3.zero);
            // One frame runs between the click and the popup's confirm click.
            Host.Execute("frames 1");
            Host.Execute("click UIManager/PurchasePopup/confirmButton");

            Assert.Equal(bought, collectible.Purchased);
            // For the bought case, 5 coins minus the price of 3 leaves 2; for the others the
            // balance is unchanged.
            Assert.Equal(bought ? coins - 3 : coins, M.PP.GetCoins());
        }
        finally
        {
            // The purchase is recorded under the object's name, so the lamp's name is removed from
            // the profile's list to keep a later run from seeing it as bought.
            M.PP.GetPurchasedCollectibles().Remove(lamp.name);
            M.PP.AddCoins(savedCoins - M.PP.GetCoins());
            M.PP.SetCheapestCollectiblePrice(savedCheapest);
            Object.Destroy(root);
            BootedGame.ToMainMenu();
        }
    }
}
