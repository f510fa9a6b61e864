/*
 * Lets a SliderSkin restyle the slider's assigned images and, when the skin asks, switch the fill
 * image's fill mode and the slider direction. It also reports whether the slider is fully visible
 * from the gameplay camera.
 */
using UnityEngine;

namespace Root
{
	/// <summary>
	/// Slider used to represent general sliders of any kind
	/// </summary>
	public class Slider : UnityEngine.UI.Slider
	{
		public Image background;
		public Image foreground;
		public Image handle;
		public RadialSliderHandle radialSliderHandle;
		public Image fill;

		private RectTransform _rectTransform;
		/// <summary>
		/// The RectTransform is looked up once and reused, and looked up again if the cached one is
		/// destroyed.
		/// </summary>
		private RectTransform RectTransform { get { if (_rectTransform == null) _rectTransform = GetComponent<RectTransform>(); return _rectTransform; } }

		/// <summary>
		/// Applies the UI skin
		/// </summary>
		/// <param name="skin">Skin.</param>
		public virtual void UISkin(SliderSkin skin)
		{
			if (background != null) background.UISkin(skin.background);
			if (foreground != null) foreground.UISkin(skin.foreground);
			if (fill != null) fill.UISkin(skin.fill);
			if (handle != null) handle.UISkin(skin.handle);

			// The direction override only takes effect when a fill image is assigned.
			if (skin.changeSliderType)
			{
				if (null != fill)
				{
					fill.type = skin.fill.type;
					fill.fillMethod = skin.fillMethod;
					fill.fillOrigin = skin.fillOrigin;
					fill.fillClockwise = skin.clockwise;

					if (skin.overrideFillDirection)
						direction = skin.sliderDirection;
				}
			}
		}

		public bool IsFullyVisible()
		{
			if (RectTransform == null) return false;
			return RectTransform.IsFullyVisibleFrom(M.CM.gameplayCamera);
		}

	}
}
