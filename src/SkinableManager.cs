/*
 * Resolves the sprite, tint color and animation frames for each skin slot by checking three
 * sources in order: the location skin, then the game skin, then defaults that Awake builds from
 * this component's inspector fields. The two config fields are set from outside and may be null,
 * in which case that step is skipped. Lookups that reach the defaults need Awake to have run,
 * since the fallback dictionaries are only created there. Sprites come back as freshly created
 * Sprite objects, while colors and frame lists come back as found.
 */
using Root;
using System.Collections.Generic;
using UnityEngine;

public class SkinableManager : MonoBehaviour {
	// Images
	Dictionary<ImageSkinType, ImageSkin> _images;
	[HideInInspector]
	public UIConfig gameSkin;
	[HideInInspector]
	public UILocationConfig locationSkin;

	public Color exclamationMarkColor = Color.white;
	/// <summary>
	/// Tints paired with the star sprites in Awake; each defaults to white.
	/// </summary>
	public Color starOffColor = Color.white, starSilverColor = Color.white, starGoldColor = Color.white, starRainbowColor = Color.white;

	// Animations
	Dictionary<AnimationSkinType, List<Sprite>> _animations;

	public List<Sprite> dotSprites;
	public List<Sprite> coinSprites;
	public List<Sprite> paymentSprites;
	public List<Sprite> stockerCounterSprites;

	public Sprite exclamationMark;
	public Sprite starOffSprite;
	public Sprite starSilverSprite, hudStarSilverSprite;
	public Sprite starGoldSprite, hudStarGoldSprite;
	public Sprite starRainbowSprite, hudStarRainbowSprite;
	public Sprite critterHudEasySprite, critterHudNormalSprite, critterHudHardSprite;
	public Sprite critterPopupEasySprite, critterPopupNormalSprite, critterPopupHardSprite;
	public Sprite diamondHudEasySprite, diamondHudNormalSprite, diamondHudHardSprite;
	public Sprite diamondPopupEasySprite, diamondPopupNormalSprite, diamondPopupHardSprite;
	public List<Sprite> objectiveProgressFrames;


