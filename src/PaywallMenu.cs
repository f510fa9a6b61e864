/*
 * Paywall menu whose Init binds the buy and cancel buttons, removing each listener first so
 * repeated Init calls leave one listener apiece. Buying opens a web address and quits the
 * application. Cancelling raises the paywall-cancelled event and plays the credits cutscene
 * through M.MM.PlayContent.
 */
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;

public class PaywallMenu : Menu
{
    public Button buyButton;
    public Button cancelButton;

    public override void Init()
    {
        buyButton.onClick.RemoveListener(Buy);
        buyButton.onClick.AddListener(Buy);
        cancelButton.onClick.RemoveListener(Cancel);
        cancelButton.onClick.AddListener(Cancel);
    }

    private void Buy()
    {
        Application.OpenURL("www.game-studio.example");
        Application.Quit();
    }

    private void Cancel()
    {
        M.EM.OnPaywallCanceled();
        M.MM.PlayContent(MainManager.ContentType.CutsceneCredits, MainManager.ContentType.Paywall, true);
    }
}
