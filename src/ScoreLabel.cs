/*
 * Animates one floating score label. Show fades the text alpha from 1 to 0 over lifeTime while
 * sliding the label moveOffsetY units up. When the fade reaches zero, the label removes itself
 * from the canvas list and goes back to the pool. Move lets the owning canvas push a live label
 * aside without restarting its life: the label hops to a shifted start, then
 * ContinueNormalMovement finishes the climb in the time left. elapsedTime is counted in Update and
 * reset only on return to the pool, and both methods use it to find how much of lifeTime remains.
 */
using UnityEngine;
using UnityEngine.UI;
public class ScoreLabel : MonoBehaviour
{
    public Text scoreText;
    public float lifeTime = 1f;
    public int moveOffsetY = 60;
    public RectTransform rectTransform;
    private LayoutGroup _layoutGroup;
    public Vector3 startMovementPosition;
    private Vector3 endMovementPosition;
    private float elapsedTime;
    public Transform CachedTransform { get; private set; }
    private bool _initialized;
    public bool Initialized
    {
        get
        {
            return _initialized;
        }
    }
    /// <summary>
    /// Runs only once per instance: it caches the transform, RectTransform and LayoutGroup, and
    /// Show calls it lazily, so a pooled label that is reused skips the lookups.
    /// </summary>
    public void Init()
    {
        if (Initialized) return;
        CachedTransform = gameObject.transform;
        rectTransform = this.gameObject.GetComponent<RectTransform>();
        _layoutGroup = GetComponent<LayoutGroup>();
        _initialized = true;
    }
    public void Show(string score)
    {
        if (!Initialized) Init();
        scoreText.text = "";
        // A null or empty score leaves the text blank rather than showing a lone plus sign.
        if (!string.IsNullOrEmpty(score))
            scoreText.text = "+" + score;
        iTween.ValueTo(gameObject,
                    iTween.Hash("from", 1f, "to", 0f,
                                "time", lifeTime,
                                "onupdate", "UpdateAlpha",
                                "easetype", iTween.EaseType.easeInQuart));
        startMovementPosition = new Vector3(CachedTransform.localPosition.x, CachedTransform.localPosition.y, CachedTransform.localPosition.z);
        endMovementPosition = new Vector3(CachedTransform.localPosition.x, CachedTransform.localPosition.y + moveOffsetY, CachedTransform.localPosition.z);
        iTween.MoveTo(gameObject, iTween.Hash("position", endMovementPosition, "time", lifeTime, "easetype", iTween.EaseType.linear, "islocal", true));
        // Forces a canvas update and a horizontal layout so the LayoutGroup lays out the new text
        // now rather than on the next layout pass.
        Canvas.ForceUpdateCanvases();
        _layoutGroup.SetLayoutHorizontal();
    }
    public void Move(Vector2 offset)
    {
        iTween.Stop(gameObject);
        // The fade restarts from the current alpha for the remaining life. For example, lifeTime 1
        // with 0.3 s elapsed gives a 0.7 s fade, so the label still vanishes on its original
        // schedule.
        float scoreTimeLeft = (lifeTime - elapsedTime);
        iTween.ValueTo(gameObject,
            iTween.Hash("from", scoreText.color.a, "to", 0f,
                        "time", scoreTimeLeft,
                        "onupdate", "UpdateAlpha",
                        "easetype", iTween.EaseType.easeInQuart));
        // The climb vector is kept, so the new end stays moveOffsetY above the shifted start.
        Vector3 step = endMovementPosition - startMovementPosition;
        startMovementPosition = new Vector3(CachedTransform.localPosition.x + offset.x, CachedTransform.localPosition.y + offset.y, CachedTransform.localPosition.z);
        endMovementPosition = new Vector3(startMovementPosition.x + step.x, startMovementPosition.y + step.y, CachedTransform.localPosition.z);
        // A 0.2 s hop to the shifted start, whose oncomplete resumes the climb toward the new end.
        iTween.MoveTo(gameObject, iTween.Hash("position", startMovementPosition, "time", 0.2, "easetype", iTween.EaseType.linear, "islocal", true, "oncomplete", "ContinueNormalMovement"));
    }
    public void ContinueNormalMovement()
    {
        float scoreTimeLeft = (lifeTime - elapsedTime);
        if (scoreTimeLeft > 0)
            iTween.MoveTo(gameObject, iTween.Hash("position", endMovementPosition, "time", scoreTimeLeft, "easetype", iTween.EaseType.linear, "islocal", true));
    }
    private void DestroyMe()
    {
        iTween.Stop(gameObject);
        M.UI.scoreLabelCanvas.scoreLabels.Remove(this);
        elapsedTime = 0f;
        ReturnToPool();
    }
    protected virtual void ReturnToPool()
    {
        M.UI.scoreLabelCanvas.scoreLabelPool.ReturnToPool(this);
    }
    protected virtual void UpdateAlpha(float value)
    {
        Color c = scoreText.color;
        c.a = value;
        scoreText.color = c;
        // Within this class, reaching zero alpha is the only call into DestroyMe, so the label
        // lives as long as its fade tween.
        if (c.a <= 0f)
        {
            DestroyMe();
        }
    }
    public virtual void Update()
    {
        elapsedTime += Time.deltaTime;
    }
}
