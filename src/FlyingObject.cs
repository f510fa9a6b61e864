/*
 * Moves one UI image along an arched path across the canvas, optionally cycling sprite frames,
 * pulsing its scale and fading it, then destroys itself. A caller sets the public tuning fields,
 * then calls SetSprites, SetParams and finally Fly. Without an Animator, Fly starts the iTween
 * tweens at once through OnAppearAnimationFinish. On arrival iTween calls TargetReached by name,
 * which stops frame cycling, runs the callback and schedules destruction.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class FlyingObject : MonoBehaviour
{
    public enum FadeType
    {
        None,
        FadeIn,
        FadeOut
    }

    [SerializeField] private Image _image;

    public float peakOffset = 100f;
    public float itemMaxScale = 1.2f;
    public float itemLoopTime = 5f;
    public float flyingTime = 10f;
    public float fadeTime = 0.1f;

    private Vector3 _beginPos;
    private Vector3 _endPos;
    private Vector3 _beginDir;
    private Vector3 _endDir;
    private float _duration;
    private RectTransform _imageRectTransform;
    private System.Action _callback;
    
    private List<Sprite> sprites;

    private FadeType fade;
    private bool scale;

    private float timeForChangeSprite;
    private int spriteIndex;

    private bool targetReached;

    private Animator _animator;

    private void Awake()
    {
        _imageRectTransform = _image.gameObject.GetComponent<RectTransform>();
        _image.gameObject.SetActive(false);
        _animator = GetComponent<Animator>();
    }

    public void Fly(Vector3 from, Vector3 to, System.Action callback = null)
    {
        // Only x and y are kept; z becomes 0, so the path lies in the canvas plane.
        _beginPos = new Vector3(from.x, from.y);
        _endPos = new Vector3(to.x, to.y);

        _callback = callback;

        if (_animator == null)
        {
            OnAppearAnimationFinish();
        }
    }

    private void OnAppearAnimationFinish()
    {
        float waitDuration = 0;
        float flyingDuration = flyingTime - waitDuration;

        // The motion is linear along the five points from CalculatePoints, runs in local space and
        // ignores Time.timeScale. On completion iTween sends the TargetReached message to this
        // object.
        iTween.MoveTo(gameObject, iTween.Hash("path", CalculatePoints(), "movetopath", false, "time", flyingDuration, "easetype", iTween.EaseType.linear, "oncomplete", "TargetReached", "islocal", true, "ignoretimescale", true));

        if (scale)
        {
            // Scale starts at zero and ping-pongs to itemMaxScale in half the flight time, so it
            // peaks at mid-flight and is back at zero on arrival.
            _image.transform.localScale = new Vector3(0f, 0f, 1f);

            iTween.ScaleTo(_image.gameObject, iTween.Hash("scale", new Vector3(itemMaxScale, itemMaxScale, 1), "time", flyingDuration * 0.5f, "looptype", "pingPong", "easetype", iTween.EaseType.linear, "ignoretimescale", true));
        }
        else
        {
            _image.gameObject.transform.localScale = Vector3.one;
        }

        if (fade == FadeType.FadeIn)
        {
            ChangeAlpha(0f);
            // fadeTime is a fraction of the flight, not seconds. With a 1 s flight and 0.1, alpha
            // rises from 0 to 1 over the first 0.1 s via ChangeAlpha.
            iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", flyingDuration * fadeTime, "onupdate", "ChangeAlpha", "easetype", iTween.EaseType.linear, "ignoretimescale", true));
        }

        if (fade == FadeType.FadeOut)
        {
            ChangeAlpha(1f);
            // The fade-out is delayed so that it fills the last fadeTime share of the flight. A 1
            // s flight with 0.1 waits 0.9 s, then fades over 0.1 s.
            iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", flyingDuration * fadeTime, "delay", flyingDuration * (1 - fadeTime), "onupdate", "ChangeAlpha", "easetype", iTween.EaseType.linear, "ignoretimescale", true));
        }
        else
        {
            ChangeAlpha(1f);
        }
    }

    public void SetSprites(List<Sprite> list)
    {
        // A null or empty list keeps whatever sprites were set before, but the frame index and the
        // frame interval are still reset.
        if (list != null && list.Count > 0)
        {
            sprites = list;

            // display first image immediately
            if (sprites[0] != null)
            {
                _image.sprite = sprites[0];
                _imageRectTransform.sizeDelta = new Vector2(sprites[0].texture.width, sprites[0].texture.height);
                _image.gameObject.SetActive(true);
            }
            else
            {
                _image.sprite = null;
            }
        }

        spriteIndex = 0;
        if (sprites != null && sprites.Count > 0)
        {
            // Each frame shows for itemLoopTime divided by the frame count. For example, a Coin
            // loop of 0.25 s over 5 sprites gives 0.05 s per frame.
            timeForChangeSprite = itemLoopTime / sprites.Count;
        }
        else
        {
            timeForChangeSprite = 0;
        }
    }

    public void SetParams(FadeType f, bool s)
    {
        fade = f;
        scale = s;
    }


    Vector3[] CalculatePoints()
    {
        // The apex sits peakOffset above the higher endpoint, lowered if needed so that the
        // image's top edge at its largest scale stays below the canvas top. Example: ends at y 0
        // and 200 give 300; with yMax 320 and an 80-high image at scale 1.2, 300 + 48 reaches 320,
        // so the apex becomes 272.
        float peakHeight = Mathf.Max(_beginPos.y, _endPos.y) + peakOffset;

        RectTransform canvasRectTransform = M.UI.flyingCanvas.gameObject.GetComponent<RectTransform>();
        float upperLimit = canvasRectTransform.rect.yMax;

        if (peakHeight + _imageRectTransform.rect.height / 2 * (scale?itemMaxScale:1) >= upperLimit)
        {
            peakHeight = upperLimit - _imageRectTransform.rect.height / 2 * (scale ? itemMaxScale : 1);
        }

        // The inner points sit at a quarter, a half and three quarters of the horizontal span. For
        // (0,0) to (400,200) with apex 300 they are (100,225), (200,300) and (300,275).
        Vector3 q2 = new Vector3(0, 0, 0);  // Quadratic bazier / first control point
        q2.x = _beginPos.x + (_endPos.x - _beginPos.x) * 0.25f;
        q2.y = _beginPos.y + (peakHeight - _beginPos.y) * 0.75f;

        Vector3 q3 = new Vector3(0, 0, 0);   // Quadratic bazier / second control point
        q3.x = _beginPos.x + (_endPos.x - _beginPos.x) * 0.5f;
        q3.y = peakHeight;

        Vector3 q4 = new Vector3(0, 0, 0);   // Quadratic bazier / third control point
        q4.x = _beginPos.x + (_endPos.x - _beginPos.x) * 0.75f;
        q4.y = _endPos.y + (q3.y - _endPos.y) * 0.75f;

        Vector3[] pointToPath = { _beginPos, q2, q3, q4, _endPos };
        return pointToPath;
    }
    void ChangeAlpha(float value)
    {
        if (value < 0)
            value = 0;
        if (value > 1)
            value = 1;

        Color color = _image.color;
        color.a = value;
        _image.color = color;
    }

    private void TargetReached()
    {
        targetReached = true;

        // Destruction waits one frame in the coroutine rather than happening inside the iTween
        // completion call.
        if (_callback != null)
            _callback();

        StartCoroutine(WaitAndDestroy());
    }

    IEnumerator WaitAndDestroy()
    {
        yield return null;
        Destroy(gameObject);
    }

    private void Update()
    {
        if (sprites != null && sprites.Count > 0 && !targetReached)
        {
            timeForChangeSprite = timeForChangeSprite - Time.deltaTime;
            if (timeForChangeSprite <= 0)
            {
                timeForChangeSprite = itemLoopTime / sprites.Count;

                spriteIndex = spriteIndex + 1;
                if (spriteIndex >= sprites.Count)
                {
                    spriteIndex = 0;
                }

                // A null entry hides the image for that frame; a non-null entry resizes the image
                // to its texture and shows it.
                _image.sprite = sprites[spriteIndex];

                if (_image.sprite != null)
                {
                    _imageRectTransform.sizeDelta = new Vector2(sprites[spriteIndex].texture.width, sprites[spriteIndex].texture.height);
                    _image.gameObject.SetActive(true);
                }
                else
                {
                    _image.gameObject.SetActive(false);
                }
            }
        }
    }
}
