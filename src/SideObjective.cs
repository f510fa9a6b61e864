/*
 * Base behaviour for optional level goals. Init registers the objective with the objectives panel,
 * and subclasses then subscribe to game events. Score counts progress toward goal and completes
 * with success once the goal is reached. Complete records the outcome, updates the panel, pays the
 * reward on success, raises M.EM.OnSideObjectiveComplete and unsubscribes. Clear resets the
 * counters and unsubscribes.
 */
using UnityEngine;

public class SideObjective : MonoBehaviour
{
    [HideInInspector]
    public bool succeedAtTimelineEnd = false;
    public bool showProgressText = true;
    public bool showProgressBar = true;
    public int goal = 1;

    protected bool _complete;
    protected bool _success;
    public Sprite icon;
    protected int _count;
    public int reward;
    public string description;

    public bool IsComplete { get { return _complete; } }
    public bool Success { get { return _success; } }
    public int Count { get {return _count; } }

    public virtual void Clear()
    {
        _count = 0;
        _success = false;
        _complete = false;
        UnsubscribeFromEvents();
    }

    public virtual void Init()
    {
        M.UI.gamePlayMenu.objectives.Init(this, showProgressText, showProgressBar);
    }

    /// <summary>
    /// Complete does not check IsComplete itself. Event-driven subclasses reach it once because it
    /// ends by unsubscribing their handlers.
    /// </summary>
    public virtual void Complete(bool success)
    {
        M.DM.Log("Side objective: " + name + " success: " + success);

        _success = success;

        M.UI.gamePlayMenu.objectives.SetCompleted(success);
		if (success) {
			M.GM.AddScore(reward, M.UI.gamePlayMenu.objectives.gameObject, true);

			// The diamond flies from the objectives panel to the HUD diamond image only when the
			// HUD has one, with the start z set to 0.
			if(M.UI.gamePlayMenu.currentHUD.GetComponent<HUD>().diamondRawImage != null)
			{
				Vector3 startVector = M.UI.gamePlayMenu.objectives.transform.position;
				Vector3 endVector = M.UI.gamePlayMenu.currentHUD.GetComponent<HUD>().diamondRawImage.transform.position;
				Sprite diamondSprite = M.UI.GetDifficultyDiamondSprite (M.GM.currentDifficulty, false);
				M.UI.flyingCanvas.FlyItem(M.UI.flyingCanvas._prefab, FlyingCanvas.FlyingObjectType.Item, new Vector3 (startVector.x, startVector.y, 0), endVector, diamondSprite, null, FlyingObject.FadeType.None, false);
			}
		}

        // Set before the event is raised, so handlers already see IsComplete as true.
        _complete = true;
        M.EM.OnSideObjectiveComplete(this, success);

        UnsubscribeFromEvents();
    }

    /// <summary>
    /// Ignored once complete. Otherwise it increments the count, refreshes the panel, reports count
    /// and goal, and completes with success when count reaches goal, for example on the third call
    /// with goal 3.
    /// </summary>
    protected virtual void Score()
    {
        if (IsComplete) return;

        _count++;

        M.UI.gamePlayMenu.objectives.SetProgress();

        M.EM.OnSideObjectiveProgress(this, _count, goal);

        CheckSuccess();
    }

    protected void CheckSuccess()
    {
        if ((!IsComplete) && (_count >= goal))
        {
            Complete(true);
        }
    }

    public virtual string GetObjectivesName { get { return GetType().Name; } }

    public string GetObjectiveDescription()
    {
        return M.LANG[description];
    }

    public virtual void UnsubscribeFromEvents()
    {
    }
}