    /// <summary>
    /// Fills the fallback tables from the inspector fields; assigning different sprites or colors
    /// to those fields later is not picked up, since the current values are placed into new
    /// ImageSkin objects here.
    /// </summary>
    void Awake() {
		_images = new Dictionary<ImageSkinType, ImageSkin>();
		_animations = new Dictionary<AnimationSkinType, List<Sprite>>();

		_images[ImageSkinType.IconExclamationMark] = new ImageSkin() {
			sprite = exclamationMark,
			color = exclamationMarkColor
		};
		// The slot background reuses the off-star sprite and color.
		_images[ImageSkinType.MiscSlotBackground] = new ImageSkin() {
			sprite = starOffSprite,
			color = starOffColor
		};
		// Star tiers map Easy to silver, Normal to gold and Hard to rainbow, with popup and HUD
		// variants sharing one color per tier.
		_images[ImageSkinType.PopupStarEasy] = new ImageSkin() {
			sprite = starSilverSprite,
			color = starSilverColor
		};
		_images[ImageSkinType.HudStarEasy] = new ImageSkin() {
			sprite = hudStarSilverSprite,
			color = starSilverColor
		};
		_images[ImageSkinType.PopupStarNormal] = new ImageSkin() {
			sprite = starGoldSprite,
			color = starGoldColor
		};
		_images[ImageSkinType.HudStarNormal] = new ImageSkin() {
			sprite = hudStarGoldSprite,
			color = starGoldColor
		};
		_images[ImageSkinType.PopupStarHard] = new ImageSkin() {
			sprite = starRainbowSprite,
			color = starRainbowColor
		};
		_images[ImageSkinType.HudStarHard] = new ImageSkin() {
			sprite = hudStarRainbowSprite,
			color = starRainbowColor
		};


		// Crown slots use the diamond sprites; crown and critter slots have no color field and
		// default to white.
		_images[ImageSkinType.PopupCrownEasy] = new ImageSkin() {
			sprite = diamondPopupEasySprite,
			color = Color.white
		};
		_images[ImageSkinType.PopupCrownNormal] = new ImageSkin() {
			sprite = diamondPopupNormalSprite,
			color = Color.white
		};
		_images[ImageSkinType.PopupCrownHard] = new ImageSkin() {
			sprite = diamondPopupHardSprite,
			color = Color.white
		};
		_images[ImageSkinType.PopupCritterEasy] = new ImageSkin() {
			sprite = critterPopupEasySprite,
			color = Color.white
		};
		_images[ImageSkinType.PopupCritterNormal] = new ImageSkin() {
			sprite = critterPopupNormalSprite,
			color = Color.white
		};
		_images[ImageSkinType.PopupCritterHard] = new ImageSkin() {
			sprite = critterPopupHardSprite,
			color = Color.white
		};
		_images[ImageSkinType.HudCrownEasy] = new ImageSkin() {
			sprite = diamondHudEasySprite,
			color = Color.white
		};
		_images[ImageSkinType.HudCrownNormal] = new ImageSkin() {
			sprite = diamondHudNormalSprite,
			color = Color.white
		};
		_images[ImageSkinType.HudCrownHard] = new ImageSkin() {
			sprite = diamondHudHardSprite,
			color = Color.white
		};
		_images[ImageSkinType.HudCritterEasy] = new ImageSkin() {
			sprite = critterHudEasySprite,
			color = Color.white
		};
		_images[ImageSkinType.HudCritterNormal] = new ImageSkin() {
			sprite = critterHudNormalSprite,
			color = Color.white
		};
		_images[ImageSkinType.HudCritterHard] = new ImageSkin() {
			sprite = critterHudHardSprite,
			color = Color.white
		};

		// The lists are stored by reference, so the manager fallback returns these same inspector
		// lists.
		_animations[AnimationSkinType.cash] = paymentSprites;
		_animations[AnimationSkinType.dot] = dotSprites;
		_animations[AnimationSkinType.coin] = coinSprites;
		_animations[AnimationSkinType.objectivesProgressFrames] = objectiveProgressFrames;
		_animations[AnimationSkinType.stockerCounterStates] = stockerCounterSprites;
    }
	
	/// <summary>
	/// Returns the first sprite whose skin entry has changeSprite set, checking location then game,
	/// else the default. changeSprite reports the flag of the entry from the last config queried,
	/// or false if that config had none: a location entry with changeSprite false and a null game
	/// skin gives false and the default sprite; if the game skin exists but has no entry, imageSkin
	/// becomes null and the result is false.
	/// </summary>
	public Sprite GetImage(ImageSkinType type, out bool changeSprite) {
		changeSprite = false;

		// Find skin config
		ImageSkin imageSkin = null;
		bool sfDefined = false;
		Sprite sf = null;

		// Location
		if (locationSkin != null) {
			imageSkin = locationSkin.GetImageSkin(type, forceCreate: false);
			if (imageSkin != null) {
				if (imageSkin.changeSprite) {
					sf = imageSkin.sprite;
					sfDefined = true;
				}
			}
		}

		// Game (fallback)
		if (!sfDefined && gameSkin != null) {
			imageSkin = gameSkin.GetImageSkin(type, forceCreate: false);
			if (imageSkin != null) {
				if (imageSkin.changeSprite) {
					sf = imageSkin.sprite;
					sfDefined = true;
				}
			}
		}

		// Manager (last fallback)
		if (!sfDefined && _images.ContainsKey(type)) {
			sf = _images[type].sprite;
		}

		if (imageSkin != null) {
			changeSprite = imageSkin.changeSprite;
		}

		if (sf != null) {
			// A new Sprite is built on each call from the found sprite's texture, rect, pivot and
			// pixelsPerUnit, so repeated calls produce distinct objects.
			return Sprite.Create(sf.texture, sf.rect, sf.pivot, sf.pixelsPerUnit);
		}

		return null;
	}

