/*
 * Drives one speech bubble on a UI canvas. For each BubbleType it switches which backgrounds,
 * tips, text, item rows, hearts or compound items are active, computes bubbleSize from their
 * measured sizes, and copies that size to bubbleRT and the BoxCollider2D. Showing, hiding and
 * resizing run as iTween value tweens that call SetAlpha, SetWidth and SetHeight by name, and
 * these scale against the shared _scaleXMax and _scaleYMax. Awake must run SetPositions before any
 * UpdateByType, because UpdateTipPosition picks the _tipRT and tipMarginY that the layout reads.
 * Setters only store data until Start sets initialized; after that Update eases toward
 * targetLocalPosition and cycles Thought sprites.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Expects every serialized reference to be assigned and a BoxCollider2D on the same GameObject,
/// since Awake reads them without checks. Callers place the bubble through SetPositions, and Update
/// then moves it there.
/// </summary>
public class Bubble : MonoBehaviour
{
    /// <summary>
    /// Heart fill thresholds shared by all bubbles. A last heart whose fraction is at or below
    /// heartMinThreshold shakes, and fractions are divided by heartMaxThreshold, so 0.7 or more
    /// shows a full heart mask.
    /// </summary>
    public static float heartMinThreshold = 0.1f;
    public static float heartMaxThreshold = 0.7f;

    /// <summary>
    /// Selects the layout branch in UpdateByType. Only Simple and SimpleNoTip are resized by
    /// UpdateSize when the font changes, and only Fill and Hearts relayout when the mood is
    /// updated.
    /// </summary>
    public enum BubbleType
    {
        Simple,
        Hearts,
        Fill,
        Thought,
        Compound,
        Mind,
        SimpleNoTip,
        TutorialQuestion,
        TutorialQuestionNoTip
    }
    /// <summary>
    /// Chooses the tip in UpdateTipPosition. SimpleCentered pins tipSimpleRT at x 0, Mind moves
    /// mindTipRT, and the others slide tipSimpleRT toward the speaker. SimpleLong, Jagged and Tilt
    /// then use their own RectTransform as _tipRT.
    /// </summary>
    public enum TipType
    {
        Simple,
        SimpleLong,
        SimpleCentered,
        Mind,
        Jagged,
        Tilt
    }
    /// <summary>
    /// Seconds each Thought sprite stays before Update moves to the next. It is measured with
    /// Time.time, so unlike the tweens it follows the time scale.
    /// </summary>
    public float thoughtDelayBetweenSprites = 0.6f;
    public int heartShakeDistance = 2;
    public float heartShakeFrequency = 0.08f;
    public int fontSize = 25;
    public float iconsScale = 0.75f;
    public int textRectWidth = 300;
    /// <summary>
    /// Added to the bubble width but not to backgroundsRT, so with the default -9 the bubble box is
    /// 9 units narrower than its background.
    /// </summary>
    public float globalWidthOffset = -9;
    public Vector2 globalMargin = new Vector2(28, 28);
    public Vector2 textMargin = new Vector2(14, 6);
    public Vector2 mindMargin = new Vector2(50, 100);
    /// <summary>
    /// Public, but UpdateTipPosition overwrites it with the active tip's height minus 12.5, so the
    /// inspector value only lasts until Awake calls SetPositions.
    /// </summary>
    public float tipMarginY = 10;
    public int tipMinMarginX = 35;
    public float mindTipMinMarginX = 20;
    public float mindTipMarginY = 10;
    public float tutorialOffsetX = 50;
    public float tutorialOffsetY = 50;
    public Color fillColor;
    public Sprite normalBackground;
    public Sprite normalBackgroundMask;
    public Sprite mindBackground;
    public Sprite mindTipSmall;
    public Sprite mindTipBig;
    public Sprite tutorialArrow;
    public Texture thoughtBackground;
    public Texture heart_filled, heart_filling_bg, heart_filling;
    public Font font;
    /// <summary>
    /// Extra height added to the layout only when the type is Hearts.
    /// </summary>
    public float heartsOverlapping = 27;
    /// <summary>
    /// Duration of the fade and scale tweens in ShowBubble and HideBubble. alignTime is the
    /// MoveUpdate time that Update passes on every frame.
    /// </summary>
    public float showTime = 0.35f;
    public float alignTime = 1;
    /// <summary>
    /// Last computed layout size. GetSize returns it, the show tweens use it as full size, and
    /// UpdateByType copies it to the box collider.
    /// </summary>
    private Vector2 bubbleSize = new Vector2(104, 96);
    public BubbleSpeaker speaker;

    [Header("Backgrounds")]
    [SerializeField]
    private RectTransform textRT;
    [SerializeField]
    private LayoutElement textLE;
    [SerializeField]
    private ContentSizeFitter textCSF;
    [SerializeField]
    private Text textT;
    [SerializeField]
    private RectTransform backgroundsRT;
    [SerializeField]
    private RectTransform rectangularRT;
    [SerializeField]
    private Image rectangularI;
    [SerializeField]
    private RectTransform rectangularMaskRT;
    [SerializeField]
    private Image rectangularMaskImageI;
    [SerializeField]
    private RectTransform rectangularMaskImageRT;
    [SerializeField]
    private RawImage roundedRI;
    [SerializeField]
    private RawImage iconRI;

    [Header("Bubble Tips")]
    [SerializeField]
    private RectTransform tipSimpleRT;
    [SerializeField]
    private RectTransform tipSimpleLongRT;
    [SerializeField]
    private RectTransform tipJaggedRT;
    [SerializeField]
    private RectTransform tipLongRightRT;
    [SerializeField]
    private RectTransform mindTipRT;
    [SerializeField]
    private Image mindTipBigRI;
    [SerializeField]
    private Image mindTipSmallRI;
    [SerializeField]
    private RawImage tipRI;
    [SerializeField]
    private RawImage tipMaskImageRI;
    [SerializeField]
    private RectTransform tipMaskImageRT;
    [SerializeField]
    private RectTransform tipMaskRT;

    [Header("Hearts layout")]
    [SerializeField]
    private RectTransform heartsLayoutRT;
    /// <summary>
    /// Fixed pool of heart slots. The mood decides how many are active, so a mood above the array
    /// length fills every slot.
    /// </summary>
    [SerializeField]
    private BubbleHeartContainer[] heartContainers;
    private ContentSizeFitter heartContentSizeFitter;
    private HorizontalLayoutGroup heartLayoutGroup;

    [Header("Items")]
    [SerializeField]
    private RectTransform compoundItemsRT;
    private HorizontalLayoutGroup compoundItemsLayoutGroup;
    [SerializeField]
    private RectTransform itemsRT;
    [SerializeField]
    private RectTransform leftItemRT;
    [SerializeField]
    private RawImage leftItemRI;
    [SerializeField]
    private RectTransform signRT;
    [SerializeField]
    private Text signT;
    [SerializeField]
    private RectTransform rightItemRT;
    [SerializeField]
    private RawImage rightItemRI;
    [SerializeField]
    private RectTransform bubbleRT;
    /// <summary>
    /// Local position the right compound item returns to before each merge animation. No code here
    /// changes it, so it stays at the origin.
    /// </summary>
    private Vector3 rightItemOriginalPosition = new Vector3(0, 0, 0);
    private List<Sprite> sprites;
    /// <summary>
    /// Result sprite of a pending merge. AddCompoundItem sets it after starting the move tween and
    /// SetUpdatedItem consumes it. If another AddCompoundItem arrives first, it is applied early
    /// instead.
    /// </summary>
    private Sprite updatedItem;
    private float timeLeftForChange;
    /// <summary>
    /// Raw satisfaction value. Whole units count hearts, and the value divided by 5 gives the Fill
    /// level.
    /// </summary>
    private float mood;
    /// <summary>
    /// Set at the end of Start. Before that, SetText, SetSprites and UpdateMoodValue only store
    /// their data.
    /// </summary>
    private bool initialized;
    /// <summary>
    /// Alpha last applied by SetAlpha. Fades start from it, so a hide that interrupts a show
    /// continues from the current value.
    /// </summary>
    private float globalAlpha;
    private int thoughtIndex;
    private BubbleType type;
    private TipType tipType;
    private bool masksEnabled;
    /// <summary>
    /// Both are set only through SetPositions. The first is where Update moves the bubble, and the
    /// second is the speaker point the tip leans toward.
    /// </summary>
    private Vector3 targetLocalPosition;
    private Vector3 characterLocalPosition;
    /// <summary>
    /// Only stored and returned by the two methods below; defaults to true.
    /// </summary>
    private bool _moveWithBubbleSpeaker = true;
    [Header("Tutorial arrows")]
    [SerializeField]
    private RectTransform tutorialArrowRT;
    [SerializeField]
    private Image tutorialArrowI;

    [Header("Buttons")]
    [SerializeField]
    private Button tutorialButtonYes;
    [Header("Buttons")]
    [SerializeField]
    private Button tutorialButtonNo;
    [SerializeField]
    private RectTransform tutorialButtonsContainerRT;
    public bool CanMoveWithBubbleSpeaker()
    {
        return _moveWithBubbleSpeaker;
    }
    public void MoveWithBubbleSpeaker(bool canMove)
    {
        _moveWithBubbleSpeaker = canMove;
    }
    public Vector2 GetSize()
    {
        return bubbleSize;
    }
    public BubbleType GetBubbleType()
    {
        return type;
    }
    public void SetTipType(TipType _tipType)
    {
        tipType = _tipType;
    }
    public void SetSpeaker(BubbleSpeaker c)
    {
        speaker = c;
    }
    public BubbleSpeaker GetCharacter()
    {
        return speaker;
    }
    void Awake()
    {
        // Layout components are cached once here. UpdateByType uses them to rebuild the hearts and
        // the compound items.
        heartContentSizeFitter = heartsLayoutRT.GetComponent<ContentSizeFitter>();
        heartLayoutGroup = heartsLayoutRT.GetComponent<HorizontalLayoutGroup>();
        compoundItemsLayoutGroup = compoundItemsRT.GetComponent<HorizontalLayoutGroup>();
        rectangularI.sprite = normalBackground;
        rectangularMaskImageI.sprite = normalBackgroundMask;
        roundedRI.texture = thoughtBackground;
        // The Yes and No buttons call M.UI.bubbleCanvas handlers, not methods of this bubble.
        tutorialButtonYes.onClick.AddListener(M.UI.bubbleCanvas.TutorialYes);
        tutorialButtonNo.onClick.AddListener(M.UI.bubbleCanvas.TutorialNo);
        // Each heart slot starts with the heart_filling texture. UpdateByType later changes only
        // the slot backgrounds and masks.
        for (int i = 0; i < heartContainers.Length; i++)
        {
            var container = heartContainers[i];
            container.Init();
            container.heartRawImage.texture = heart_filling;
        }
        textT.font = font;
        textT.fontSize = fontSize;
        signT.font = font;
        signT.fontSize = fontSize;
        // Passing the current position as both the target and the speaker point gives Update
        // nothing to move toward. The call also runs UpdateTipPosition, so _tipRT and tipMarginY
        // exist before any UpdateByType.
        SetPositions(transform.localPosition, transform.localPosition);
        EnableMasks(false);
        SetFillColor(fillColor);
        _boxCollider = GetComponent<BoxCollider2D>();
        // Time baseline for the delta that Update computes itself.
        _currentTime = Time.time;
        _currentDeltaTime = 0;
        // Captures the text's untouched y position. Both tutorial types offset the text from this
        // base, so it must be read before any layout moves the text.
        _textBaseY = textRT.localPosition.y;
    }

    /// <summary>
    /// Sets the bubble size if it's of type dynamic (BubbleType.Simple or BubbleType.SimpleNoTip)
    /// </summary>
    private void UpdateSize()
    {
        // Only the text-sized types react to a font change; every other type keeps its layout.
        if (type != BubbleType.Simple && type != BubbleType.SimpleNoTip)
        {
            return;
        }
        // Resets the text box to textRectWidth and stores that width as the LayoutElement's
        // preferred width. SetText later compares against this value to decide whether to wrap.
        textRT.sizeDelta = new Vector2(textRectWidth, textRT.sizeDelta.y);
        textLE.preferredWidth = textRectWidth;
        textLE.enabled = false;
        // Order matters here. The size is set first, then the masks read rectangularRT's new rect,
        // then the tip is placed against the new width.
        SetDefaultSize();

        UpdateMasksSize();
        UpdateTipPosition();
        // Recording the handled font and size stops Update from calling this again until either
        // one changes.
        _handledFont = textT.font;
        _handledFontSize = textT.fontSize;
    }

    void Start()
    {
        // Alpha starts at 0 so ShowBubble fades in from invisible. initialized is set only
        // afterwards, so this first show does not come from a setter.
        SetAlpha(0);
        ShowBubble();
        initialized = true;
    }

    /// <summary>
    /// Once set, ShowBubble and further HideBubble calls do nothing. Only AddCompoundItem and
    /// SetUpdatedItem clear it.
    /// </summary>
    private bool _isHiding;
    /// <summary>
    /// Hide the bubble
    /// </summary>
    public void HideBubble()
    {
        if (_isHiding)
        {
            return;
        }
        // Stops every tween on the bubble, including a running show, before the hide tweens start.
        iTween.Stop(gameObject);
        _isHiding = true;
        // The bubble leaves M.UI.bubbleCanvas.bubbles first, so the remaining bubbles realign
        // while this one fades.
        M.UI.bubbleCanvas.bubbles.Remove(this);
        M.UI.bubbleCanvas.AlignBubbles(false);
        // The fade starts from the current globalAlpha and calls Remove when it ends, which
        // destroys the GameObject.
        iTween.ValueTo(gameObject, iTween.Hash(
                            "from", globalAlpha,
                            "to", 0f,
                            "time", showTime,
                            "easetype", "linear",
                            "onupdate", "SetAlpha",
                            "oncomplete", "Remove",
                            "ignoretimescale", true));
        // SetWidth and SetHeight divide by the Max values. Taking them from the current sizeDelta
        // makes the scale start at 1 and shrink toward 60% of bubbleSize width and 30% of its
        // height, relative to that sizeDelta. The result is 0.6 and 0.3 when sizeDelta equals
        // bubbleSize.
        _scaleXMax = bubbleRT.sizeDelta.x;
        _scaleXMin = bubbleSize.x * .6f;
        _scaleYMax = bubbleRT.sizeDelta.y;
        _scaleYMin = bubbleSize.y * .3f;
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", _scaleXMax,
            "to", _scaleXMin,
            "time", showTime,
            "easetype", "easeOutBack",
            "onupdate", "SetWidth",
            "ignoretimescale", true));
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", _scaleYMax,
            "to", _scaleYMin,
            "time", showTime,
            "easetype", "easeInBack",
            "onupdate", "SetHeight",
            "ignoretimescale", true));
    }

    /// <summary>
    /// Show the bubble
    /// </summary>
    public void ShowBubble()
    {
        if (_isHiding)
        {
            return;
        }
        // Reactivates the object in case it was turned off.
        gameObject.SetActive(true);
        // Stops only the value tweens on this object, so a half-finished show or hide is replaced
        // rather than run alongside the new one.
        iTween.Stop(gameObject, "value");
        iTween.ValueTo(gameObject, iTween.Hash(
                            "from", globalAlpha,
                            "to", 1f,
                            "time", showTime,
                            "easetype", "linear",
                            "onupdate", "SetAlpha",
                            "ignoretimescale", true));

        // Example: a bubbleSize of (104, 96) tweens width from 62.4 to 104 and height from 28.8 to
        // 96. SetWidth and SetHeight turn these into scales of 0.6 to 1 and 0.3 to 1.
        _scaleXMin = bubbleSize.x * .6f;
        _scaleXMax = bubbleSize.x;

        _scaleYMin = bubbleSize.y * .3f;
        _scaleYMax = bubbleSize.y;
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", _scaleXMin,
            "to", _scaleXMax,
            "time", showTime,
            "easetype", "easeInBack",
            "onupdate", "SetWidth",
            "ignoretimescale", true));
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", _scaleYMin,
            "to", _scaleYMax,
            "time", showTime,
            "easetype", "easeOutBack",
            "onupdate", "SetHeight",
            "ignoretimescale", true));
    }

    private void Deactivate()
    {
        gameObject.SetActive(false);
    }
    private void SetHeight(float newHeight)
    {
        // Keeps the sign of the current y scale, so a bubble flipped by FlipV stays flipped while
        // it animates.
        float _direction = bubbleRT.localScale.y / Mathf.Abs(bubbleRT.localScale.y);
        bubbleRT.localScale = new Vector2(bubbleRT.localScale.x, (newHeight / _scaleYMax) * _direction);
        // Realigns the bubbles on every height step, so the other bubbles follow this one as it
        // grows or shrinks.
        M.UI.bubbleCanvas.AlignBubbles(false);
    }
    private void SetWidth(float newWidth)
    {
        float _direction = bubbleRT.localScale.x / Mathf.Abs(bubbleRT.localScale.x);
        // Keeps the sign of the x scale so a FlipH mirror survives the width tweens.
        bubbleRT.localScale = new Vector2((newWidth / _scaleXMax) * _direction, bubbleRT.localScale.y);
    }
    /// <summary>
    /// Applies one alpha to every part and assumes fixed hierarchies. Each heart slot has a
    /// RawImage at child 0 and another at child 0/0/0 under it. Every child of every item row must
    /// also carry a RawImage. The right compound item stays at alpha 0 while it has no texture.
    /// </summary>
    private void SetAlpha(float newAlpha)
    {
        Color c;
        if (masksEnabled)
        {
            c = tipMaskImageRI.color;
            tipMaskImageRI.color = new Color(c.r, c.g, c.b, newAlpha);
            c = rectangularMaskImageI.color;
            rectangularMaskImageI.color = new Color(c.r, c.g, c.b, newAlpha);
        }
        c = textT.color;
        textT.color = new Color(c.r, c.g, c.b, newAlpha);
        c = leftItemRI.color;
        leftItemRI.color = new Color(c.r, c.g, c.b, newAlpha);
        c = signT.color;
        signT.color = new Color(c.r, c.g, c.b, newAlpha);
        c = rightItemRI.color;
        rightItemRI.color = new Color(c.r, c.g, c.b, rightItemRI.texture ? newAlpha : 0);
        for (int i = 0; i < heartsLayoutRT.childCount; i++)
        {
            Transform child = heartsLayoutRT.GetChild(i).GetChild(0);
            var child_RI = child.GetComponent<RawImage>();
            c = child_RI.color;
            child_RI.color = new Color(c.r, c.g, c.b, newAlpha);
            var grandchild_RI = child.GetChild(0).GetChild(0).GetComponent<RawImage>();
            c = grandchild_RI.color;
            grandchild_RI.color = new Color(c.r, c.g, c.b, newAlpha);
        }
        for (int i = 0; i < itemsRT.childCount; i++)
        {
            Transform child = itemsRT.GetChild(i);
            for (int j = 0; j < child.childCount; j++)
            {
                var child_RI = child.GetChild(j).GetComponent<RawImage>();
                c = child_RI.color;
                child_RI.color = new Color(c.r, c.g, c.b, newAlpha);
            }
        }
        c = rectangularI.color;
        rectangularI.color = new Color(c.r, c.g, c.b, newAlpha);
        c = rectangularMaskImageI.color;
        rectangularMaskImageI.color = new Color(c.r, c.g, c.b, newAlpha);
        c = roundedRI.color;
        roundedRI.color = new Color(c.r, c.g, c.b, newAlpha);
        c = tipRI.color;
        tipRI.color = new Color(c.r, c.g, c.b, newAlpha);
        c = tipMaskImageRI.color;
        tipMaskImageRI.color = new Color(c.r, c.g, c.b, newAlpha);
        c = mindTipBigRI.color;
        mindTipBigRI.color = new Color(c.r, c.g, c.b, newAlpha);
        c = mindTipSmallRI.color;
        mindTipSmallRI.color = new Color(c.r, c.g, c.b, newAlpha);
        globalAlpha = newAlpha;
    }

    /// <summary>
    /// Toggles the fill masks for the body and the tip. SetAlpha and UpdateMasksSize read
    /// masksEnabled.
    /// </summary>
    private void EnableMasks(bool e)
    {
        masksEnabled = e;
        rectangularMaskRT.gameObject.SetActive(e);
        tipMaskRT.gameObject.SetActive(e);
    }

    private void UpdateMasksSize()
    {
        if (masksEnabled)
        {
            // The mood is scaled so that 5 or more counts as full. The first tenth of that range
            // fills the tip and the rest fills the body. Mood 0.25 gives 0.05: a half-filled tip
            // and an empty body. Mood 2.5 gives 0.5, then 0.4 after subtracting: a full tip and a
            // body at 0.4/0.9 ≈ 0.44.
            float thresholdAdjusted = Math.Min((mood / 5), 1);
            float tipFillProportion, rectangleFillProportion;
            float rectangleFillActivation = 0.1f;
            if (thresholdAdjusted <= rectangleFillActivation)
            {
                tipFillProportion = Mathf.InverseLerp(0, rectangleFillActivation, thresholdAdjusted);
                rectangleFillProportion = 0;
            }
            else
            {
                thresholdAdjusted -= rectangleFillActivation;
                tipFillProportion = 1;
                rectangleFillProportion = Mathf.InverseLerp(0, 1 - rectangleFillActivation, thresholdAdjusted);
            }
            float w = rectangularRT.rect.width, h = rectangularRT.rect.height;
            // The body mask height is the rounded fill plus 11, capped at full height. For
            // example, h 100 at 0.44 gives 44+11 = 55, and an empty body still shows 11.
            rectangularMaskRT.sizeDelta = new Vector2(w, Mathf.Min(h, Mathf.Round(h * rectangleFillProportion) + 11)); ;
            rectangularMaskImageRT.sizeDelta = new Vector2(w, h);
            // The tip size is read from tipSimpleRT whichever tip UpdateTipPosition chose.
            w = tipSimpleRT.sizeDelta.x; h = tipSimpleRT.sizeDelta.y;
            tipMaskRT.sizeDelta = new Vector2(w, Mathf.Min(h, Mathf.Round(h * tipFillProportion) + 0));
            tipMaskImageRT.sizeDelta = new Vector2(w, h);
        }
    }

    /// <summary>
    /// Computes the bubble size based on its hierarchy value and sets the main background accordingly
    /// </summary>
    private void SetDefaultSize()
    {
        // With sprites, the item rows built by SetSprites replace the text and their sizeDelta
        // drives the size. Without sprites, the text box width and the Text's preferred height
        // drive it.
        if (sprites != null && sprites.Count > 0)
        {
            textRT.gameObject.SetActive(false);
            itemsRT.gameObject.SetActive(true);
            float _textWidth = 0;
            float _textHeight = 0;

            _textWidth = itemsRT.sizeDelta.x;
            _textHeight = itemsRT.sizeDelta.y;

            // The height adds tipMarginY, and backgroundsRT is raised by the same amount so the
            // tip fits below it.
            bubbleSize = new Vector2(_textWidth + globalMargin.x + globalWidthOffset,
                                 _textHeight + globalMargin.y + tipMarginY + (type == BubbleType.Hearts ? heartsOverlapping : 0));
            bubbleRT.sizeDelta = bubbleSize;
            backgroundsRT.localPosition = new Vector3(backgroundsRT.localPosition.x, tipMarginY, backgroundsRT.localPosition.z);
            backgroundsRT.sizeDelta = new Vector2(_textWidth + globalMargin.x, _textHeight + globalMargin.y);

            return;
        }

        textRT.gameObject.SetActive(true);
        itemsRT.gameObject.SetActive(false);
        // Example with the defaults and a 300-wide text box: bubble width 300+28+14-9 = 333,
        // background width 342.
        bubbleSize = new Vector2(textRT.sizeDelta.x + globalMargin.x + textMargin.x + globalWidthOffset,
                                 textT.preferredHeight + globalMargin.y + textMargin.y + tipMarginY + (type == BubbleType.Hearts ? heartsOverlapping : 0));
        bubbleRT.sizeDelta = bubbleSize;
        backgroundsRT.localPosition = new Vector3(backgroundsRT.localPosition.x, tipMarginY, backgroundsRT.localPosition.z);
        backgroundsRT.sizeDelta = new Vector2(textRT.sizeDelta.x + globalMargin.x + textMargin.x, textT.preferredHeight + globalMargin.y + textMargin.y);
    }
    /// <summary>
    /// Tip currently in use, picked by UpdateTipPosition. UpdateByType shows or hides it, and the
    /// tip mask references are re-read from its children.
    /// </summary>
    private RectTransform _tipRT;

    /// <summary>
    /// Set bubble dimensions based on enabled sprites
    /// </summary>

    private void UpdateByType()
    {
        // The tutorial arrow and buttons are hidden first. Only the two tutorial cases turn the
        // buttons back on.
        tutorialArrowRT.gameObject.SetActive(false);
        tutorialButtonsContainerRT.gameObject.SetActive(false);
        switch (type)
        {
            case BubbleType.Simple:
            case BubbleType.Fill:
                _tipRT.gameObject.SetActive(true);
                rectangularI.sprite = normalBackground;
                rectangularMaskImageI.sprite = normalBackgroundMask;
                SetDefaultSize();
                rectangularRT.gameObject.SetActive(true);
                roundedRI.gameObject.SetActive(false);
                heartsLayoutRT.gameObject.SetActive(false);
                compoundItemsRT.gameObject.SetActive(false);
                // Fill enables the masks and sizes them after SetDefaultSize, because
                // UpdateMasksSize reads the new background rect.
                if (type == BubbleType.Fill)
                {
                    EnableMasks(true);
                    UpdateMasksSize();
                }
                else
                {
                    EnableMasks(false);
                }
                break;

            // Repeats the SetDefaultSize math with mindMargin added on both axes and
            // mindTipMarginY in place of tipMarginY. It swaps the background sprite but leaves the
            // mask sprite as it was.
            case BubbleType.Mind:
                if (sprites != null && sprites.Count > 0)
                {
                    textRT.gameObject.SetActive(false);
                    itemsRT.gameObject.SetActive(true);
                    float _textWidth = 0;
                    float _textHeight = 0;

                    _textWidth = itemsRT.sizeDelta.x;
                    _textHeight = itemsRT.sizeDelta.y;

                    bubbleSize = new Vector2(_textWidth + globalMargin.x + globalWidthOffset + mindMargin.x,
                                         _textHeight + globalMargin.y + mindTipMarginY + mindMargin.y);
                    bubbleRT.sizeDelta = bubbleSize;
                    backgroundsRT.localPosition = new Vector3(backgroundsRT.localPosition.x, mindTipMarginY, backgroundsRT.localPosition.z);
                    backgroundsRT.sizeDelta = new Vector2(_textWidth + globalMargin.x + mindMargin.x, _textHeight + globalMargin.y + mindMargin.y);
                }
                else
                {
                    textRT.gameObject.SetActive(true);
                    itemsRT.gameObject.SetActive(false);

                    bubbleSize = new Vector2(textRT.sizeDelta.x + globalMargin.x + textMargin.x + mindMargin.x + globalWidthOffset,
                                         textT.preferredHeight + globalMargin.y + textMargin.y + mindMargin.y + mindTipMarginY + (type == BubbleType.Hearts ? heartsOverlapping : 0));
                    bubbleRT.sizeDelta = bubbleSize;
                    backgroundsRT.localPosition = new Vector3(backgroundsRT.localPosition.x, mindTipMarginY, backgroundsRT.localPosition.z);
                    backgroundsRT.sizeDelta = new Vector2(textRT.sizeDelta.x + globalMargin.x + textMargin.x + mindMargin.x, textT.preferredHeight + globalMargin.y + textMargin.y + mindMargin.y);
                }
                rectangularI.sprite = mindBackground;
                _tipRT.gameObject.SetActive(true);
                rectangularRT.gameObject.SetActive(true);
                roundedRI.gameObject.SetActive(false);
                heartsLayoutRT.gameObject.SetActive(false);
                compoundItemsRT.gameObject.SetActive(false);
                EnableMasks(false);
                break;
            // Same as Simple with the tip hidden.
            case BubbleType.SimpleNoTip:
                _tipRT.gameObject.SetActive(false);
                rectangularI.sprite = normalBackground;
                rectangularMaskImageI.sprite = normalBackgroundMask;
                SetDefaultSize();
                rectangularRT.gameObject.SetActive(true);
                roundedRI.gameObject.SetActive(false);
                heartsLayoutRT.gameObject.SetActive(false);
                compoundItemsRT.gameObject.SetActive(false);
                if (type == BubbleType.Fill)
                {
                    EnableMasks(true);
                    UpdateMasksSize();
                }
                else
                {
                    EnableMasks(false);
                }
                break;
            // Sized like a text Mind bubble but without a tip margin, plus the Yes label's
            // preferred height for the button row. This case shows tipSimpleRT directly and hides
            // mindTipRT, rather than using _tipRT.
            case BubbleType.TutorialQuestion:
                {
                    textRT.gameObject.SetActive(true);
                    itemsRT.gameObject.SetActive(false);
                    tutorialButtonsContainerRT.gameObject.SetActive(true);
                    // The label is found by the path Yes/Text under the container. Its
                    // ContentSizeFitter is applied first so the label is laid out before its
                    // height is read.
                    var buttonYText = tutorialButtonsContainerRT.Find("Yes/Text").GetComponent<Text>();
                    buttonYText.GetComponent<ContentSizeFitter>().SetLayoutVertical();
                    buttonYText.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
                    bubbleSize = new Vector2(textRT.sizeDelta.x + globalMargin.x + textMargin.x + mindMargin.x + globalWidthOffset,
                        textT.preferredHeight + globalMargin.y + textMargin.y + mindMargin.y + buttonYText.preferredHeight);
                    bubbleRT.sizeDelta = bubbleSize;
                    backgroundsRT.sizeDelta = new Vector2(textRT.sizeDelta.x + globalMargin.x + textMargin.x + mindMargin.x,
                        textT.preferredHeight + globalMargin.y + textMargin.y + mindMargin.y + buttonYText.preferredHeight);
                    // This offset is added to the text's original position, so repeated
                    // UpdateByType calls on this type give the same result.
                    textRT.localPosition = new Vector3(textRT.localPosition.x, _textBaseY + buttonYText.preferredHeight / 2, textRT.localPosition.z);
                    rectangularI.sprite = normalBackground;
                    tipSimpleRT.gameObject.SetActive(true);
                    mindTipRT.gameObject.SetActive(false);
                    rectangularRT.gameObject.SetActive(true);
                    roundedRI.gameObject.SetActive(false);
                    heartsLayoutRT.gameObject.SetActive(false);
                    compoundItemsRT.gameObject.SetActive(false);
                    EnableMasks(false);
                } break;
            // Same sizing as TutorialQuestion, with the current _tipRT hidden.
            case BubbleType.TutorialQuestionNoTip:
                {
                    textRT.gameObject.SetActive(true);
                    itemsRT.gameObject.SetActive(false);
                    tutorialButtonsContainerRT.gameObject.SetActive(true);
                    var buttonYText = tutorialButtonsContainerRT.Find("Yes/Text").GetComponent<Text>();
                    buttonYText.GetComponent<ContentSizeFitter>().SetLayoutVertical();
                    buttonYText.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
                    bubbleSize = new Vector2(textRT.sizeDelta.x + globalMargin.x + textMargin.x + mindMargin.x + globalWidthOffset,
                        textT.preferredHeight + globalMargin.y + textMargin.y + mindMargin.y + buttonYText.preferredHeight);
                    bubbleRT.sizeDelta = bubbleSize;
                    backgroundsRT.sizeDelta = new Vector2(textRT.sizeDelta.x + globalMargin.x + textMargin.x + mindMargin.x,
                        textT.preferredHeight + globalMargin.y + textMargin.y + mindMargin.y + buttonYText.preferredHeight);
                    textRT.localPosition = new Vector3(textRT.localPosition.x, _textBaseY + buttonYText.preferredHeight / 2, textRT.localPosition.z);
                    rectangularI.sprite = normalBackground;
                    _tipRT.gameObject.SetActive(false);
                    rectangularRT.gameObject.SetActive(true);
                    roundedRI.gameObject.SetActive(false);
                    heartsLayoutRT.gameObject.SetActive(false);
                    compoundItemsRT.gameObject.SetActive(false);
                    EnableMasks(false);
                }
                break;
            // Uses the default layout, whose height includes heartsOverlapping, then shows and
            // fills heart slots from the mood.
            case BubbleType.Hearts:
                rectangularI.sprite = normalBackground;
                rectangularMaskImageI.sprite = normalBackgroundMask;
                _tipRT.gameObject.SetActive(true);
                SetDefaultSize();
                rectangularRT.gameObject.SetActive(true);
                roundedRI.gameObject.SetActive(false);
                heartsLayoutRT.gameObject.SetActive(true);
                compoundItemsRT.gameObject.SetActive(false);
                EnableMasks(false);
                float _mood = mood;
                // Example: mood 2.3 gives enabledHeart 3. Slots 0 to 2 are active, slot 2 gets the
                // heart_filling_bg background, and slots 0 and 1 get heart_filled.
                var enabledHeart = Mathf.Ceil(mood);
                for (int i = 0; i < heartContainers.Length; i++)
                {
                    var container = heartContainers[i];
                    container.gameObject.SetActive(i < enabledHeart);
                    if (i == enabledHeart - 1)
                    {
                        container.backgroundRawImage.texture = heart_filling_bg;
                        container.backgroundRectTransform.sizeDelta = new Vector2(heart_filling_bg.width, heart_filling_bg.height);
                        container.rectTransform.sizeDelta = new Vector2(heart_filling_bg.width, heart_filling_bg.height);
                    }
                    else
                    {
                        container.backgroundRawImage.texture = heart_filled;
                        container.backgroundRectTransform.sizeDelta = new Vector2(heart_filled.width, heart_filled.height);
                        container.rectTransform.sizeDelta = new Vector2(heart_filled.width, heart_filled.height);
                    }
                }
                // Forces the layout group and fitter now, so heartsLayoutRT.sizeDelta is current
                // for the width check below.
                heartLayoutGroup.CalculateLayoutInputHorizontal();
                heartContentSizeFitter.SetLayoutHorizontal();

                for (int i = 0; i < heartContainers.Length; i++)
                {
                    var container = heartContainers[i];
                    Transform background = container.backgroundTransform;
                    Transform mask = container.maskTransform;
                    // _mood drops by one per full heart, and the partial heart sets it to -1 so
                    // later slots are skipped. Continuing mood 2.3: slots 0 and 1 are full. Slot 2
                    // gets 0.3, does not shake since 0.3 > 0.1, and scales to 0.3/0.7 ≈ 0.43 of
                    // the mask height.
                    if (_mood >= 0)
                    {
                        float _heart = 0;
                        // A value of exactly 1 takes the partial branch, where 1/0.7 is capped
                        // back to a full mask. Mood 2 therefore shows slot 1 on the filling
                        // background but full.
                        if (_mood > 1)
                        {
                            _heart = 1;
                            _mood--;
                            // A full heart stops any shake left from an earlier low value and
                            // hides its mask.
                            iTween.Stop(background.gameObject);
                            mask.gameObject.SetActive(false);
                        }
                        else
                        {
                            _heart = _mood;
                            _mood = -1;

                            if (_heart <= heartMinThreshold)
                            {
                                iTween.ShakePosition(background.gameObject, iTween.Hash("amount", new Vector3(heartShakeDistance, heartShakeDistance, 0),
                                 "time", 0.5f, "looptype", "loop",
                                 "islocal", true, "frequency", heartShakeFrequency, "ignoretimescale", true));
                            }
                            else
                            {
                                iTween.Stop(background.gameObject);
                            }

                            _heart = Mathf.Min(_heart / heartMaxThreshold, 1);

                            var heart = container.heartRectTransform;
                            var heartMask = container.maskRectTransform;
                            mask.gameObject.SetActive(true);
                            heartMask.sizeDelta = new Vector2(heart.sizeDelta.x, Mathf.Round(heart.sizeDelta.y * _heart));
                        }
                    }
                }
                // Widens bubbleSize to fit the hearts. The new width reaches GetSize and the
                // collider, while bubbleRT.sizeDelta keeps the width SetDefaultSize gave it.
                if (bubbleSize.x < heartsLayoutRT.sizeDelta.x)
                {
                    bubbleSize.x = heartsLayoutRT.sizeDelta.x;
                }
                break;
            // Shows the round background with the first sprite as the icon and resets the cycle
            // that Update runs; a null entry hides the icon through zero alpha. The size is the
            // thought texture's pixel size plus tipMarginY.
            case BubbleType.Thought:
                {
                    if (sprites != null)
                    {
                        if (sprites[0] != null)
                        {
                            iconRI.texture = sprites[0].texture;
                            var c2 = iconRI.color;
                            iconRI.color = new Color(c2.r, c2.g, c2.b, 1);
                        }
                        else
                        {
                            iconRI.texture = null;
                            var c2 = iconRI.color;
                            iconRI.color = new Color(c2.r, c2.g, c2.b, 0);
                        }
                    }
                    thoughtIndex = 0;
                    timeLeftForChange = thoughtDelayBetweenSprites;
                    EnableMasks(false);
                    _tipRT.gameObject.SetActive(true);
                    textRT.gameObject.SetActive(false);
                    itemsRT.gameObject.SetActive(false);
                    rectangularRT.gameObject.SetActive(false);
                    roundedRI.gameObject.SetActive(true);
                    heartsLayoutRT.gameObject.SetActive(false);
                    compoundItemsRT.gameObject.SetActive(false);
                    var t = roundedRI.texture;
                    bubbleSize = new Vector2(t.width, t.height + tipMarginY + (type == BubbleType.Hearts ? heartsOverlapping : 0));
                    bubbleRT.sizeDelta = bubbleSize;
                    backgroundsRT.localPosition = new Vector3(backgroundsRT.localPosition.x, tipMarginY, backgroundsRT.localPosition.z);
                    backgroundsRT.sizeDelta = new Vector2(t.width, t.height);
                }
                break;
            // Clears the right slot and shows sprites[0] on the left. Both slots are sized to that
            // sprite, so the row width already leaves room for the incoming item.
            case BubbleType.Compound:
                {
                    rectangularI.sprite = normalBackground;
                    rectangularMaskImageI.sprite = normalBackgroundMask;
                    tipSimpleRT.gameObject.SetActive(true);
                    mindTipRT.gameObject.SetActive(false);
                    EnableMasks(false);
                    textRT.gameObject.SetActive(false);
                    itemsRT.gameObject.SetActive(false);
                    rectangularRT.gameObject.SetActive(true);
                    roundedRI.gameObject.SetActive(false);
                    heartsLayoutRT.gameObject.SetActive(false);
                    compoundItemsRT.gameObject.SetActive(true);

                    rightItemRI.texture = null;
                    rightItemRT.gameObject.SetActive(true);
                    var c2 = rightItemRI.color;
                    rightItemRI.color = new Color(c2.r, c2.g, c2.b, 0);
                    if (sprites != null)
                    {
                        if (sprites[0] != null)
                        {
                            leftItemRI.texture = sprites[0].texture;
                            var c1 = leftItemRI.color;
                            leftItemRI.color = new Color(c1.r, c1.g, c1.b, 1);
                            leftItemRT.sizeDelta = new Vector2(sprites[0].texture.width * iconsScale, sprites[0].texture.height * iconsScale);
                            rightItemRT.sizeDelta = new Vector2(sprites[0].texture.width * iconsScale, sprites[0].texture.height * iconsScale);
                        }
                        else
                        {
                            leftItemRI.texture = null;
                            var c1 = leftItemRI.color;
                            leftItemRI.color = new Color(c1.r, c1.g, c1.b, 0);
                        }
                    }

                    // Forces the horizontal layout and a canvas update so
                    // compoundItemsRT.sizeDelta reflects the new items before it is measured.
                    compoundItemsLayoutGroup.SetLayoutHorizontal();
                    Canvas.ForceUpdateCanvases(); 

                    float _textWidth = compoundItemsRT.sizeDelta.x;
                    float _textHeight = compoundItemsRT.sizeDelta.y;

                    bubbleSize = new Vector2(_textWidth + globalMargin.x + globalWidthOffset,
                                         _textHeight + globalMargin.y + tipMarginY + (type == BubbleType.Hearts ? heartsOverlapping : 0));
                    bubbleRT.sizeDelta = bubbleSize;
                    backgroundsRT.localPosition = new Vector3(backgroundsRT.localPosition.x, tipMarginY, backgroundsRT.localPosition.z);
                    backgroundsRT.sizeDelta = new Vector2(_textWidth + globalMargin.x, _textHeight + globalMargin.y);
                    // Stops any merge move still running on either item.
                    iTween.Stop(rightItemRT.gameObject);
                    iTween.Stop(leftItemRT.gameObject);

                    break;
                }
        }
        // The collider matches bubbleSize and is offset by half its height, so its bottom edge
        // sits at the bubble's local origin.
        _boxCollider.size = bubbleSize;
        _boxCollider.offset = new Vector2(0, bubbleSize.y / 2);
    }

    /// <summary>
    /// Sets the fill color of the bubble if type Fill is enabled.
    /// </summary>
    public void SetFillColor(Color fc)
    {
        // Only the colour is replaced. Each mask image keeps its current alpha, so a fade in
        // progress is not undone.
        fillColor = fc;
        var c = tipMaskImageRI.color;
        tipMaskImageRI.color = new Color(fillColor.r, fillColor.g, fillColor.b, c.a);
        c = rectangularMaskImageI.color;
        rectangularMaskImageI.color = new Color(fillColor.r, fillColor.g, fillColor.b, c.a);
    }

    /// <summary>
    /// Sets the bubble type and updates the layout accordingly.
    /// </summary>
    public void SetType(BubbleType t)
    {
        type = t;
        UpdateByType();
    }

    /// <summary>
    /// Recalculates the mood value of the bubble and updates the layout.
    /// </summary>
    public void UpdateMoodValue()
    {
        // Reads satisfaction from a Customer component on the speaker. Without a speaker or a
        // Customer, the old mood stays.
        if (speaker == null)
        {
            return;
        }
        Customer character = speaker.GetComponent<Customer>();
        if (character == null)
        {
            return;
        }
        mood = character.satisfaction;
        // Relayouts only the types that display the mood, and only after Start.
        if (initialized)
        {
            if (type == BubbleType.Fill || type == BubbleType.Hearts)
            {
                UpdateByType();
            }
        }
    }

    /// <summary>
    /// Same as the overload above with an explicit value, skipping the speaker lookup.
    /// </summary>
    public void UpdateMoodValue(float moodValue)
    {
        mood = moodValue;
        if (initialized)
        {
            if (type == BubbleType.Fill || type == BubbleType.Hearts)
            {
                UpdateByType();
            }
        }
    }
    /// <summary>
    /// Sets the bubble text and updates the layout.
    /// </summary>
    public void SetText(string cad)
    {
        // Measures the text unconstrained first. If it comes out wider than the LayoutElement's
        // preferred width, the element is enabled and the text refitted so it wraps at that width.
        // A short line keeps its natural width.
        textLE.enabled = false;
        textT.text = cad;
        textCSF.SetLayoutHorizontal();
        textCSF.SetLayoutVertical();
        if (textRT.sizeDelta.x > textLE.preferredWidth)
        {
            textLE.enabled = true;
            textCSF.SetLayoutHorizontal();
            textCSF.SetLayoutVertical();
        }
        // After Start, this relayouts and replays the show animation so the resized bubble pops in
        // again.
        if (initialized)
        {
            UpdateByType();
            ShowBubble();
        }
    }

    /// <summary>
    /// Sets the bubble sprites and updates the layout.
    /// </summary>
    public void SetSprites(List<Sprite> list)
    {
        // A null or empty list is ignored, leaving the previous sprites and rows in place.
        if (list != null && list.Count > 0)
        {
            sprites = list;
            // Old rows are destroyed and also detached right away. Destroy only takes effect
            // later, and detaching keeps them out of the child counts used below.
            foreach (Transform child in itemsRT)
            {
                Destroy(child.gameObject);
            }
            itemsRT.DetachChildren();
            if (sprites != null && sprites.Count > 0)
            {
                RectTransform row = null;
                HorizontalLayoutGroup group = null;
                float maxWidth = 0, rowWidth = 0;

                for (int i = 0; i < sprites.Count; ++i)
                {
                    // Items are packed two per row. Each even index starts a new HGroup row with 4
                    // spacing and centered alignment, whose children keep their own sizes.
                    if (i % 2 == 0)
                    {
                        rowWidth = 0;
                        GameObject go = new GameObject("HGroup");
                        group = go.AddComponent<HorizontalLayoutGroup>();
                        group.spacing = 4;
                        go.transform.SetParent(itemsRT);
                        go.transform.localScale = new Vector3(1, 1, 1);

                        row = go.GetComponent<RectTransform>();
                        row.localPosition = new Vector3(0, 0, 0);
                        group.childControlHeight = false;
                        group.childControlWidth = false;
                        group.childAlignment = TextAnchor.MiddleCenter;
                    }

                    GameObject child = new GameObject("Item");
                    var childRI = child.AddComponent<RawImage>();
                    childRI.texture = sprites[i].texture;
                    child.transform.SetParent(row);

                    child.transform.localScale = new Vector3(1, 1, 1);

                    RectTransform childRT = child.GetComponent<RectTransform>();
                    childRT.sizeDelta = new Vector2(sprites[i].texture.width * iconsScale, sprites[i].texture.height * iconsScale);
                    childRT.localPosition = new Vector3(0, 0, 0);

                    // Spacing is added only after the first item of a row. Example with icons 64
                    // wide at scale 0.75: a pair gives 48+4+48 = 100 and a lone third item gives
                    // 52, so maxWidth is 100.
                    rowWidth += childRT.sizeDelta.x + (i % 2 == 0 ? group.spacing : 0);

                    if (rowWidth > maxWidth)
                    {
                        maxWidth = rowWidth;
                    }
                }
                // Every row gets the widest row's width so the rows line up. The forced canvas
                // update below lets the layout settle before SetDefaultSize measures itemsRT.
                for (int i = 0; i < itemsRT.childCount; ++i)
                {
                    RectTransform rt = itemsRT.GetChild(i).GetComponent<RectTransform>();
                    rt.sizeDelta = new Vector2(maxWidth, rt.sizeDelta.y);
                }


                Canvas.ForceUpdateCanvases();
            }

            if (initialized)
            {
                UpdateByType();
                ShowBubble();
                // Unlike SetText, this also realigns all bubbles, passing true.
                M.UI.bubbleCanvas.AlignBubbles(true);
            }
        }
    }

    /// <summary>
    /// Adds an item to the compound bubble.
    /// </summary>
    public void AddCompoundItem(Sprite AddedItem, Sprite UpdatedItem, bool closeAfterCombine = false)
    {
        // The close flag is stored even when the merge is skipped. SetUpdatedItem reads it when a
        // merge finishes.
        _closeAfterCombine = closeAfterCombine;
        // Nothing animates unless the bubble is Compound and both sprites are given. The realign
        // at the end runs either way.
        if (type == BubbleType.Compound && AddedItem != null && UpdatedItem != null)
        {
            // If a previous merge has not finished, its result is put on the left now, so it is
            // not lost when the new merge starts.
            if (updatedItem)
            {
                leftItemRI.texture = updatedItem.texture;
                leftItemRT.sizeDelta = new Vector2(updatedItem.texture.width * iconsScale, updatedItem.texture.height * iconsScale);
                updatedItem = null;
            }
            iTween.Stop(rightItemRT.gameObject);
            iTween.Stop(leftItemRT.gameObject);
            rightItemRT.gameObject.SetActive(true);
            rightItemRI.texture = AddedItem.texture;
            var c = rightItemRI.color;
            rightItemRI.color = new Color(c.r, c.g, c.b, 1);
            // The right item restarts from its original spot, sized from the added sprite.
            rightItemRT.localPosition = new Vector3(rightItemOriginalPosition.x, rightItemOriginalPosition.y, rightItemOriginalPosition.z);
            rightItemRT.sizeDelta = new Vector2(AddedItem.texture.width * iconsScale, AddedItem.texture.height * iconsScale);
            c = leftItemRI.color;
            leftItemRI.color = new Color(c.r, c.g, c.b, 1);

            // The layout is forced so the new bubble size includes the right item.
            compoundItemsRT.gameObject.GetComponent<HorizontalLayoutGroup>().SetLayoutHorizontal();
            Canvas.ForceUpdateCanvases();
            float _textWidth = compoundItemsRT.sizeDelta.x;
            float _textHeight = compoundItemsRT.sizeDelta.y;

            bubbleSize = new Vector2(_textWidth + globalMargin.x + globalWidthOffset,
                                 _textHeight + globalMargin.y + tipMarginY + (type == BubbleType.Hearts ? heartsOverlapping : 0));
            bubbleRT.sizeDelta = bubbleSize;
            backgroundsRT.localPosition = new Vector3(backgroundsRT.localPosition.x, tipMarginY, backgroundsRT.localPosition.z);
            backgroundsRT.sizeDelta = new Vector2(_textWidth + globalMargin.x, _textHeight + globalMargin.y);
            // Cancels any running show or hide fade and clears _isHiding, so a bubble that had
            // started hiding comes back fully opaque.
            iTween.Stop(base.gameObject, "value");
            _isHiding = false;
            SetAlpha(1);
            float _oldWidth = gameObject.GetComponent<RectTransform>().sizeDelta.x;
            float _newWidth = bubbleSize.x;
            float _oldHeight = gameObject.GetComponent<RectTransform>().sizeDelta.y;
            float _newHeight = bubbleSize.y;
            // Setting the Max values to the new size makes both tweens end at scale 1. The
            // starting scale is the old width over the new width.
            _scaleXMax = _newWidth;
            _scaleYMax = _newHeight;
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", _oldWidth,
                "to", _newWidth,
                "time", .25f,
                "easetype", "linear",
                "onupdate", "SetWidth",
                "ignoretimescale", true));
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", _oldHeight,
                "to", _newHeight,
                "time", .25f,
                "easetype", "linear",
                "onupdate", "SetHeight",
                "ignoretimescale", true));
            // The right item slides onto the left item's local position over half a second, then
            // SetUpdatedItem runs on this bubble.
            iTween.MoveTo(rightItemRT.gameObject, iTween.Hash(
                    "position", leftItemRT.localPosition,
                    "delay", 0.01f,
                    "time", .5f,
                    "easetype", "easeOutQuad",
                    "islocal", true,
                    "oncompletetarget", gameObject,
                    "oncomplete", "SetUpdatedItem",
                    "ignoretimescale", true));
            // Assigned after the tween is created. SetUpdatedItem shows this sprite when the move
            // completes.
            updatedItem = UpdatedItem;

        }
        M.UI.bubbleCanvas.AlignBubbles(false);
    }
    private void SetUpdatedItem()
    {
        // Finishes a merge. The right slot is emptied and made transparent, the left slot shows
        // the result, and the bubble is resized to the new row.
        rightItemRT.gameObject.SetActive(true);
        rightItemRI.texture = null;
        leftItemRI.texture = updatedItem.texture;
        var c = leftItemRI.color;
        leftItemRI.color = new Color(c.r, c.g, c.b, 0);
        leftItemRT.sizeDelta = new Vector2(updatedItem.texture.width * iconsScale, updatedItem.texture.height * iconsScale);

        compoundItemsRT.gameObject.GetComponent<HorizontalLayoutGroup>().SetLayoutHorizontal();
        // Cleared before measuring, so a later AddCompoundItem does not apply this result a second
        // time.
        updatedItem = null;
        Canvas.ForceUpdateCanvases();
        float _textWidth = compoundItemsRT.sizeDelta.x;
        float _textHeight = compoundItemsRT.sizeDelta.y;

        bubbleSize = new Vector2(_textWidth + globalMargin.x + globalWidthOffset,
                             _textHeight + globalMargin.y + tipMarginY + (type == BubbleType.Hearts ? heartsOverlapping : 0));
        bubbleRT.sizeDelta = bubbleSize;
        backgroundsRT.localPosition = new Vector3(backgroundsRT.localPosition.x, tipMarginY, backgroundsRT.localPosition.z);
        backgroundsRT.sizeDelta = new Vector2(_textWidth + globalMargin.x, _textHeight + globalMargin.y);
        iTween.Stop(gameObject, "value");
        _isHiding = false;
        SetAlpha(1);
        c = rightItemRI.color;
        rightItemRI.color = new Color(c.r, c.g, c.b, 0);

        float _oldWidth = gameObject.GetComponent<RectTransform>().sizeDelta.x;
        float _newWidth = bubbleSize.x;
        float _oldHeight = gameObject.GetComponent<RectTransform>().sizeDelta.y;
        float _newHeight = bubbleSize.y;
        _scaleXMax = _newWidth;
        _scaleYMax = _newHeight;
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", _oldWidth,
            "to", _newWidth,
            "time", .25f,
            "easetype", "linear",
            "onupdate", "SetWidth",
            "ignoretimescale", true));
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", _oldHeight,
            "to", _newHeight,
            "time", .25f,
            "easetype", "linear",
            "onupdate", "SetHeight",
            "ignoretimescale", true));

        // The result fades in from 0 to 1 over 0.35 seconds through SetItemAlpha. With
        // closeAfterCombine set, the bubble hides once the fade ends. The tween runs on the left
        // item but calls back on this bubble.
        Hashtable hash = new Hashtable();
        hash.Add("from", 0);
        hash.Add("to", 1f);
        hash.Add("time", 0.35f);
        hash.Add("onupdatetarget", gameObject);
        hash.Add("onupdate", "SetItemAlpha");
        hash.Add("ignoretimescale", true);
        if (_closeAfterCombine)
        {
            hash.Add("oncompletetarget", gameObject);
            hash.Add("oncomplete", "HideBubble");
        }
        iTween.ValueTo(leftItemRT.gameObject, hash);
    }
    private void SetItemAlpha(float newValue)
    {
        var c = leftItemRI.color;
        leftItemRI.color = new Color(c.r, c.g, c.b, newValue);
    }

    private void Update()
    {
        // The frame delta is computed by hand from Time.time.
        _currentDeltaTime = Time.time - _currentTime;
        _currentTime = Time.time;
        if (type == BubbleType.Thought)
        {
            timeLeftForChange -= _currentDeltaTime;
            // Advances and wraps thoughtIndex; with 3 sprites it goes 1, 2, 0, 1. A null entry
            // hides the icon for its turn.
            if (timeLeftForChange <= 0 && sprites != null)
            {
                timeLeftForChange = thoughtDelayBetweenSprites;
                thoughtIndex++;
                if (thoughtIndex > sprites.Count - 1)
                {
                    thoughtIndex = 0;
                }
                if (sprites[thoughtIndex] != null)
                {
                    iconRI.texture = sprites[thoughtIndex].texture;
                    var c2 = iconRI.color;
                    iconRI.color = new Color(c2.r, c2.g, c2.b, 1);
                }
                else
                {
                    iconRI.texture = null;
                    var c2 = iconRI.color;
                    iconRI.color = new Color(c2.r, c2.g, c2.b, 0);
                }
            }
        }
        // While the bubble is more than 0.01 from the target on any axis, iTween.MoveUpdate eases
        // the local position toward it over alignTime, ignoring time scale. The tip is
        // repositioned every frame so it keeps pointing at the speaker.
        if (!AlmostEqual(transform.localPosition, targetLocalPosition, .01f))
        {
            iTween.MoveUpdate(gameObject, iTween.Hash(
                "position", targetLocalPosition,
                "time", alignTime,
                "islocal", true,
                "delay", 0,
                "ignoretimescale", true));
            UpdateTipPosition();
        }
        // _handledFont starts unset, so the first Update normally runs UpdateSize once. After
        // that, only a change of font or size triggers it.
        if (textT.font != _handledFont || textT.fontSize != _handledFontSize)
        {
            UpdateSize();
        }
    }

    /// <summary>
    /// Returns true if given vectors are almost equal. Both vectors can be either localPosition or anchoredPosition.
    /// </summary>
    public bool AlmostEqual(Vector3 v1, Vector3 v2, float precision)
    {
        // Compares each axis separately against precision. For example, (0,0,0) and (0.005,0,0.02)
        // at 0.01 are not equal because z differs by 0.02.
        bool isEqual = true;

        if (Mathf.Abs(v1.x - v2.x) > precision)
        {
            isEqual = false;

        }

        if (Mathf.Abs(v1.y - v2.y) > precision)
        {
            isEqual = false;

        }

        if (Mathf.Abs(v1.z - v2.z) > precision)
        {
            isEqual = false;

        }

        return isEqual;

    }

    private void UpdateTipPosition()
    {
        // The simple tip is the default; the branches below may replace _tipRT.
        _tipRT = tipSimpleRT;
        if (tipType == TipType.SimpleCentered)
        {
            tipSimpleRT.localPosition = new Vector3(0, tipSimpleRT.localPosition.y, tipSimpleRT.localPosition.z);
        }
        else if (tipType == TipType.Mind)
        {
            // The tip's x follows the speaker's offset from the bubble, clamped so it stays
            // mindTipMinMarginX from each edge. The tip is mirrored when it sits on the left half.
            float _relativeXposition = characterLocalPosition.x - bubbleRT.localPosition.x;
            float xlimit = (bubbleRT.sizeDelta.x - mindTipMinMarginX * 2) / 2;
            float xPos = Mathf.Max(-1, Mathf.Min(1, _relativeXposition / xlimit)) * xlimit;
            mindTipRT.localPosition = new Vector3(xPos, tipSimpleRT.localPosition.y, tipSimpleRT.localPosition.z);
            mindTipRT.localScale = new Vector3((mindTipRT.localPosition.x < 0 ? -1 : 1), 1, 1);
            _tipRT = mindTipRT;

        }
        else
        {
            // Example: width 300 and tipMinMarginX 35 give xlimit (300-70)/2 = 115. A speaker 50
            // to the right puts the tip at 50, while one 200 to the right is clamped to 115.
            float _relativeXposition = characterLocalPosition.x - bubbleRT.localPosition.x;
            float xlimit = (bubbleRT.sizeDelta.x - tipMinMarginX * 2) / 2;
            float xPos = Mathf.Max(-1, Mathf.Min(1, _relativeXposition / xlimit)) * xlimit;
            tipSimpleRT.localPosition = new Vector3(xPos, tipSimpleRT.localPosition.y, tipSimpleRT.localPosition.z);
            if (tipType == TipType.SimpleLong)
            {
                _tipRT = tipSimpleLongRT;
            }
            else if (tipType == TipType.Jagged)
            {
                _tipRT = tipJaggedRT;
            }
            else if (tipType == TipType.Tilt)
            {
                _tipRT = tipLongRightRT;
            }
        }

        // tipMarginY follows the chosen tip's height; a tip 40 high gives 27.5. The mask fields
        // are re-read from that tip: the mask at child 0, and the mask image at child 0 of the
        // mask.
        tipMarginY = _tipRT.sizeDelta.y - 12.5f;
        tipRI = _tipRT.GetComponent<RawImage>();
        tipMaskRT = _tipRT.GetChild(0).GetComponent<RectTransform>();
        tipMaskImageRI = tipMaskRT.GetChild(0).GetComponent<RawImage>();
        tipMaskImageRT = tipMaskImageRI.GetComponent<RectTransform>();

    }

    public void SetPositions(Vector3 bubblePos, Vector3 charPos)
    {
        // Unity's overloaded equality makes a destroyed bubble compare equal to null, so calls
        // arriving after Remove stop here.
        if (this == null)
        {
            return;
        }
        targetLocalPosition = bubblePos;
        characterLocalPosition = charPos;
        // An inactive bubble gets no Update, so it jumps straight to the target instead of waiting
        // for MoveUpdate.
        if (!gameObject.activeSelf)
        {
            transform.localPosition = targetLocalPosition;
        }
        UpdateTipPosition();
    }
    public List<Sprite> GetSprites()
    {
        return sprites;
    }
    /// <summary>
    /// Runs as the oncomplete of HideBubble's fade: it removes the bubble from the list, destroys
    /// it and realigns the rest.
    /// </summary>
    public void Remove()
    {
        M.UI.bubbleCanvas.bubbles.Remove(this);
        Destroy(gameObject);
        M.UI.bubbleCanvas.AlignBubbles(false);
    }
    /// <summary>
    /// Swaps the texture of an item in the first row only, without resizing it. Rows hold at most
    /// two items.
    /// </summary>
    public void ReplaceItemSprite(Sprite newSprite, int itemIndex = 0)
    {

        itemsRT.transform.GetChild(0).GetChild(itemIndex).GetComponent<RawImage>().texture = newSprite.texture;
    }

    /// <summary>
    /// Enum.Parse matches names case-sensitively and also accepts numeric text, so "Fill" and "2"
    /// both give Fill. A null, empty or unknown name throws, and the catch returns defaultType.
    /// </summary>
    public static BubbleType GetBubbleTypeFromString(string typeString, BubbleType defaultType)
    {
        try
        {
            return (BubbleType)Enum.Parse(typeof(BubbleType), (typeString));
        }
        catch (Exception)
        {
            return defaultType;
        }
    }



    private float _currentTime;
    private float _currentDeltaTime;
    /// <summary>
    /// Sizes the scale tweens are measured against. SetWidth and SetHeight divide by the Max
    /// values, so these must be set before each tween starts.
    /// </summary>
    private float _scaleXMin, _scaleXMax, _scaleYMin, _scaleYMax;
    private float _textBaseY;
    public void FlipH()
    {
        // Mirrors bubbleRT by negating this transform's x scale, and SetWidth keeps that sign
        // during later tweens. textRT receives the unnegated values.
        bubbleRT.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
        textRT.transform.localScale = new Vector3(+transform.localScale.x, transform.localScale.y, transform.localScale.z);
    }
    public void FlipV()
    {
        // Mirrors bubbleRT vertically, and SetHeight keeps that sign during later tweens. textRT
        // receives the unnegated values.
        bubbleRT.localScale = new Vector3(transform.localScale.x, -transform.localScale.y, transform.localScale.z);
        textRT.transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, transform.localScale.z);
    }
    private bool _closeAfterCombine;
    /// <summary>
    /// Fetched in Awake and resized at the end of every UpdateByType.
    /// </summary>
    BoxCollider2D _boxCollider;
    private Font _handledFont;
    private int _handledFontSize;
}
