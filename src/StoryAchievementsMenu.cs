/*
 * Menu whose back button calls M.MM.PlayContent with Collectibles and StoryAchievements.
 */
using UnityEngine;

public class StoryAchievementsMenu : Menu
{
    public Root.Button backButton;

    public override void Init()
    {
        base.Init();

        // Removing first keeps a single listener when Init runs more than once.
        backButton.onClick.RemoveListener(OnBackButtonClicked);
        backButton.onClick.AddListener(OnBackButtonClicked);
    }

    void OnBackButtonClicked()
    {
        M.MM.PlayContent(MainManager.ContentType.Collectibles, MainManager.ContentType.StoryAchievements, true);
    }
}
