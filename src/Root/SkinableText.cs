using UnityEngine;
using UnityEngine.UI;

namespace Root
{
	/// <summary>
	/// Skinable UI text.
	/// </summary>
	public class SkinableText : Text
	{
		private bool _skinned;
		private TextSkin _textSkin;

		public TextSkinType skinType;

		/// <summary>
		/// Performs work whenever the component enables
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();

			// Skips edit mode, an uninitialised UI and text that is already skinned; Update keeps
			// retrying every frame until the UI is ready.
			if (!Application.isPlaying || !M.UI.Initialized || _skinned) return;
			M.EM.ContentLoaded += OnContentLoaded;
			UIGameSkin();
		}


		/// <summary>
		/// Polymorphic version used to easily apply a skin to any text container
		/// </summary>
		public virtual void UISkin()
		{
			TextSkin skin = null;
			if (M.UI.locationSkin != null)
				skin = M.UI.locationSkin.GetTextSkin(skinType);

			// A location skin entry takes precedence; otherwise the stored game skin is reapplied.
			if (skin == null)
				skin = _textSkin;

			UISkin(skin);
		}

		/// <summary>
		/// Applies the first skin to the text container
		/// </summary>
		public virtual void UIGameSkin()
		{
			_textSkin = null;
			if (M.UI.gameSkin != null)
				_textSkin = M.UI.gameSkin.GetTextSkin(skinType);

			// Without a game skin entry an empty TextSkin is stored, so later calls have a
			// fallback but nothing is restyled now.
			if (_textSkin == null)
			{
				_textSkin = new TextSkin();
			}
			else
			{
				UISkin(_textSkin);
			}

			_skinned = true;
		}



		/// <summary>
		/// performs work on every frame
		/// </summary>
		protected void Update()
		{
			if (!Application.isPlaying || !M.UI.Initialized || _skinned) return;

			// Runs at most once, because UIGameSkin sets _skinned and later frames return above;
			// OnDestroy unsubscribes it.
			M.EM.ContentLoaded += OnContentLoaded;

			UIGameSkin();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (M.EM != null) M.EM.ContentLoaded -= OnContentLoaded;
		}

		private void OnContentLoaded(MainManager.ContentType type, MainManager.ContentType sourceType, string level)
		{
			UISkin();
		}
	}
}
