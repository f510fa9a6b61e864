/*
 * Translates the sibling Text through M.LANG and keeps it translated. Static components translate
 * once, on an Update after M.UI is initialized and text is present. Dynamic ones also translate on
 * every enable and whenever the displayed text changes to something other than the last source or
 * result. A language change retranslates from the stored source text.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class Translator : MonoBehaviour {
    /// <summary>
    /// Set after the first translation of either type; it stops further Update work for Static
    /// components and lets a language change use the stored source.
    /// </summary>
    private bool _staticTranslated = false;
    public enum Type { Static, Dynamic };
    public Type type;

    private Text _textObject;
    private bool _initialized = false;
    public bool Initialized
    {
        get
        {
            return _initialized;
        }
    }

    /// <summary>
    /// Source and result of the last lookup; Update compares the shown text with both, so its own
    /// output does not count as a change.
    /// </summary>
    private string _lastTranslatedText = "";
    private string _lastTranslationResult = "";

    void Start () {
        Init();
    }

    void OnEnable()
    {
        if (!Initialized)
            Init();

        if (type == Type.Dynamic)
        {
            Translate();
        }
    }

    /// <summary>
    /// OnEnable runs before Start, so Init usually runs there first; the guard keeps
    /// LanguageChanged subscribed only once.
    /// </summary>
    void Init()
    {
        if (Initialized)
            return;

        M.EM.LanguageChanged += OnLanguageChanged;

        _textObject = GetComponent<Text>();

        _initialized = true;
    }

    void OnDestroy()
    {
        if (M.EM != null)
            M.EM.LanguageChanged -= OnLanguageChanged;
    }

    protected void Translate(bool usePreviousText = false)
    { 
        string text = _textObject.text;
        // After a translation the displayed text is a result, so a language change looks up the
        // stored source instead.
        if (usePreviousText && _staticTranslated)
            text = _lastTranslatedText;

        // Empty text is not looked up, yet the translation still counts as done.
        if (!string.IsNullOrEmpty(text))
        {
            string newText = M.LANG[text];
            _textObject.text = newText;

            _lastTranslatedText = text;
            _lastTranslationResult = newText;
        }

        _staticTranslated = true;
    }

    protected void Update()
    {
        if (!M.UI.Initialized)
            return;

        if (type == Type.Static && _staticTranslated)
            return;

        if (!CheckIfTextWasModified())
            return;
        
        Translate();
    }

    void OnLanguageChanged(C.SupportedLanguages oldLang, C.SupportedLanguages newLang)
    {
        if (oldLang == newLang)
            return;

        Translate(true);
    }

    bool CheckIfTextWasModified()
    {
        return _lastTranslatedText != _textObject.text && _lastTranslationResult != _textObject.text;
    }
}
