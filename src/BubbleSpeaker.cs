/*
 * Keeps an attached bubble placed over a speaker point on the bubble canvas. Init caches the
 * transform, an optional Customer and a direct child named BubblePoint. The BubblePoint property
 * runs Init itself when needed, so it can be read before Start. When the Customer has an order
 * target, that target's point is used instead of this object's own. Update moves the bubble only
 * on frames where this object's position changed.
 */
using UnityEngine;

public class BubbleSpeaker : MonoBehaviour
{
    [HideInInspector]
    public Bubble bubble;
    protected string _bubblePointName = "BubblePoint";
    private Vector3 _previousPosition;
    private Customer _customer;
    [HideInInspector]
    public Transform bubblePointTransform;
    private Transform _currentSpeakerTransform;
    private Transform cachedTransform;

    private bool _initialized = false;

    void Start()
    {
        Init();
    }

    public void Init()
    {
        cachedTransform = transform;
        _customer = GetComponent<Customer>();
        // Only direct children are checked, and Find with a plain name also searches direct
        // children, so a match here yields a transform.
        for (int i = 0; i < cachedTransform.childCount; i++)
        {
            if (cachedTransform.GetChild(i).name == _bubblePointName)
            {
                bubblePointTransform = transform.Find(_bubblePointName);
                break;
            }
        }
        _initialized = true;
    }

    public virtual Vector3 BubblePoint
    {
        get {
            if (!_initialized)
            {
                Init();
            }
            _currentSpeakerTransform = null;
            if (_customer != null && _customer.orderTarget != null)
            {
                // The target may have no BubblePoint child, leaving this null; the check below
                // then falls back to this object's own point.
                _currentSpeakerTransform = _customer.orderTarget.bubbleSpeaker.bubblePointTransform;
            }
            else if (bubblePointTransform != null)
            {
                _currentSpeakerTransform = bubblePointTransform;
            }
            else
            {
                _currentSpeakerTransform = cachedTransform;
            }
            if (_currentSpeakerTransform == null)
            {
                M.DM.LogWarning($"BubbleSpeaker {name} has no Bubble Point");
                _currentSpeakerTransform = bubblePointTransform != null ? bubblePointTransform : cachedTransform;
            }

            return _currentSpeakerTransform.position;
        }
    }

    private void Update()
    {
        // _previousPosition starts at zero, so the first frame places the bubble unless the object
        // sits at the origin.
        if (bubble != null && _previousPosition != transform.position)
        {
            Vector3 bubbleHolderPosition = M.UI.bubbleCanvas.GetLocalPointByWorldPoint(BubblePoint);
            // Keeps the canvas's own depth, so the converted point supplies only x and y.
            bubbleHolderPosition.z = M.UI.bubbleCanvas.transform.localPosition.z;
            bubble.SetPositions(bubbleHolderPosition, bubbleHolderPosition);
        }
        _previousPosition = transform.position;
    }
}
