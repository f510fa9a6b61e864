/*
 * Holds a list of stages, each with a sprite, an animation and an object to enable or disable. It
 * switches between them by resetting the old stage and applying the new one to the cached Actor
 * and SpriteRenderer. Interact moves forward, moves back, wraps around or jumps to a set index,
 * then repeats the same action on registered slave stageables. Update can fire an automatic action
 * once autoActionTimeout seconds pass without a stage change. Init must run first: it caches
 * components, clamps and applies the starting stage, and makes itself master of each slave.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class Stageable : MonoBehaviour
{
    [System.Serializable]
    public class Stage
    {
        [Serializable]
        public enum stageObectsActionType
        {
            Enable,
            Disable,
        }
        
        public Sprite stageSprite;
        public string stageAnimation;
        public GameObject stageGameObject;
        public stageObectsActionType stageObjectsAction;

        /// <summary>
        /// The animation plays only when an Actor exists, and the sprite changes only when a
        /// SpriteRenderer exists.
        /// </summary>
        public void Set(Actor actor, SpriteRenderer spriteRenderer)
        {
            if (actor != null)
            {
                actor.PlayAnimation(stageAnimation, true);
            }

            if (spriteRenderer != null)
            {
                spriteRenderer.sprite = stageSprite;
            }

            if (stageGameObject != null)
            {
                switch (stageObjectsAction)
                {
                    case stageObectsActionType.Enable:
                        stageGameObject.SetActive(true);
                        break;
                    case stageObectsActionType.Disable:
                        stageGameObject.SetActive(false);
                        break;
                }
            }
        }

        /// <summary>
        /// Reverses Set's toggle: an Enable stage disables its object on leaving, and a Disable
        /// stage enables it again.
        /// </summary>
        public void Reset()
        {
            if (stageGameObject != null)
            {
                switch (stageObjectsAction)
                {
                    case stageObectsActionType.Enable:
                        stageGameObject.SetActive(false);
                        break;
                    case stageObectsActionType.Disable:
                        stageGameObject.SetActive(true);
                        break;
                }
            }

        }

    }

    [SerializeField] private List<SlaveStageable> slaveStageables = new List<SlaveStageable>();

    private Actor _actor;
    private SpriteRenderer _spriteRenderer;
    private int _currentStageIndex = 0;
    public int initialStageIndex = 0;
    public List<Stage> stages;
    public ActionType actionType;
    public ActionType autoActionType = ActionType.None;
    public float autoActionTimeout = 0f;
    /// <summary>
    /// Cleared by the first Interact, so the auto action stays idle until then.
    /// </summary>
    [SerializeField] private bool _haltAutoActionUntilFirstAction = false;
    [SerializeField] private int actionTargetStageIndex = 0;
    private float _timer = 0f;

    public enum ActionType
    {
        None,
        NextStage,
        PreviousStage,
        Loop,
        SpecificStage
    }

    public void Init()
    {
        _actor = GetComponent<Actor>();
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _timer = autoActionTimeout;

        if (_actor != null)
        {
            _actor.Init();
        }

        // Clamps into range; e.g. 3 stages with initialStageIndex 5 gives 2, and a negative value
        // gives 0. With no stages the index ends at 0 and SetStage ignores it.
        if (initialStageIndex > stages.Count - 1)
        {
            initialStageIndex = stages.Count - 1;
        }

        if (initialStageIndex < 0)
        {
            initialStageIndex = 0;
        }

        // The current index is still 0 here, so stage 0 is reset before the initial stage is set.
        // If the initial stage is 0, it is reset and then set again.
        SetStage(initialStageIndex);

        foreach(SlaveStageable ss in slaveStageables)
        {
            ss.SetMaster(this);
        }
    }

    public virtual void Interact(ActionType at)
    {
        _haltAutoActionUntilFirstAction = false;

        switch (at)
        {
            case ActionType.NextStage:
                NextStage();
                break;
            case ActionType.PreviousStage:
                PreviousStage();
                break;
            case ActionType.Loop:
                // Wraps from the last stage to the first; e.g. with 3 stages: 0, 1, 2, 0.
                if(_currentStageIndex >= stages.Count - 1)
                {
                    SetStage(0);
                }
                else
                {
                    NextStage();
                }
                break;
            case ActionType.SpecificStage:
                SetStage(actionTargetStageIndex);
                break;
        }

        // Slaves get the action type, not an index, so each one moves through its own stage list.
        foreach(SlaveStageable ss in slaveStageables)
        {
            ss.SlaveInteract(at);
        }
    }

    public void Interact()
    {
        Interact(actionType);
    }

    public void NextStage()
    {
        SetStage(_currentStageIndex + 1);
    }

    public void PreviousStage()
    {
        SetStage(_currentStageIndex - 1);
    }

    public void SetStage(int stageIndex)
    {
        // Reset before the range check, so even an ignored request, such as NextStage at the last
        // stage, restarts the auto-action timer.
        _timer = autoActionTimeout;

        if (stageIndex >= 0 && stageIndex <= stages.Count - 1)
        {
            // The old stage is read before the index changes, so it can be reset after the new one
            // is looked up.
            Stage prevStage = stages[_currentStageIndex];
            _currentStageIndex = stageIndex;
            Stage nextStage = stages[_currentStageIndex];

            prevStage.Reset();
            nextStage.Set(_actor, _spriteRenderer);

            M.EM.OnStageableChanged(this, _currentStageIndex);
        }
    }

    void Update()
    {
        if (autoActionType == ActionType.None || _haltAutoActionUntilFirstAction)
        {
            return;
        }

        // Every auto action goes through SetStage, which restarts the timer, so the action repeats
        // once per timeout.
        if (_timer < 0f)
        {
            Interact(autoActionType);
        }
        else
        {
            _timer -= Time.deltaTime;
        }
    }
}
