using UnityEngine;

/// <summary>
/// Marks the story grid of a level scene: timeline places such as "b3" are cells counted in its
/// local space. The field is fieldSize cells of gridSize units (TimelineSheet's cell size, 1.2), 16
/// by 9, so its left edge at -9.6 meets the gameplay camera's left edge.
/// </summary>
public class StoryGrid : MonoBehaviour
{
    public static readonly Vector2 fieldSize = new Vector2(16f, 9f);
    public static readonly float gridSize = 1.2f;
}
