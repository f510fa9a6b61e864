using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Overlay of the map that names the chapter of the scenery shown and turns the environment wheel
/// to that scenery's angle (LevelMenuEnvironment.enviroWheelRotation) while the scenery fades in.
/// </summary>
public class EnvironmentPopup : Popup
{
    public Text chapterText;
    public Transform enviroWheel;

    private Coroutine _wheelCoroutine;

    public void DisplayEnvironement(LevelMenuEnvironment env, float fadeTime, string chapterName, bool instant)
    {
        chapterText.text = M.LANG[chapterName];

        if (_wheelCoroutine != null)
        {
            StopCoroutine(_wheelCoroutine);
            _wheelCoroutine = null;
        }

        if (instant)
        {
            SetWheelRotation(env.enviroWheelRotation);
        }
        else
        {
            _wheelCoroutine = StartCoroutine(TurnWheel(env.enviroWheelRotation, fadeTime));
        }
    }

    /// <summary>
    /// Turns the shorter way round, over the same time as the scenery fade.
    /// </summary>
    private IEnumerator TurnWheel(float targetRotation, float fadeTime)
    {
        float startRotation = enviroWheel.localEulerAngles.z;
        float timer = 0f;

        while (timer < fadeTime)
        {
            timer += Time.deltaTime;
            SetWheelRotation(Mathf.LerpAngle(startRotation, targetRotation, timer / fadeTime));
            yield return null;
        }

        SetWheelRotation(targetRotation);
        _wheelCoroutine = null;
    }

    private void SetWheelRotation(float rotation)
    {
        Vector3 angles = enviroWheel.localEulerAngles;
        enviroWheel.localEulerAngles = new Vector3(angles.x, angles.y, rotation);
    }
}
