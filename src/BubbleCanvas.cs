/*
 * Places speech bubbles on this canvas next to the world points of their speakers and spreads them
 * sideways so they do not overlap. ShowBubble replaces any bubble the speaker already has,
 * instantiates the prefab under this canvas, fills it with text or sprites, adds it to bubbles and
 * realigns at once. AlignBubbles maps each speaker point into canvas-local space and builds a
 * bubble-sized rect around it. It clamps each rect to the canvas bounds taken in Start, runs
 * several overlap passes over the rects, then gives every bubble its new center. The story and
 * tutorial variants set extra flags or store yes/no callbacks before calling ShowBubble.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BubbleCanvas : MonoBehaviour
{
    public GameObject bubblePrefab;
    public List<Bubble> bubbles = new List<Bubble>();

    /// <summary>
    /// Set by AlignBubbles(true) so the work runs once in LateUpdate, after this frame's Updates
    /// have moved speakers; several deferred requests in one frame collapse into one pass.
    /// </summary>
    private bool mustAlign = false;

    /// <summary>
    /// Stored by ShowTutorialQuestion. TutorialYes and TutorialNo run one of them and then clear
    /// both, so a question's callbacks run at most once.
    /// </summary>
    private Action tutorialYes, tutorialNo;
    public void TutorialYes()
    {
        tutorialYes();
        tutorialYes = null;
        tutorialNo = null;
    }
    public void TutorialNo()
    {
        tutorialNo();
        tutorialYes = null;
        tutorialNo = null;
    }

    RectTransform canvasRT;
    /// <summary>
    /// Canvas bounds as a rect centered on the canvas's localPosition, in the units of the bubble
    /// rects. A 1920x1080 canvas at (0,0) gives x -960..960 and y -540..540. It is computed once in
    /// Start.
    /// </summary>
    Rect canvasR;
    void Start()
    {
        canvasRT = gameObject.GetComponent<RectTransform>();
        canvasR = new Rect();
        canvasR.position = new Vector2(canvasRT.localPosition.x - canvasRT.rect.width / 2, canvasRT.localPosition.y - canvasRT.rect.height / 2);
        canvasR.size = new Vector2(canvasRT.rect.width, canvasRT.rect.height);
    }

    /// <summary>
    /// Sets M.LM.storyBubble and opens the click-to-continue popup before showing the bubble with
    /// the same arguments.
    /// </summary>
    public Bubble ShowStoryBubble(BubbleSpeaker bs, object arg, Bubble.BubbleType type = Bubble.BubbleType.Simple, Bubble.TipType tipType = Bubble.TipType.Simple, bool flipH = false, bool flipV = false)
    {
        M.LM.storyBubble = true;
        M.UI.clickToContinuePopup.Open();
        return ShowBubble(bs, arg, type, tipType, flipH, flipV);
    }

    public Bubble ShowTutorialBubble(BubbleSpeaker bs, object arg, Bubble.BubbleType bubbleType)
    {
        return ShowBubble(bs, arg, bubbleType);
    }

    /// <summary>
    /// The yes/no callbacks are only stored here; the bubble itself is built like any other bubble.
    /// </summary>
    public Bubble ShowTutorialQuestion(object arg, Action yes, Action no, BubbleSpeaker bubbleSpeaker, Bubble.BubbleType bubbleType)
    {
        tutorialYes = yes;
        tutorialNo = no;
        return ShowBubble(bubbleSpeaker, arg, bubbleType);
    }

    public Bubble ShowBubble(BubbleSpeaker bs, object arg, Bubble.BubbleType type = Bubble.BubbleType.Simple, Bubble.TipType tipType = Bubble.TipType.Simple, bool flipH = false, bool flipV = false)
    {
        // There is already a bubble opened on this BubbleSpeaker that should be closed.
        if (bs != null && bs.bubble)
        {
            // Takes the speaker's old bubble out of the list before destroying it, so later
            // alignment does not see it.
            for (int i = 0; i < bubbles.Count; i++)
            {
                if (bubbles[i] == bs.bubble)
                {
                    bubbles.Remove(bs.bubble);
                    break;
                }
            }
            Destroy(bs.bubble.gameObject);
        }

        // With no speaker the bubble starts at the canvas-local origin.
        var localPosition = bs != null ? GetLocalPointByWorldPoint(bs.BubblePoint) : Vector3.zero;
        // The z value comes from the canvas's own localPosition, not from the converted point,
        // which always has z 0.
        localPosition.z = transform.localPosition.z;

        var bubbleObject = Instantiate(bubblePrefab);
        var bubble = bubbleObject.GetComponent<Bubble>();
        bubbleObject.transform.SetParent(gameObject.transform);
        bubbleObject.transform.localPosition = localPosition;
        bubbleObject.transform.localScale = new Vector3(1, 1, 1);
        bubble.SetTipType(tipType);
        // The bubble and its character point start at the same spot; AlignBubbles at the end of
        // this method moves the bubble away if needed.
        bubble.SetPositions(localPosition, localPosition);

        // A Compound bubble does not follow its speaker; AlignBubbles then anchors it at its
        // current local position.
        if (type == Bubble.BubbleType.Compound)
            bubble.MoveWithBubbleSpeaker(false);

        // A string becomes text, a single Sprite becomes a one-item list, and a List<Sprite> is
        // passed on as is. Any other type leaves the content unset. Flips are applied only when
        // arg is not null.
        if (arg != null)
        {
            Type argType = arg.GetType();

            if (arg.GetType() == typeof(string))
            {
                bubble.SetText((string)arg);
            }
            else if (arg.GetType() == typeof(Sprite))
            {
                List<Sprite> sprites = new List<Sprite>();
                sprites.Add((Sprite)arg);
                bubble.SetSprites(sprites);
            }
            else if (argType.IsGenericType && argType.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type elementType = argType.GetGenericArguments()[0];
                if (elementType == typeof(Sprite))
                {
                    List<Sprite> sprites = (List<Sprite>)arg;
                    bubble.SetSprites(sprites);
                }
            }

            if (flipH)
                bubble.FlipH();

            if (flipV)
                bubble.FlipV();
        }

        // The link goes both ways, so the next ShowBubble for this speaker finds this bubble and
        // replaces it.
        bubble.SetSpeaker(bs);
        if(bs != null)
            bs.bubble = bubble;

        bubble.UpdateMoodValue();
        bubble.SetType(type);
        bubbles.Add(bubble);
        AlignBubbles();
        return bubble;
    }

    private void LateUpdate()
    {
        if (mustAlign == true)
        {
            mustAlign = false;
            AlignBubbles();
        }
    }

    /// <summary>
    /// Projects the world point to screen space with the main camera, then into this canvas's local
    /// space with the same camera. The returned z is always 0.
    /// </summary>
    public Vector3 GetLocalPointByWorldPoint(Vector3 point)
    {
        var screenPoint = M.CM.MainCamera.WorldToScreenPoint(point);
        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRT, screenPoint, M.CM.MainCamera, out localPos);
        return new Vector3(localPos.x, localPos.y, 0);
    }

    /// <summary>
    /// For a 200x100 bubble at (50,0), the rect spans x -50..150 and y -50..50.
    /// </summary>
    Rect GetLocalRectByLocalPoint(Bubble b, Vector3 localPoint)
    {
        return new Rect()
        {
            position = new Vector2(localPoint.x - b.GetSize().x / 2, localPoint.y - b.GetSize().y / 2),
            size = new Vector2(b.GetSize().x, b.GetSize().y)
        };
    }

    /// <summary>
    /// Rect.Overlaps uses strict comparisons, so rects placed edge to edge by the splitting code do
    /// not count as overlapping. With r1 at x 0..100 and r2 at x 60..160, area gets x 60 and width
    /// 40, so its center x is 80.
    /// </summary>
    bool Intersects(Rect r1, Rect r2, out Rect area)
    {
        area = new Rect();
        if(r2.Overlaps(r1, true) == true)
        {
            float right = Mathf.Min(r1.xMax, r2.xMax);
            float left = Mathf.Max(r1.xMin, r2.xMin);
            float top = Mathf.Min(r1.yMax, r2.yMax);
            float bottom = Mathf.Max(r1.yMin, r2.yMin);

            area.x = Mathf.Min(right, left);
            area.y = Mathf.Min(top, bottom);
            area.width = Mathf.Max(0, right - left);
            area.height = Mathf.Max(0, top - bottom);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Horizontally, a rect that sticks out is pulled fully inside and marked as pinned
    /// (canBePushed false). Vertically the pinned flag is not touched. With the canvas at y
    /// -540..540 and height 100, a rect at y -600 moves to y -590, so half of it hangs below the
    /// canvas. A rect with its top above 490 is moved so its top edge sits at 490.
    /// </summary>
    void FitToCanvas(int i, Rect[] targetLocalRects, bool[] canBePushed)
    {
        if(targetLocalRects[i].x < canvasR.x)
        {
            canBePushed[i] = false;
            targetLocalRects[i].x = canvasR.x;
        }
        else if(targetLocalRects[i].xMax > canvasR.xMax)
        {
            canBePushed[i] = false;
            targetLocalRects[i].x = canvasR.xMax - targetLocalRects[i].width;
        }

        if(targetLocalRects[i].y + targetLocalRects[i].height / 2 < canvasR.y)
        {
            targetLocalRects[i].y = canvasR.y - targetLocalRects[i].height / 2;
        }
        else if (targetLocalRects[i].yMax + targetLocalRects[i].height / 2 > canvasR.yMax)
        {
            targetLocalRects[i].y = canvasR.yMax - targetLocalRects[i].height - targetLocalRects[i].height / 2;
        }
    }

    /// <summary>
    /// Moves only rect i's x, against rect j or against i's own character point. If i ends at or
    /// left of j's right edge, i goes to the left side: its right edge meets i's character x when
    /// i's center is right of j's left edge, otherwise it meets j's left edge. If not, i goes to
    /// the right side: its left edge is set to i's character x or to j's right edge.
    /// </summary>
    void ConstrictRect(int i, int j, Rect[] targetLocalRects, Vector3[] characterLocalPositions)
    {
        if(targetLocalRects[i].x <= targetLocalRects[j].xMax && targetLocalRects[i].xMax <= targetLocalRects[j].xMax)
        {
            if (targetLocalRects[i].center.x > targetLocalRects[j].x)
                targetLocalRects[i].x = characterLocalPositions[i].x - targetLocalRects[i].width;
            else
                targetLocalRects[i].x = targetLocalRects[j].x - targetLocalRects[i].width;
        }
        else
        {
            if (targetLocalRects[i].center.x < targetLocalRects[j].xMax)
                targetLocalRects[i].x = characterLocalPositions[i].x;
            else
                targetLocalRects[i].x = targetLocalRects[j].xMax;
        }
    }

    /// <summary>
    /// With onLateUpdate true, the work is only scheduled for LateUpdate. The arrays run parallel
    /// to bubbles by index: aligned means a bubble's rect has been settled against another, and
    /// canBePushed false means it is pinned.
    /// </summary>
    public void AlignBubbles(bool onLateUpdate = false)
    {
        if (onLateUpdate)
        {
            mustAlign = true;
            return;
        }

        Rect[] targetLocalRects = new Rect[bubbles.Count];
        Vector3[] characterLocalPositions = new Vector3[bubbles.Count];
        bool[] aligned = new bool[bubbles.Count];
        bool[] canBePushed = new bool[bubbles.Count];

        // Find character's local positions
        for (int i = 0; i < bubbles.Count; i++)
        {
            // A destroyed bubble keeps default array entries and is skipped again in the final
            // loop.
            if (bubbles[i] == null)
                continue;

            canBePushed[i] = true;
            aligned[i] = false;

            BubbleSpeaker bs = bubbles[i].GetCharacter();
            var characterPointGlobal = Vector3.zero;

            if (bs != null) {
                characterPointGlobal = bs.BubblePoint;
            }

            // Compound bubbles are anchored at their own position instead of their speaker's
            // point.
            if (!bubbles[i].CanMoveWithBubbleSpeaker())
            {
                characterLocalPositions[i] = bubbles[i].transform.localPosition;
            }
            else
            {
                characterLocalPositions[i] = GetLocalPointByWorldPoint(characterPointGlobal);
                characterLocalPositions[i].z = bubbles[i].transform.localPosition.z;
            }

            targetLocalRects[i] = GetLocalRectByLocalPoint(bubbles[i], characterLocalPositions[i]);
            FitToCanvas(i, targetLocalRects, canBePushed);
        }

        // This pass goes from newest to oldest. Each free bubble looks for the first older rect it
        // overlaps. It is shifted beside that rect if the other one is pinned or aligned;
        // otherwise both are split at the overlap's center x. Both are then marked aligned.
        for (int i = bubbles.Count - 1; i >= 0; i--)
        {
            if (aligned[i]) continue;
            if (canBePushed[i] == false) continue;

            for (int j = i - 1; j >= 0; j--)
            {
                if (Intersects(targetLocalRects[i], targetLocalRects[j], out Rect area))
                {
                    if (!canBePushed[j] || aligned[j])
                    {
                        ConstrictRect(i, j, targetLocalRects, characterLocalPositions);
                        FitToCanvas(i, targetLocalRects, canBePushed);
                    }
                    else // both canBePushed and both can move from own positions
                    {
                        // Example: j at x 0..100 and i at x 60..160 overlap around x 80. Since j's
                        // center 50 is less than 80, j moves to -20..80 and i to 80..180.
                        if (targetLocalRects[j].center.x < area.center.x)
                        {
                            targetLocalRects[j].x = area.center.x - targetLocalRects[j].width;
                            targetLocalRects[i].x = area.center.x;
                        }
                        else
                        {
                            targetLocalRects[j].x = area.center.x;
                            targetLocalRects[i].x = area.center.x - targetLocalRects[i].width;
                        }

                        FitToCanvas(j, targetLocalRects, canBePushed);
                        FitToCanvas(i, targetLocalRects, canBePushed);
                    }

                    aligned[i] = true;
                    aligned[j] = true;
                    break;
                }
            }
        }

        // Each aligned or pinned rect settles the first newer rect it overlaps. That rect is
        // shifted beside it only if it is still free, and it is marked aligned in either case.
        for (int i = 0; i < bubbles.Count; i++)
        {
            if (aligned[i] || canBePushed[i] == false)
            {
                for (int j = i + 1; j < bubbles.Count; j++)
                {
                    if (Intersects(targetLocalRects[j], targetLocalRects[i], out Rect area))
                    {
                        if(aligned[j] == false && canBePushed[j] == true)
                        {
                            ConstrictRect(j, i, targetLocalRects, characterLocalPositions);
                            FitToCanvas(j, targetLocalRects, canBePushed);
                        }
                        aligned[j] = true;
                        break;
                    }
                }
            }
        }

        // Each bubble still free and unaligned checks the first newer rect it overlaps. It shifts
        // against that rect only if the other is aligned or pinned, and is then pinned and aligned
        // whether or not it moved.
        for (int i = 0; i < bubbles.Count; i++)
        {
            if (aligned[i] == false && canBePushed[i] == true)
            {
                for (int j = i + 1; j < bubbles.Count; j++)
                {
                    if (Intersects(targetLocalRects[j], targetLocalRects[i], out Rect area))
                    {
                        if (aligned[j] || canBePushed[j] == false)
                        {
                            ConstrictRect(i, j, targetLocalRects, characterLocalPositions);
                            FitToCanvas(i, targetLocalRects, canBePushed);
                        }
                        canBePushed[i] = false;
                        aligned[i] = true;
                        break;
                    }
                }
            }
        }

        // This last sweep checks every pair i<j and handles only the first overlap for each i. If
        // i can be pushed, the two are split at the overlap center as in the first pass. If not, j
        // is placed flush to i's left or right by comparing centers and is then pinned.
        for (int i = 0; i < bubbles.Count; i++)
        {
            for (int j = i + 1; j < bubbles.Count; j++)
            {
                if (Intersects(targetLocalRects[j], targetLocalRects[i], out Rect area))
                {
                    if(canBePushed[i])
                    {
                        if (targetLocalRects[j].center.x < area.center.x)
                        {
                            targetLocalRects[j].x = area.center.x - targetLocalRects[j].width;
                            targetLocalRects[i].x = area.center.x;
                        }
                        else
                        {
                            targetLocalRects[j].x = area.center.x;
                            targetLocalRects[i].x = area.center.x - targetLocalRects[i].width;
                        }
                    }
                    else
                    {
                        if (targetLocalRects[i].center.x > targetLocalRects[j].center.x)
                        {
                            targetLocalRects[j].x = targetLocalRects[i].x - targetLocalRects[j].width;
                        }
                        else
                        {
                            targetLocalRects[j].x = targetLocalRects[i].xMax;
                        }
                        canBePushed[j] = false;
                    }
                    
                    FitToCanvas(i, targetLocalRects, canBePushed);
                    break;
                }
            }
        }

        // Null entries are skipped here as well. Each bubble gets its rect center plus its
        // character point.
        for (int i = 0; i < bubbles.Count; i++)
        {
            if (bubbles[i] == null)
                continue;
            bubbles[i].SetPositions(targetLocalRects[i].center, characterLocalPositions[i]);
        }
    }

    /// <summary>
    /// Destroys every live bubble object and then empties the list.
    /// </summary>
    public void RemoveAllBubbles()
    {
        for(int i = 0; i< bubbles.Count; i++)
        {
            if (bubbles[i] != null) Destroy(bubbles[i].gameObject);
        }
        bubbles.Clear();
    }
    public void ShowAllBubbles()
    {
        for(int i = 0; i< bubbles.Count; i++)
        {
            bubbles[i].ShowBubble();
        }
    }
    /// <summary>
    /// Each pass works on bubbles[0], and only null entries are removed here. The loop moves past a
    /// live bubble only once bubbles[0] changes.
    /// </summary>
    public void HideAllBubbles()
    {
        while (bubbles.Count > 0)
        {
            Bubble b = bubbles[0];
            if (b != null)
            {
                b.HideBubble();
            }
            else
            {
                bubbles.RemoveAt(0);
            }
        }
        bubbles.Clear();
    }
}
