using UnityEngine.EventSystems;

/// <summary>
/// The UI input module while the controller cursor is shown: ControllerCursor.SetActive enables it
/// in place of the standalone module; the pointer is handled as the standalone module does.
/// </summary>
public class ReticleCursorInputModule : StandaloneInputModule
{
}
