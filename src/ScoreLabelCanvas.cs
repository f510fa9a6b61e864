/*
 * Places floating score, bonus and warning labels over world points and keeps them from stacking
 * on each other. Each label is taken from one of three pools built in Start and placed at the
 * canvas-local point under a BubbleSpeaker's BubblePoint. It is then shown and inserted at the
 * head of scoreLabels. UpdateScoreLabelPositions walks that list newest first and asks overlapping
 * older labels to Move upward. Labels remove themselves from the list when their fade ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class ScoreLabelCanvas : MonoBehaviour
{
    [SerializeField]
    private GameObject scoreLabelPrefab;
    [SerializeField]
    private GameObject bonusLabelPrefab;
    [SerializeField]
    private GameObject warningLabelPrefab;
    private RectTransform canvasRT;
    public Transform CachedTransform { get; private set; }
    public List<ScoreLabel> scoreLabels = new List<ScoreLabel>();
    public BonusLabelPool bonusLabelPool;
    public BonusLabelPool warningLabelPool;
    public ScoreLabelPool scoreLabelPool;
    private void Start()
    {
        // The pools are created here, so every Show call depends on Start having run first.
        CachedTransform = transform;
        canvasRT = this.gameObject.GetComponent<RectTransform>();
        bonusLabelPool = new BonusLabelPool();
        bonusLabelPool.Init(bonusLabelPrefab, -1, 10, CachedTransform);
        warningLabelPool = new BonusLabelPool();
        warningLabelPool.Init(warningLabelPrefab, -1, 5, CachedTransform);
        scoreLabelPool = new ScoreLabelPool();
        scoreLabelPool.Init(scoreLabelPrefab, -1, 5, CachedTransform);
    }
    private Vector3 GetLocalPointByWorldPoint(Vector3 point)
    {
        // Converts the world point to a screen point through the main camera, then to this
        // canvas's local space. The z is dropped here, and callers replace it with the canvas's
        // own z.
        Vector3 screenPos = M.CM.MainCamera.WorldToScreenPoint(point);
        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRT, screenPos, M.CM.MainCamera, out localPos);
        return new Vector3(localPos.x, localPos.y, 0f);
    }
    public void ShowScoreLabel(BubbleSpeaker bs, int score)
    {
        ScoreLabel sl = scoreLabelPool.GetFromPool();
        sl.Init();
        Vector3 pos = GetLocalPointByWorldPoint(bs.BubblePoint);
        pos.z = transform.localPosition.z;
        sl.CachedTransform.localPosition = pos;
        sl.CachedTransform.localScale = new Vector3(1f, 1f, 1f);
        sl.Show(score.ToString());
        // The newest label goes first, so it keeps its place and older ones are pushed aside.
        scoreLabels.Insert(0, sl);
        UpdateScoreLabelPositions();
    }
    public void ShowScoreLabel(BubbleSpeaker bs, int score, string label)
    {
        ShowBonusLabel(bs, label, score.ToString(), bonusLabelPool);
    }
    private void ShowBonusLabel(BubbleSpeaker bs, string label, string score, BonusLabelPool pool)
    {
        BonusLabel bl = pool.GetFromPool();
        bl.Init();
        Vector3 pos = GetLocalPointByWorldPoint(bs.BubblePoint);
        pos.z = transform.localPosition.z;
        bl.CachedTransform.localPosition = pos;
        bl.CachedTransform.localScale = new Vector3(1f, 1f, 1f);
        bl.Show(label, score);
        // Bonus and warning labels share the score label list, so they take part in the same
        // overlap pass.
        scoreLabels.Insert(0, bl);
        UpdateScoreLabelPositions();
    }
    public void ShowWarningLabel(BubbleSpeaker bs, string label)
    {
        ShowBonusLabel(bs, label, "", warningLabelPool);
    }
    /// <summary>
    /// Every pair (i, j) with j later in the list, and so older, is tested using the offsets
    /// accumulated so far, and an overlap pushes j up by the overlap height plus 2. For example,
    /// two labels whose rects overlap vertically by 30 give j an offset of 32. A third label that
    /// then overlaps j's shifted rect is pushed further. Only labels that received an offset are
    /// moved.
    /// </summary>
    public void UpdateScoreLabelPositions()
    {
        bool[] moved = new bool[scoreLabels.Count];
        Vector2[] offset = new Vector2[scoreLabels.Count];
        for (int i = 0; i < moved.Length; i++)
        {
            moved[i] = false;
            offset[i] = new Vector2(0, 0);
        }
        for (int i = 0; i < scoreLabels.Count; i++)
        {
            for (int j = i + 1; j < scoreLabels.Count; j++)
            {
                Rect intersection;
                if (Intersects(GetRect(scoreLabels[i].rectTransform, offset[i]), GetRect(scoreLabels[j].rectTransform, offset[j]), out intersection))
                {
                    moved[j] = true;
                    offset[j].x += 0f;
                    offset[j].y += intersection.height + 2;
                }
            }
        }
        for (int i = 0; i < scoreLabels.Count; i++)
        {
            if (moved[i])
            {
                scoreLabels[i].Move(offset[i]);
            }
        }
    }
    private Rect GetRect(RectTransform rt, Vector2 offset)
    {
        // Treats localPosition plus the pending offset as the rect's corner and sizeDelta as its
        // size.
        Rect rect = new Rect();
        rect.position = new Vector2(rt.localPosition.x + offset.x, rt.localPosition.y + offset.y);
        rect.size = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y);
        return rect;
    }
    private bool Intersects(Rect r1, Rect r2, out Rect area)
    {
        area = new Rect();

        // allowInverse lets rects with negative size still count as overlapping. The caller only
        // reads the height of the returned area.
        if (r2.Overlaps(r1, true))
        {
            float right = Mathf.Min(r1.xMax, r2.xMax);
            float left = Mathf.Max(r1.xMin, r2.xMin);
            float top = Mathf.Min(r1.yMax, r2.yMax);
            float bottom = Mathf.Max(r1.yMin, r2.yMin);
            area.x = Mathf.Min(right, left);
            area.y = Mathf.Min(top, bottom);
            area.width = Mathf.Max(0f, right - left);
            area.height = Mathf.Max(0f, top - bottom);
            return true;
        }
        return false;
    }
}
