/*
 * Quick-time minigame: a progress bar starts at minimalValue, drains every frame, and rises by a
 * fixed step on each right-button press. The current string from sequences chooses which numbered
 * buttons are shown and, segment by segment, which of them is right. The buttons are rebuilt as
 * progress crosses segment boundaries. Optional actors play an animation that speeds up with
 * progress, and reaching 1 finishes the game and queues the next sequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Root;
using System.Linq;

public class MinigameQTE : Minigame
{
    bool complete = false;

    public SkinableSlider progressBar;

    public SkinableButton[] buttons;

    public float secondsToCompleteFall = 60;
    public float minimalValue = 0.2f;
    float increment = 0.1f;

    public ButtonSkinType rightButtonSkin = ButtonSkinType.buttonGreen;
    public ButtonSkinType wrongButtonSkin = ButtonSkinType.buttonBrown;

    public string[] sequences;//for each string, the possible buttons on one turn are simple numbers, like this "012" or "234" or "456"
    int currentSequenceIx = 0;
    int currentSegmentIx = 0, previousSegmentIx = 0;
    string currentSequence = "0";
    int currentButton = 0;

    private List<Actor> _actors = new List<Actor>();
    private string _animName = "";

    public float maximumAnimationSpeed = 1f;

    public override void OnInit(string[] actors, string animName, string txt)
    {
        base.OnInit(actors, animName, txt);

        // Names not found in M.LM.spawnedActors are skipped.
        foreach(var actorName in actors)
		{
			if (M.LM.spawnedActors.ContainsKey(actorName))
			{
				Actor spawnedObj = M.LM.spawnedActors[actorName].GetComponent<Actor>();
				_actors.Add(spawnedObj);
			}										
		}

        _animName = animName;
    }

    public override void OnMinigameStart()
    {
        progressBar.value = minimalValue;
        complete = false;
        base.OnMinigameStart();

        // Past the last sequence, the previous currentSequence stays in use; its initial value is
        // "0".
        if (currentSequenceIx < sequences.Length) currentSequence = sequences[currentSequenceIx];
        currentSegmentIx = 0;
        previousSegmentIx = 0;
        // Presses cover 70% of the bar above minimalValue across the sequence; e.g. minimalValue
        // 0.2 and a 4-character sequence give 0.7*0.8/4 = 0.14 per press, so about six presses are
        // needed before the drain is counted.
        increment = (0.7f * (1f - minimalValue)) / currentSequence.Length;

        UpdateButtons();

        //start animation on 'clickPump' models
        if(_animName != "")
        {
            foreach (var item in _actors)
            {
                item.PlayAnimation(_animName, true);
            }
        }
    }

    void UpdateButtons()
    {
        for (var i = 0; i < buttons.Length; i++)
        {
            var b = buttons[i];
            // Button i is matched to the character for digit i, since 48 is '0'.
            char c = (char)(i + 48);
            if (!currentSequence.Contains(c))
            {
                b.gameObject.SetActive(false);
                continue;
            }
            b.gameObject.SetActive(true);
            b.onClick.RemoveAllListeners();
            if (currentSequence[currentSegmentIx] == c)
            {
                b.onClick.AddListener(PressRightButton);
                b.skinType = rightButtonSkin;
                b.UIGameSkin();
            }
            else
            {
                b.onClick.AddListener(PressWrongButton);
                b.skinType = wrongButtonSkin;
                b.UIGameSkin();
            }
        }
    }

    void UpdateProgress(float value)
    {
        if (complete) return;
        progressBar.value += value;

        if (progressBar.value < minimalValue)
        {
            progressBar.value = minimalValue;
        }

        if (progressBar.value >= 1)
        {
            StartCoroutine(FinishMinigame());
            return;
        }

        // Normalises progress above minimalValue to 0..1; e.g. 0.55 with minimalValue 0.2 gives
        // 0.4375, which with 4 characters is segment 1.
        value = (progressBar.value - minimalValue) / (1f - minimalValue);

        currentSegmentIx = Mathf.FloorToInt(value * currentSequence.Length);
        // Segments only advance, so draining back below a boundary does not rebuild the buttons.
        if (currentSegmentIx > previousSegmentIx)
        {
            previousSegmentIx = currentSegmentIx;
            UpdateButtons();
        }

        //set animation speed to their sprite renderers based on progress
        if(_animName != "")
        {            
            // Speed runs linearly from 1 at a bar value of 0 to maximumAnimationSpeed at 1.
            float newAnimationSpeed = progressBar.value * (maximumAnimationSpeed - 1f) + 1f;
            foreach (var item in _actors)
            {
                item.SetCurrentAnimationTimescale(newAnimationSpeed);
            }
        }
    }

    public void PressRightButton()
    {
        if (complete) return;
        if (progressBar.value < 1) UpdateProgress(increment);
    }
    public void PressWrongButton()
    {
    }

    public void Update()
    {
        // Drains 1/secondsToCompleteFall per second; e.g. 60 seconds drains about 0.0167 per
        // second.
        UpdateProgress(-1f * Time.deltaTime / secondsToCompleteFall);
    }

    IEnumerator FinishMinigame()
    {
        complete = true;
        yield return new WaitForSeconds(0.5f);
        OnMinigameFinish();

        // Incremented after the delay, so the next OnMinigameStart uses the following sequence.
        currentSequenceIx++;
    }
}
