/*
 * Finishes the minigame as soon as any of its buttons is released.
 */
using UnityEngine;

public class MinigameClickButton : Minigame
{
    public override void OnButtonUp(MinigameElementButton button)
    {
        OnMinigameFinish();
    }
}
