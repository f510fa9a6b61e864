/*
 * Bubble speaker whose bubble anchors at a child named TutorialPoint, or at its own position when
 * there is no such child.
 */
using UnityEngine;

public class TutorialPoint : BubbleSpeaker {
    private void Start()
    {
        _bubblePointName = "TutorialPoint";
    }

    override public Vector3 BubblePoint
    {
        get
        {
            Transform point = transform.Find(_bubblePointName);
            if(point == null)
                point = transform;

            return point.position;
        }
    }
}
