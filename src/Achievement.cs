/*
 * Tracks a counter against an array of stage goals and unlocks a stage when the count reaches its
 * goal. Init builds the Type key and then lets subclasses hook game events, whose handlers call
 * Score. Score adds to count, passes the same delta to M.PP.AddAchievementScore and calls
 * UpdateState. Unlock calls M.PP.UnlockAchievement, may queue a popup, clears Seen and calls
 * SendUnlockEvent. LoadState must run before scoring has any effect, since the target stage starts
 * null and a null target reads as Complete. Fix replays missing points one Score call at a time,
 * up to the value a subclass reports.
 */
using System;
using UnityEngine;

public class Achievement : MonoBehaviour
{
    [Serializable]
    public class AchievementStage
    {
        public Sprite icon;
        public int Goal => goal;
        
        [SerializeField] private int goal = 1;
    }
    
    // Nombre que mostrar cuando se muestra el logro
    public string title;
    // Descripción del logro que se muestra en la pantalla de logros
    public string description;
    // Fases de progreso de logro
    public AchievementStage[] stages = new AchievementStage[0];

    protected int count;
    
    protected string _type;
    public string Type => _type;
    
    protected bool _unlocked;

    protected bool _seen;

    /// <summary>
    /// True once no stage goal exceeds count, and also before LoadState, because the target stage
    /// starts null.
    /// </summary>
    public bool Complete => _currentTargetStage == null;
    public bool Seen
    {
        get => _seen;
        set => _seen = value;
    }

    protected AchievementStage _currentTargetStage;

    public virtual string MessageTitle => title;
    public int Count => count;
    
    #region INITIALIZATION

    public virtual void Init()
    {
        _type = GetAchievementType();
        SubscribeToEvents();
    }
    
    public virtual void SubscribeToEvents() {}
    
    public virtual void UnsubscribeFromEvents() {}

    #endregion

    #region SCORING

    public void LoadState(int count, bool seen)
    {
        this.count = count;
        _seen = seen;
        _currentTargetStage = GetTargetStageByProgress();
    }
    
    /// <summary>
    /// Tests the old target before advancing. With goals 5 and 10, a jump from 4 to 12 calls Unlock
    /// once and leaves no target.
    /// </summary>
    public void UpdateState(bool showPopup = true)
    {
        bool unlock = false;

        if (_currentTargetStage != null)
            unlock = count >= _currentTargetStage.Goal;

        _currentTargetStage = GetTargetStageByProgress();

        if (unlock)
            Unlock(showPopup);
    }

    public virtual void Score(int score = 1, bool showPopup = true)
    {
        if (Complete)
            return;

        count += score;
        
        M.PP.AddAchievementScore(Type, score);
        
        UpdateState(showPopup);
    }

    protected virtual void SendUnlockEvent()
    {
        M.EM.OnAchievementUnlocked(this);
    }

    protected void Unlock(bool showPopup = true)
    {
        _unlocked = true;
        M.PP.UnlockAchievement(Type);

        if (showPopup)
            ShowMessagePopup();

        _seen = false;
        
        SendUnlockEvent();
    }
    
    void ShowMessagePopup()
    {
        if (M.UI.achievementsMessagePopup == null)
            return;
        M.UI.achievementsMessagePopup.achievements.Enqueue(this);
        M.UI.achievementsMessagePopup.Open();
    }

    #endregion
    
    #region UTILITIES
    
    protected virtual string GetAchievementType()
    {
        string stageString = "";
        for (int i = 0; i < stages.Length; i++)
        {
            stageString += "_" + stages[i].Goal.ToString();
        }
        // Title "Chef" with goals 5 and 10 gives identifier_ClassName_Chef_5_10, so changing the
        // title or any goal changes the key.
        return Application.identifier + "_" + GetType() + "_" + title + stageString;
    }
    
    /// <summary>
    /// Returns the first stage in array order whose goal exceeds count; goals 5, 10, 25 with count
    /// 7 give the 10 stage.
    /// </summary>
    public AchievementStage GetTargetStageByProgress()
    {
        for (int i = 0; i < stages.Length; i++)
        {
            AchievementStage stage = stages[i];
            if (count < stage.Goal)
                return stage;
        }

        return null;
    }

    public AchievementStage GetHighestUnlockedStageByProgress()
    {
        AchievementStage targetStage = null;
        for (int i = 0; i < stages.Length; i++)
        {
            AchievementStage stage = stages[i];
            if (count >= stage.Goal)
            {
                if (targetStage == null || stage.Goal > targetStage.Goal)
                    targetStage = stage;
            }
        }
        return targetStage;
    }
    
    /// <summary>
    /// Goals 5, 10, 25 with count 12 give the 5 stage. The highest reached stage is dereferenced,
    /// so at least one stage must already be reached.
    /// </summary>
    public AchievementStage GetPreviousUnlockedStage()
    {
        AchievementStage achievedStage = GetHighestUnlockedStageByProgress();
        
        AchievementStage targetStage = null;
        for (int i = 0; i < stages.Length; i++)
        {
            AchievementStage stage = stages[i];
            if (count >= stage.Goal && stage.Goal < achievedStage.Goal)
            {
                if (targetStage == null || stage.Goal > targetStage.Goal)
                    targetStage = stage;
            }
        }

        return targetStage;
    }

    public int GetStageIndex(AchievementStage stage)
    {
        for (int i = 0; i < stages.Length; i++)
        {
            // Compares references, so only stage objects from this array match.
            if (stages[i] == stage) return i;
        }

        return -1;
    }
    #endregion
    
    #region FIXING

    public void Fix()
    {
        ScoreUntilFixed(GetExpectedValue());
    }

    protected virtual int GetExpectedValue()
    {
        return 0;
    }

    /// <summary>
    /// Each Score call skips the popup but still sends the unlock event; nothing is scored unless
    /// count is below the expected value, which is 0 in the base class.
    /// </summary>
    void ScoreUntilFixed(int expectedValue)
    {
        while (!Complete && count < expectedValue)
            Score(showPopup: false);
    }

    #endregion
}
