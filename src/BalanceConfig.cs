/*
 * Holds inspector-tuned timing values for staff actions and customer behaviour, and exposes them
 * as read-only properties.
 */
using UnityEngine;

public class BalanceConfig : MonoBehaviour {
    
    /// <summary>
    /// These are plain floats with no range checks, so a zero or negative value set in the
    /// inspector passes through unchanged.
    /// </summary>
    [Header("Operative actions time")]
    [SerializeField] private float _cleaningTime;
    [SerializeField] private float _workTime;
    [SerializeField] private float _serveTime;
    [SerializeField] private float _serveWithTextTime;
    [SerializeField] private float _checkoutTime;

    [Header("Customer actions time")]
    [SerializeField] private float _tableEatTime;
    [SerializeField] private float _storyCustomerTableEatTime;
    [SerializeField] private float _boatAwayTime;
    [SerializeField] private float _thinkTime;
    [SerializeField] private float _firstCustomerThinkTime;
    [SerializeField] private float _simpleServiceRenewDelay;
    [SerializeField] private float _serviceConsumeTime;

    /// <summary>
    /// The properties have getters only, so the backing fields are set solely through
    /// serialization.
    /// </summary>
    public float CleaningTime { get { return _cleaningTime; } }
    public float WorkTime { get { return _workTime; } }
    public float ServeTime { get { return _serveTime; } }
    public float ServeWithTextTime { get { return _serveWithTextTime; } }
    public float CheckoutTime { get { return _checkoutTime; } }
    public float TableEatTime { get { return _tableEatTime; } }
    public float StoryCustomerTableEatTime { get { return _storyCustomerTableEatTime; } }
    public float BoatAwayTime { get { return _boatAwayTime; } }
    public float ThinkTime { get { return _thinkTime; } }
    public float FirstCustomerThinkTime { get { return _firstCustomerThinkTime; } }
    public float SimpleServiceRenewDelay { get { return _simpleServiceRenewDelay; } }
    public float ServiceConsumeTime { get { return _serviceConsumeTime; } }
}
