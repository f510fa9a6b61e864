using UnityEngine;

/// <summary>
/// Holds an actor's speech visuals, the pictures its bubbles can show in place of text, by sprite
/// name.
/// </summary>
public class SpeechVisualizer : MonoBehaviour
{
    public Sprite[] speechVisuals = new Sprite[0];

    /// <summary>
    /// Returns null when no sprite has the name.
    /// </summary>
    public Sprite GetSpeechVisualSprite(string speechVisualName)
    {
        foreach (Sprite speechVisual in speechVisuals)
        {
            if (speechVisual.name == speechVisualName)
            {
                return speechVisual;
            }
        }

        return null;
    }
}
