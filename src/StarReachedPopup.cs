/*
 * Queues star numbers, and when the popup's close animation finishes, flies the difficulty's star
 * sprite from the popup to the matching HUD star and then has the HUD show it. Each Open enqueues
 * and each close-animation callback dequeues, so the two must pair up in order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class StarReachedPopup : Popup
{
    private Queue<int> starsToDisplay = new Queue<int>();

    public Root.Image starImage;

    public override void Init()
    {
        base.Init();

        // Replaces the queue, dropping any stars still waiting.
        starsToDisplay = new Queue<int>();
    }

    public void Open(int starNumber)
    {
        if (starImage != null)
        {
            starImage.sprite = M.UI.GetDifficultyStarSprite(M.GM.currentDifficulty);
        }

        starsToDisplay.Enqueue(starNumber);
        Open();
    }

    public void OnCloseAnimationFinish()
    {
        Vector3 endPosition = Vector3.zero;
        Vector3 startPosition = transform.position;

        HUD currentHUD = M.UI.gamePlayMenu.currentHUD.GetComponent<HUD>();

        // Dequeue throws if no Open came before this call; a value other than 1, 2 or 3 leaves the
        // target at Vector3.zero.
        int starToDisplay = starsToDisplay.Dequeue();
        if (starToDisplay == 1)
            endPosition = currentHUD.star1Image.transform.position;
        if (starToDisplay == 2)
            endPosition = currentHUD.star2Image.transform.position;
        if (starToDisplay == 3)
            endPosition = currentHUD.star3Image.transform.position;

        Sprite sprite = M.UI.GetDifficultyStarSprite(M.GM.currentDifficulty);

        M.UI.flyingCanvas.FlyItem(M.UI.flyingCanvas.starPrefab, FlyingCanvas.FlyingObjectType.Star, startPosition, endPosition, sprite, () =>
        {
            // starToDisplay is a local, so the callback keeps this star even after later dequeues.
            currentHUD.DisplayStar(starToDisplay);
        });

    }
}
