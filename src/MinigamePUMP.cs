/*
 * Button-mashing minigame: each press grows a fill object toward its starting scale, while Update
 * shrinks it every frame until the game is complete. OnMinigameStart records the fill's scale as
 * the target and collapses the fill to zero, so it must run before presses or Update mean
 * anything. When both x and y reach the target, FinishMinigame hides the instructions and ends the
 * game after half a second.
 */
using UnityEngine;
using System.Collections;
using Root;

public class MinigamePUMP : Minigame
{
    public GameObject fillGameObject;
    public float fillPercentPerPush;
    public GameObject textInstructionsGameObject;
    public float dropPercentPerSecond;

    bool _complete = false;
    bool _started = false;
    Vector3 _increment;
    Vector3 _drop;
    Vector3 _targetScale;
    
    public override void OnMinigameStart()
    {
        base.OnMinigameStart();
        _complete = false;
        _started = true;
        _targetScale = fillGameObject.transform.localScale;
        fillGameObject.transform.localScale = new Vector3(0,0,1);
        // Growth per push as a fraction of the full scale; e.g. fillPercentPerPush 10 with a
        // target of (2,4,1) gives (0.2,0.4,0.1), and the z part is never used because SetFillScale
        // always writes z as 1.
        _increment = (fillPercentPerPush/100) * _targetScale;
        _drop = (-dropPercentPerSecond/100) * _targetScale;
        textInstructionsGameObject.SetActive(true);
    }

    public override void OnButtonDown(MinigameElementButton button)
    {
        SetFillScale(_increment);
        M.VFX.DoPulse(textInstructionsGameObject,"");
        if(fillGameObject.transform.localScale.x >= _targetScale.x && fillGameObject.transform.localScale.y >= _targetScale.y)
        {
            StartCoroutine(FinishMinigame());            
        }        
    }

    void SetFillScale(Vector3 increment)
    {
        var currentFillScale = fillGameObject.transform.localScale;
        Vector3 targetScale = new Vector3(Mathf.Clamp(increment.x + currentFillScale.x, 0, _targetScale.x), Mathf.Clamp(increment.y + currentFillScale.y, 0, _targetScale.y), 1);        
        fillGameObject.transform.localScale = targetScale;
    }

    void Update()
    {
        if(_started && !_complete)
        {
            SetFillScale(_drop * Time.deltaTime);
        }    
    }

    IEnumerator FinishMinigame()
    {
        _complete = true;
        textInstructionsGameObject.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        OnMinigameFinish();
    }
}
