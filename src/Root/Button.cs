/*
 * Root UI controls extend Unity's Button, Toggle, Image and InputField. Buttons track whether they
 * are pressed and show their selection frame only while selected. They play a hover sound on
 * select and pointer enter, and on each click they report to M.EM and mark the input as served by
 * the UI. Skins are applied per element image: SkinableButton takes its ButtonSkin from the game
 * skin once M.UI is initialized, then re-skins on every content load, preferring the location
 * skin. Checkbox and Image apply their own skin types, and InputField registers itself with M.IN
 * when selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Root
{
    public class Button : UnityEngine.UI.Button
    {
        /// <summary>
        /// Every element image is optional; each method here that uses one checks it for null
        /// first, so a prefab can leave any of them unassigned.
        /// </summary>
        public Image selectionFrame;
        public Image background;
        public Image shadow;
        public Image frame;
        public Image highlight;
        public Image shine;
        public Image icon;
        public Text text;

        /// <summary>
        /// True from pointer down until pointer up, and also cleared on pointer exit, so IsDown
        /// reads false after the pointer is dragged off while still held.
        /// </summary>
        private bool _isDown;

        private const string SELF_NAME = "button_self";
        private const string SHADOW_NAME = "button_shadow";
        private const string TEXT_NAME = "button_text";
        private const string ICON_NAME = "button_icon";

        private RectTransform _rectTransform;

        public bool IsDown { get { return _isDown; } }
        /// <summary>
        /// Looked up lazily and cached; GetComponent runs again only while the cached value is
        /// null.
        /// </summary>
        private RectTransform RectTransform
        {
            get
            {
                if (_rectTransform == null)
                {
                    _rectTransform = GetComponent<RectTransform>();
                }
                return _rectTransform;
            }
        }

        protected override void Start()
        {
            base.Start();

            // Hides the frame at start, so it appears only after OnSelect even if the prefab
            // leaves it active.
            DisplaySelectionFrame(false);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            // Sound plays only for an interactable button once the audio manager is initialized,
            // so a disabled button reached by navigation stays silent.
            if (this.interactable && M.AM.Initialized)
            {
                M.AM.OnPlayUISoundDelegate(UISoundMarker.buttonHover, gameObject);
            }
            // selected image
            DisplaySelectionFrame(true);
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            base.OnDeselect(eventData);
            // normal image
            DisplaySelectionFrame(false);
        }

        public override void OnPointerEnter(PointerEventData data)
        {
            base.OnPointerEnter(data);
            if (this.interactable && M.AM.Initialized)
            {
                M.AM.OnPlayUISoundDelegate(UISoundMarker.buttonHover, gameObject);
            }
        }
        public override void OnPointerExit(PointerEventData data)
        {
            base.OnPointerExit(data);

            _isDown = false;
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);

            // Reports the click to the game and marks the input as used by the UI so it does not
            // also act as a gameplay click.
            M.EM.OnButtonClicked(this);

            LockGameplayClick();
        }
        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            _isDown = true;
        }
        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            _isDown = false;
        }

        /// <summary>
        /// Called from OnPointerClick after every click; overriding it changes how the click is
        /// withheld from gameplay.
        /// </summary>
        public virtual void LockGameplayClick()
        {
            M.IN.InputServedUI(gameObject);
        }

        /// <summary>
        /// The GetComponent check keeps repeated calls from adding a second Translator to the same
        /// text.
        /// </summary>
        protected virtual void Translate()
        {
            if (text != null && text.GetComponent<Translator>() == null)
            {
                text.gameObject.AddComponent<Translator>();
            }
        }

        public virtual void UISkin(ButtonSkin skin)
        {
            // Compares with Unity's overloaded null, so a destroyed button is skipped.
            if (this == null || skin == null)
            {
                return;
            }

            // The background colour setting also replaces the Selectable's ColorBlock, so the
            // normal, highlighted and pressed tints follow the skin.
            if (skin.backgroundImageSettings.changeColor)
            {
                colors = skin.backgroundColorBlock;
            }

            if (selectionFrame != null)
            {
                // The selection frame is skinned without changing its active state, which is
                // controlled by select and deselect.
                SetElementSkin(selectionFrame, skin.selectionFrameSettings, false);
            }

            if (background != null)
            {
                SetElementSkin(background, skin.backgroundImageSettings);
            }

            if (frame != null)
            {
                SetElementSkin(frame, skin.frameSettings);
            }

            if (shadow != null)
            {
                SetElementSkin(shadow, skin.shadowSettings);
            }

            if (shine != null)
            {
                SetElementSkin(shine, skin.shineSettings);
            }

            if (highlight != null)
            {
                SetElementSkin(highlight, skin.highlightSettings);
            }

            if (skin.buttonText != null && text != null)
            {
                text.UISkin(skin.buttonText);
            }
        }

        private void SetElementSkin(Image img, ButtonSkin.ButtonImageSettings settings, bool influenceObjectActivity = true)
        {
            // Sprite and image type change together; with changeSprite false the current sprite
            // stays, so the activity check below keeps whatever the element already had.
            if (settings.changeSprite)
            {
                img.sprite = settings.sprite;
                img.type = settings.spriteType;
            }

            if (settings.changeColor)
            {
                img.color = settings.color;
            }

            if (influenceObjectActivity)
            {
                // An element with no sprite after skinning is deactivated.
                img.gameObject.SetActive(img.sprite != null);
            }
        }

        /// <summary>
        /// Only the Image and Text components are toggled, not their GameObjects, so layout is
        /// kept; icon and selectionFrame are not touched. Interactable follows visibility, so a
        /// hidden button cannot be clicked.
        /// </summary>
        public void SetVisible(bool visible)
        {
            if (background != null)
            {
                background.enabled = visible;
            }

            if (shadow != null)
            {
                shadow.enabled = visible;
            }

            if (frame != null)
            {
                frame.enabled = visible;
            }

            if (highlight != null)
            {
                highlight.enabled = visible;
            }

            if (shine != null)
            {
                shine.enabled = visible;
            }

            if (text != null)
            {
                text.enabled = visible;
            }

            interactable = visible;
        }

        private void DisplaySelectionFrame(bool show)
        {
            if (selectionFrame != null)
            {
                selectionFrame.gameObject.SetActive(show);
            }
        }

        /// <summary>
        /// Returns false without a RectTransform; otherwise the test is left to
        /// C.IsFullyVisibleFrom against the gameplay camera.
        /// </summary>
        public bool IsFullyVisible()
        {
            if (RectTransform == null)
            {
                return false;
            }

            return C.IsFullyVisibleFrom(RectTransform, M.CM.gameplayCamera);
        }
    }

    public class SkinableButton : Button
    {
        private ButtonSkin _buttonSkin;
        /// <summary>
        /// Chooses which ButtonSkin entry is fetched from the game skin and the location skin.
        /// </summary>
        public ButtonSkinType skinType;
        /// <summary>
        /// Set by UIGameSkin; it gates OnEnable and Update, so the first skinning and the
        /// ContentLoaded subscription each happen once per instance.
        /// </summary>
        private bool _skinned;


        /// <summary>
        /// Outside play mode nothing is done, so enabling the button in the editor touches no
        /// managers.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            // Skins once on enable if the UI is ready; otherwise Update retries until it is.
            if (!Application.isPlaying || M.UI == null || !M.UI.Initialized || _skinned)
            {
                return;
            }

            M.EM.ContentLoaded += OnContentLoaded;
            UIGameSkin();
        }

        public virtual void UIGameSkin()
        {
            // Without a game skin, _buttonSkin keeps its previous value and no skin is applied,
            // yet _skinned is still set, so there is no retry.
            if (M.UI.gameSkin != null)
            {
                _buttonSkin = M.UI.gameSkin.GetButtonSkin(skinType);
            }

            if (_buttonSkin != null)
            {
                UISkin(_buttonSkin);
            }

            _skinned = true;
        }

        /// <summary>
        /// The location skin takes priority, falling back to the game skin chosen in UIGameSkin.
        /// </summary>
        public virtual void UISkin()
        {
            ButtonSkin skin = null;
            if (M.UI.locationSkin != null)
            {
                skin = M.UI.locationSkin.GetButtonSkin(skinType);
            }
            if (skin == null)
            {
                skin = _buttonSkin;
            }
            // UISkin(ButtonSkin) returns at once on null, so with neither skin defined the button
            // keeps its current look.
            UISkin(skin);
        }

        protected void Update()
        {
            if (!Application.isPlaying || !M.UI.Initialized || _skinned)
            {
                return;
            }

            // Subscribed at most once, because _skinned is set by UIGameSkin just after. It
            // re-skins on each content load using the location skin, until OnDestroy.
            M.EM.ContentLoaded += OnContentLoaded;
            UIGameSkin();
    
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The null check lets the button be destroyed while no event manager exists.
            if (M.EM != null) M.EM.ContentLoaded -= OnContentLoaded;
        }

        /// <summary>
        /// The arguments are ignored; every content load re-skins.
        /// </summary>
        private void OnContentLoaded(MainManager.ContentType type, MainManager.ContentType sourceType, string level)
        {
            UISkin();
        }
    }

    public class Checkbox : UnityEngine.UI.Toggle
    {
        public Image background;
        public Image checkmark;
        public Image frame;

        private RectTransform _rectTransform;

        private RectTransform RectTransform
        {
            get
            {
                if (_rectTransform == null)
                {
                    _rectTransform = GetComponent<RectTransform>();
                }
                return _rectTransform;
            }
        }

        /// <summary>
        /// Each part goes to Root.Image.UISkin, which ignores a null part, so a CheckboxSkin may
        /// leave parts unset.
        /// </summary>
        public virtual void UISkin(CheckboxSkin skin)
        {
            if (background != null)
            {
                background.UISkin(skin.background);
            }

            if (checkmark != null)
            {
                checkmark.UISkin(skin.checkmark);
            }

            if (frame != null)
            {
                frame.UISkin(skin.frame);
            }
        }

        public bool IsFullyVisible()
        {
            if (RectTransform == null)
            {
                return false;
            }

            // Same test as Button.IsFullyVisible: no RectTransform gives false.
            return C.IsFullyVisibleFrom(RectTransform, M.CM.gameplayCamera);
        }
    }

    public class Image : UnityEngine.UI.Image
    {
        public virtual void UISkin(ImageSkin skin)
        {
            if (skin == null || this == null)
            {
                return;
            }

            // For example, a skin with changeSprite set and no sprite clears the sprite, and the
            // line below then disables the image.
            if (skin.changeSprite)
            {
                sprite = skin.sprite;
                type = skin.type;
            }

            if (skin.changeColor)
            {
                color = skin.color;
            }

            // Can only turn the image off, never on, so an image already disabled stays disabled.
            enabled &= sprite != null;
        }
    }

    public class InputField : UnityEngine.UI.InputField
    {
        public override void OnSelect(BaseEventData eventData)
        {
            // Set before the base call so the input manager knows the active field while selection
            // is handled.
            M.IN.activeInputField = this;
            // M.IN.activeInputField then names this field while the base selection runs.
            base.OnSelect(eventData);
        }
    }
}
