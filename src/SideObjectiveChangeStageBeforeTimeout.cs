/*
 * Times a named stageable while it sits in a trigger stage until an operative is added to it,
 * using TimeoutSideObjective's timer. Reaching triggerStageIndex calls StartTimer and shows an
 * optional slider, and reaching resetStageIndex calls ResetTimer and hides it. An operative added
 * to a target of the same name calls StopTimer. Update mirrors the timer onto the slider every
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class SideObjectiveChangeStageBeforeTimeout : TimeoutSideObjective
{
    public string stageableName;

    public int triggerStageIndex;

    public int resetStageIndex;

    public bool displayTimeoutOnSlider;

    private bool _showSlider;

    private Slider _slider;

    private GameObject stageableGO;

    public override void Init()
    {
        base.Init();
        M.EM.StageableChanged += OnStageableChanged;
        M.EM.OperativeTargetAdded += OnOperativeTargetAdded;
    }

    /// <summary>
    /// Only events for the object named stageableName matter. Its GameObject is kept for Complete,
    /// and the slider is looked up once, including inactive children, since it may start hidden.
    /// </summary>
    private void OnStageableChanged(Stageable stg, int stageIndex)
    {
        if (stg.name != stageableName)
        {
            return;
        }
        stageableGO = stg.gameObject;

        if (displayTimeoutOnSlider)
        {
            if ((_slider == null)
                && stageableGO != null)
            {
                _slider = stageableGO.GetComponentInChildren<Slider>(true);
            }
        }

        if (stageIndex == triggerStageIndex)
        {
            _showSlider = true;
            StartTimer();
        }
        // This check runs after the trigger check, so when both indices are equal the timer ends
        // up reset and the slider hidden.
        if (stageIndex == resetStageIndex)
        {
            _showSlider = false;
            ResetTimer();
        }
    }

    private void OnOperativeTargetAdded(OperativeTarget ot, Operative o)
    {
        if (ot.name == stageableName)
        {
            StopTimer();
        }
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.StageableChanged -= OnStageableChanged;
        M.EM.OperativeTargetAdded -= OnOperativeTargetAdded;
    }

    /// <summary>
    /// Disables the stageable's Collider2D, if it has one, before the base completion runs, then
    /// hides the slider.
    /// </summary>
    public override void Complete(bool success)
    {
        if (stageableGO != null)
        {
            Collider2D col = stageableGO.GetComponent<Collider2D>();
            if (col != null)
            {
                col.enabled = false;
            }
        }

        base.Complete(success);
        _showSlider = false;
    }

    /// <summary>
    /// The slider's active state follows _showSlider every frame. Its value is the ratio of _timer
    /// to timeout (3 of 10 gives 0.3), and it stops updating once the timer is stopped or the
    /// objective completes.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if (displayTimeoutOnSlider)
        {
            if (_slider != null)
            {
                _slider.gameObject.SetActive(_showSlider);

                if (_showSlider)
                {
                    if ((!stopped) && (!_complete))
                    {
                        _slider.value = _timer / timeout;
                    }
                }
            }
        }
    }
}
