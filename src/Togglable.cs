using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scene object that TOGGLE timeline events switch, found by its name. Its states are its
/// children: toggling a state shows the child of that name when hidden and hides it when shown;
/// toggling with no state flips every child. The object itself stays active, so the level finds it
/// again. Init puts the children back as the scene had them.
/// </summary>
public class Togglable : MonoBehaviour
{
    private Dictionary<GameObject, bool> _initialStates;

    /// <summary>
    /// The first call, when the level is cleared before anything was toggled, records the scene's
    /// states; later calls restore them.
    /// </summary>
    public void Init()
    {
        if (_initialStates == null)
        {
            _initialStates = new Dictionary<GameObject, bool>();
            foreach (Transform child in transform)
            {
                _initialStates[child.gameObject] = child.gameObject.activeSelf;
            }
            return;
        }

        foreach (KeyValuePair<GameObject, bool> initialState in _initialStates)
        {
            if (initialState.Key != null)
            {
                initialState.Key.SetActive(initialState.Value);
            }
        }
    }

    public void Toggle(string state)
    {
        foreach (Transform child in transform)
        {
            if (state == null || child.name == state)
            {
                child.gameObject.SetActive(!child.gameObject.activeSelf);
            }
        }
    }
}
