/*
 * Registers its target object with the hint system once, checking each frame until that system
 * reports it is initialized.
 */
using UnityEngine;

public class HintPoint : MonoBehaviour
{
    [SerializeField] private GameObject _targetGameObject;

    private bool _isRegistered;

    private void Update()
    {
        if (_isRegistered || !M.HM.Initialized)
        {
            return;
        }

        Register();
    }

    private void Register()
    {
        // Without a target the flag stays false, so both the warning and the attempt repeat every
        // frame.
        if (_targetGameObject == null)
        {
            M.DM.LogWarning("Hint Point: "+name+" target is not set");
            return;
        }

        M.HM.RegisterHintPoint(_targetGameObject,this);
        _isRegistered = true;
    }
}