	/// <summary>
	/// Same three-step lookup as the overload above, without reporting the flag; null when no
	/// source supplies a sprite.
	/// </summary>
	public Sprite GetImage(ImageSkinType type) {
		// Find skin config
		ImageSkin imageSkin = null;
		bool sfDefined = false;
		Sprite sf = null;

		// Location
		if (locationSkin != null) {
			imageSkin = locationSkin.GetImageSkin(type, forceCreate: false);

			if (imageSkin != null) {
				if (imageSkin.changeSprite) {
					sf = imageSkin.sprite;
					sfDefined = true;
				}
			}
		}

		// Game (fallback)
		if (!sfDefined && gameSkin != null) {
			imageSkin = gameSkin.GetImageSkin(type, forceCreate: false);

			if (imageSkin != null) {
				if (imageSkin.changeSprite) {
					sf = imageSkin.sprite;
					sfDefined = true;
				}
			}
		}

		// Manager (last fallback)
		if (!sfDefined && _images.ContainsKey(type)) {
			sf = _images[type].sprite;
		}

		if (sf != null) {
			return Sprite.Create(sf.texture, sf.rect, sf.pivot, sf.pixelsPerUnit);
		}

		return null;
	}

	/// <summary>
	/// Looks up a tint the same way, but an entry counts only when its changeColor is set; white if
	/// no source defines one.
	/// </summary>
	public Color GetColor(ImageSkinType type) {
		ImageSkin imageSkin = null;
		bool colorDefined = false;
		Color color = Color.white;

		if (locationSkin != null) {
			imageSkin = locationSkin.GetImageSkin(type, forceCreate: false);
			if (imageSkin != null) {
				if (imageSkin.changeColor) {
					color = imageSkin.color;
					colorDefined = true;
				}
			}
		}

		if (!colorDefined && gameSkin != null) {
			imageSkin = gameSkin.GetImageSkin(type, forceCreate: false);
			if (imageSkin != null) {
				if (imageSkin.changeColor) {
					color = imageSkin.color;
					colorDefined = true;
				}
			}
		}

		if (!colorDefined && _images.ContainsKey(type)) {
			color = _images[type].color;
		}

		return new Color() {
			r = color.r,
			g = color.g,
			b = color.b,
			a = color.a
		};
	}

	public Color GetColor(ImageSkinType type, out bool changeColor) {
		ImageSkin imageSkin = null;
		bool colorDefined = false;
		Color color = Color.white;

		if (locationSkin != null) {
			imageSkin = locationSkin.GetImageSkin(type, forceCreate: false);
			if (imageSkin != null) {
				if (imageSkin.changeColor) {
					color = imageSkin.color;
					colorDefined = true;
				}
			}
		}

		if (!colorDefined && gameSkin != null) {
			imageSkin = gameSkin.GetImageSkin(type, forceCreate: false);
			if (imageSkin != null) {
				if (imageSkin.changeColor) {
					color = imageSkin.color;
					colorDefined = true;
				}
			}
		}

		if (!colorDefined && _images.ContainsKey(type)) {
			color = _images[type].color;
		}

		// Unlike the sprite overload, a missing entry in the last queried config yields true;
		// otherwise that entry's own changeColor flag is reported.
		changeColor = (imageSkin == null || imageSkin.changeColor);

		return new Color() {
			r = color.r,
			g = color.g,
			b = color.b,
			a = color.a
		};
	}

	/// <summary>
	/// Takes the first non-null frame list from location, game, then defaults; only null falls
	/// through, so a config returning an empty list stops the search.
	/// </summary>
	public List<Sprite> GetAnimationFrames(AnimationSkinType type) {
		List<Sprite> frames = null;
        if (locationSkin != null)
            frames = locationSkin.GetAnimationSkin(type, forceCreate: false);
        if (frames == null && gameSkin != null) {
			frames = gameSkin.GetAnimationSkin(type, forceCreate: false);
		}
		if (frames == null && _animations.ContainsKey(type)) {
			frames = _animations[type];
		}

        return frames;
	}
}
