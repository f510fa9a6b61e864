using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rewired.UI.ControlMapper {
	// This interface is an alternative to the Selectable base class.
	// This allows for extending other objects that might replace Selectable.
	public interface ICustomSelectable : ICancelHandler {
		/// <summary>
		/// These mirror the Selectable extras, so a replacement can supply disabled-highlight
		/// visuals and per-direction automatic navigation.
		/// </summary>
		Sprite disabledHighlightedSprite { get; set; }
		Color disabledHighlightedColor { get; set; }
		string disabledHighlightedTrigger { get; set; }
		bool autoNavUp { get; set; }
		bool autoNavDown { get; set; }
		bool autoNavLeft { get; set; }
		bool autoNavRight { get; set; }
		/// <summary>
		/// This is raised when the cancel handler fires.
		/// </summary>
		event UnityAction CancelEvent;
	}
}
