/*
 * Fills a confirmation popup from a Collectible (price, purchase image, name and description) and
 * opens it through the inherited Open with the given callbacks. The confirm button is interactable
 * only when the collectible can be purchased. A null collectible leaves the popup unopened.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Root;
using Text = UnityEngine.UI.Text;
using Image = UnityEngine.UI.Image;

public class PurchasePopup : ConfirmationPopup
{

    public Text costLabel;
    public Image image;

    public void Open(Collectible collectible, Action onConfirm=null, Action onDecline=null)
    {
        if(collectible == null)
            return;
        
        costLabel.text = collectible.Price.ToString();
        image.sprite = collectible.purchaseImage;
        confirmButton.interactable = collectible.CanBePurchased;

        string bodyText = collectible.CollectibleDescription;
        string hintText = "PURCHASE";

        // When the required level isn't complete, the hint becomes a localized lock message with
        // [levelName] replaced by that level's levelOrder from the level sheet.
        if(!collectible.RequiredLevelComplete)
        {
            string numberToDisplay = M.MM.LevelSheet.rows[collectible.RequiredLevel].levelOrder.ToString();
            hintText = M.LANG.ReplaceInTranslation("ui_collectibles_levelLocked","[levelName]",numberToDisplay);
        }


        Open(onConfirm, onDecline, collectible.CollectibleName, bodyText, hintText, "CANCEL");
    }

}
