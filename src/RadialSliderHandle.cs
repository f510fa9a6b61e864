/*
 * Rotates this handle to follow a slider: a value of 0.25 turns it -90 degrees about Z, so the 0
 * to 1 range gives one full turn.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class RadialSliderHandle : MonoBehaviour
{
    public Slider slider;
    
	public void Awake()
	{
        Init();
	}

    public void Init()
    {
        slider.onValueChanged.AddListener(OnSliderUpgrade);
    }

    public void OnSliderUpgrade(float value)
    {
        transform.rotation = Quaternion.Euler(0, 0, value * -360);
    }
}
