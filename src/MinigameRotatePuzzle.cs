/*
 * Rotation puzzle: each element button starts at a random multiple of rotationIncrement, and the
 * puzzle is solved when every button is within 1 degree of zero rotation. A tap without a drag
 * turns the button one increment over rotationTime seconds, by a negative z angle when the tap is
 * on its right side. Holding and dragging turns it in whole increments that follow the pointer's
 * angle around the button. Both paths call CheckWin, and _allowRotation blocks input during a tap
 * animation and after a win.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MinigameRotatePuzzle : MinigamePopup
{
    public MinigameElementButton[] elementButtons;

    public float rotationIncrement = 30;

    public float rotationTime = 1;

    public int allowedRotationRepetitions = 2;

    private bool _allowRotation = true;

    private float _rotationTolerance = 1f;

    private bool _wasDragged = false;

    private Vector3 touchVector;
    private MinigameElementButton _activeButton = null;
    private int _rotationSign = 1;

    public override void OnInit(string[] actors, string animaName, string txt)
    {
        closeOnClick = false;
        base.OnInit(actors, animaName, txt);
    }

    public override void OnMinigameStart()
    {
        base.OnMinigameStart();
        SetInitRotation();
        _allowRotation = true;
    }

    public override void OnButtonUp(MinigameElementButton button)
    {
        _activeButton = null;
        // A release counts as a tap only if the hold has not already turned the button.
        if (button != null && !_wasDragged && _allowRotation)
        {
            _rotationSign = (button.clickCallback.eventPosition.x >= button.transform.position.x ? -1 : 1);
            StartCoroutine(RotateButton(button));
        }
    }

    public override void OnButtonHold(MinigameElementButton button)
    {
        if (_allowRotation && _activeButton != null)
        {
            Vector3 newVector = GetXYVector(button.clickCallback.eventPosition - _activeButton.transform.position);
            // Signed angle around z between the grab vector and the current pointer vector, both
            // taken relative to the button centre in the XY plane.
            var angle = Vector3.SignedAngle(touchVector, newVector, Vector3.forward);

            if (Mathf.Abs(angle) >= rotationIncrement)
            {
                // The cast truncates toward zero, so with 30-degree steps a 75-degree drag turns
                // 60 degrees and a -40-degree drag turns -30. The reference vector then jumps to
                // the pointer, dropping the remainder.
                var delta = (int)(angle / rotationIncrement);
                _activeButton.transform.Rotate(new Vector3(0, 0, rotationIncrement * delta));
                CheckWin();
                touchVector = newVector;
                _wasDragged = true;
            }
        }
    }

    private Vector3 GetXYVector(Vector3 vector)
    {
        return new Vector3(vector.x, vector.y, 0);
    }

    public override void OnButtonDown(MinigameElementButton button)
    {
        _wasDragged = false;
        if (button == null) return;
        _activeButton = button;
        touchVector = GetXYVector(button.clickCallback.eventPosition - button.transform.position);

    }

    private IEnumerator RotateButton(MinigameElementButton button)
    {
        var initialRotation = button.transform.rotation.eulerAngles.z;
        var rotationSpeed = rotationIncrement / rotationTime;
        var rotationCount = 0f;

        _allowRotation = false;
        // Frame steps usually overshoot the increment slightly.
        while (Mathf.Abs(rotationCount) < Mathf.Abs(rotationIncrement))
        {
            var dRotate = rotationSpeed * Time.deltaTime * _rotationSign;
            button.transform.Rotate(new Vector3(0, 0, dRotate));
            rotationCount += dRotate;
            yield return null;
        }

        _allowRotation = true;
        // The angle is snapped to exactly the start angle plus one signed increment.
        SetRotation(button.transform, initialRotation + (rotationIncrement * _rotationSign));
        CheckWin();
    }

    private void CheckWin()
    {
        bool result = true;

        foreach (var button in elementButtons)
        {
            // DeltaAngle maps euler z (0..360) into -180..180, so 359.5 counts as 0.5 degrees off.
            result = result && Mathf.Abs(Mathf.DeltaAngle(0f, button.transform.rotation.eulerAngles.z)) <= _rotationTolerance;
            if (!result) return;
        }

        StartCoroutine(FinishMinigame());
    }

    private IEnumerator FinishMinigame()
    {
        _allowRotation = false;
        yield return new WaitForSeconds(1f);
        OnMinigameFinish();
    }

    private void SetInitRotation()
    {
        // Counts the increment positions around the circle; e.g. 30 degrees gives 12 and candidate
        // indices 0-12, where index 12 is 360 degrees, the same angle as 0.
        var count = (int)(360 / rotationIncrement);
        var randomizedPositionsCount = new int[count + 1];
        var availablePositions = new List<int>();
        for (var i = 0; i <= count; i++) availablePositions.Add(i);
        foreach (var button in elementButtons)
        {
            RandomizeRotation(button.transform, ref randomizedPositionsCount, ref availablePositions);
        }
    }

    private void RandomizeRotation(Transform tr, ref int[] randomizedPositionsCount, ref List<int> availablePositions)
    {
        // Random.Range with ints excludes the upper bound, so any pooled index can be picked.
        var index = availablePositions[Random.Range(0, availablePositions.Count)];
        SetRotation(tr, index * rotationIncrement);
        randomizedPositionsCount[index]++;
        // After allowedRotationRepetitions uses, an index leaves the pool; if it is the last one
        // left, it stays in the pool and a warning is logged.
        if (randomizedPositionsCount[index] >= allowedRotationRepetitions)
        {
            if (availablePositions.Count > 1)
            {
                availablePositions.Remove(index);
            }
            else
            {
                M.DM.LogWarning(name + " : too many elements to solve random rotation with given parameters");
            }        
        }
    }

    private void SetRotation(Transform tr, float rotationAgle)
    {
        tr.rotation = Quaternion.Euler(new Vector3(0f, 0f, rotationAgle));
    }
}
