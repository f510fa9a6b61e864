using UnityEngine;

/// <summary>
/// Contract to test whether a GameObject fits a rect and to scroll to it.
/// </summary>
public interface IRectScroller
{
	void Init();
	bool IfObjectFitsRect(GameObject gameObject);
	void ScrollToObject(GameObject gameObject);
}
