/*
 * Menu showing the player's coin count, with a map button that asks M.MM to play the map menu;
 * Init removes before adding the listener so repeated calls leave a single handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectiblesMenu : Menu
{
    public Button mapButton;
    public Text coinsCount;

    public override void Init()
    {
        mapButton.onClick.RemoveListener(OnClick);
        mapButton.onClick.AddListener(OnClick);
        UpdateCoinsCount();
    }

    void OnClick()
    {
        M.MM.PlayContent(MainManager.ContentType.MapMenu, MainManager.ContentType.Collectibles, true);
    }

    public void UpdateCoinsCount()
    {
        coinsCount.text = M.PP.GetCoins().ToString();
    }

    public void UpdateCoinsCount(int count)
    {
        coinsCount.text = count.ToString();
    }
}
