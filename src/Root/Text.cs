using UnityEngine;
using UnityEngine.UI;

namespace Root
{
	public class Text : UnityEngine.UI.Text
	{
		protected UnityEngine.UI.Outline _textOutline;


		protected override void Start()
		{
			base.Start();

			_textOutline = GetComponent<UnityEngine.UI.Outline>();
		}

		/// <summary>
		/// Polymorphic means to apply a text skin to a text container
		/// </summary>
		/// <param name="skin">The Text Skin to apply</param>
		public virtual void UISkin(TextSkin skin)
		{
			// Unity's overloaded equality makes a destroyed component equal null, so a skin
			// applied after destruction does nothing.
			if (this == null) return;

			if (skin == null)
			{
				return;
			}

			if (skin.textFont != null)
				font = skin.textFont;

			if (skin.changeSize)
				fontSize = skin.textSize;

			if (skin.changeStyle)
				fontStyle = skin.style;

			if (skin.changeColor)
				color = skin.textColor;

			if (skin.changeOutline)
			{
				// A zero offset or fully transparent colour draws no visible outline, so any
				// existing outline is disabled rather than removed.
				if (skin.outlineDistance == Vector2.zero || skin.outlineColor.a == 0)
				{
					if (_textOutline != null) _textOutline.enabled = false; 
				}
				else
				{
					// An outline is added only when a visible one is requested; Start caches one
					// already present.
					if (_textOutline == null)
						_textOutline = gameObject.AddComponent<UnityEngine.UI.Outline>();
					_textOutline.enabled = true;
					_textOutline.effectColor = skin.outlineColor;
					_textOutline.effectDistance = skin.outlineDistance;
				}
			}
		}

		/// <summary>
		/// Fits the size to the containing text component
		/// </summary>
		protected virtual void FitSize()
		{
			UnityEngine.UI.ContentSizeFitter fitter = GetComponent<UnityEngine.UI.ContentSizeFitter>();

			// add a new one if this one doesnt exist
			if (fitter == null) fitter = gameObject.AddComponent<UnityEngine.UI.ContentSizeFitter>();

			// Only the height is fitted; the horizontal fit stays as it was.
			fitter.verticalFit = UnityEngine.UI.ContentSizeFitter.FitMode.PreferredSize;
		}
	}
}
