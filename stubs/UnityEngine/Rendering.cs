// Stand-in for UnityEngine.Rendering's render state enums, with Unity's values.
namespace UnityEngine.Rendering
{
    public enum BlendMode
    {
        Zero = 0,
        One = 1
    }

    public enum CompareFunction
    {
        Always = 8
    }

    public enum CullMode
    {
        Off = 0
    }
}
