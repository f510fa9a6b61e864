using System;
using System.Collections.Generic;
using UnityEngine;
using Root;

using Type = Clock.ClockType;

// Config containing skins for animations, fonts and colors as well as helper methods for finding only needed from whole.
// Can be built automatically with UIConfigUpdater.
// Consist of config spreadsheet with bulk skins for every level.
// In each dictionary are only these skins that are needed by templates in current displayed level.
// As some templates can have different skins (like main character) templates are refreshed
// when language sprites are loaded to fetch corresponding skins.
public class UIConfig : MonoBehaviour
{
    public Type clockType;

    /// <summary>
    /// T is the skin enum and U the skin data; type and types let one entry name one or several
    /// keys.
    /// </summary>
    [Serializable]
    public class SkinConfig<T, U> where T : struct where U : class
    {
        [SerializeField] public T type;
        [SerializeField] public T[] types;
        [SerializeField] public U data;
    }

    private SkinTemplate[] skinTemplates;

    // Dictionaries
    private Dictionary<ButtonSkinType, ButtonSkin> _buttonSkin;
    private Dictionary<TextSkinType, TextSkin> _textSkin;
    private Dictionary<ImageSkinType, ImageSkin> _imageSkin;
    private Dictionary<PanelSkinType, PanelSkin> _panelSkin;
    private Dictionary<SliderSkinType, SliderSkin> _sliderSkin;
    private Dictionary<ScrollbarSkinType, ScrollbarSkin> _scrollbarSkin;
    private Dictionary<CheckboxSkinType, CheckboxSkin> _checkboxSkin;
    private Dictionary<AnimationSkinType, List<Sprite>> _animationSkin;

    // This methods are used for fetching needed skin from theme.
    // General method for getting skin found in the dictionary, it creates data class if opted.
    private U GetSkin<T, U>(Dictionary<T, U> dictionary, T key, bool forceCreate = false) where T : struct where U : new()
    {
        if (dictionary.ContainsKey(key))
        {
            return dictionary[key];
        }
        else if (forceCreate)
        {
            var theme = new U();
            dictionary.Add(key, theme);
            return theme;
        }
        else
        {
            return default(U);
        }
    }

    public ButtonSkin GetButtonSkin(ButtonSkinType type, bool forceCreate = false) => GetSkin(_buttonSkin, type, forceCreate);
    public TextSkin GetTextSkin(TextSkinType type, bool forceCreate = false) => GetSkin(_textSkin, type, forceCreate);
    public ImageSkin GetImageSkin(ImageSkinType type, bool forceCreate = false) => GetSkin(_imageSkin, type, forceCreate);
    public PanelSkin GetPanelSkin(PanelSkinType type, bool forceCreate = false) => GetSkin(_panelSkin, type, forceCreate);
    public SliderSkin GetSliderSkin(SliderSkinType type, bool forceCreate = false) => GetSkin(_sliderSkin, type, forceCreate);
    public ScrollbarSkin GetScrollbarkin(ScrollbarSkinType type, bool forceCreate = false) => GetSkin(_scrollbarSkin, type, forceCreate);
    public CheckboxSkin GetCheckboxSkin(CheckboxSkinType type, bool forceCreate = false) => GetSkin(_checkboxSkin, type, forceCreate);
    public List<Sprite> GetAnimationSkin(AnimationSkinType type, bool forceCreate = false) => GetSkin(_animationSkin, type, forceCreate);

    /// <summary>
    /// The dictionaries start empty and are filled through forceCreate by the templates' Init calls
    /// below.
    /// </summary>
    public void Init()
    {
        M.UI.gameSkin = this;

        _imageSkin = new Dictionary<ImageSkinType, ImageSkin>();
        _buttonSkin = new Dictionary<ButtonSkinType, ButtonSkin>();
        _textSkin = new Dictionary<TextSkinType, TextSkin>();
        _sliderSkin = new Dictionary<SliderSkinType, SliderSkin>();
        _checkboxSkin = new Dictionary<CheckboxSkinType, CheckboxSkin>();
        _animationSkin = new Dictionary<AnimationSkinType, List<Sprite>>();
        _scrollbarSkin = new Dictionary<ScrollbarSkinType, ScrollbarSkin>();
        _panelSkin = new Dictionary<PanelSkinType, PanelSkin>();

        // Only templates present at Init are found; ones created later are never refreshed.
        skinTemplates = FindObjectsOfType<SkinTemplate>();
        foreach(SkinTemplate template in skinTemplates)
        {
            template.Init();
        }

        // The handler is never removed, so repeated Init calls subscribe it more than once.
        M.EM.LanguageSpritesLoaded += RefreshTemplates;
    }

    private void RefreshTemplates()
    {
        foreach(SkinTemplate template in skinTemplates)
        {
            template.Refresh();
        }
    }
}
