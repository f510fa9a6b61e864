/*
 * Holds per-sequence tutorial overrides set in the inspector and looks them up by sequence ID.
 * Each SequenceParams carries a replacement trigger event, trigger conditions and tutorial events,
 * with a flag per replacement saying whether it applies.
 */
using UnityEngine;

public class UITutorialConfig : MonoBehaviour
{
    [System.Serializable]
    public class SequenceParams
    {
        [SerializeField] private string _sequenceID;
        [SerializeField] private bool _overrideTriggerEvent;
        public UITutorialSequence.EventType triggerEvent;
        [SerializeField] private bool _overrideTriggerConditions;
        public UITutorialSequence.UITutorialCondition[] triggerConditions;
        [SerializeField] private bool _overrideTutorialEvents;
        public UITutorialEvent[] tutorialEvents;


        public string SequenceID => _sequenceID;
        public bool OverrideTriggerEvent => _overrideTriggerEvent;
        public bool OverrideTriggerConditions => _overrideTriggerConditions;
        public bool OverrideTutorialEvents => _overrideTutorialEvents;
    }

    private bool _initialized;
    public SequenceParams[] sequenceParamsArray;

    public bool Initialized => _initialized;

    /// <summary>
    /// Linear search returning the first entry whose ID matches exactly, or null when none does;
    /// later duplicates of an ID are never returned.
    /// </summary>
    public SequenceParams GetSequenceParams(string sequenceID)
    {
        for (int i = 0; i < sequenceParamsArray.Length; ++i)
        {
            var item = sequenceParamsArray[i];
            if (item.SequenceID == sequenceID)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Only sets the flag; the array needs no preparation before lookups.
    /// </summary>
    public void Init()
    {
        _initialized = true;
    }
}
