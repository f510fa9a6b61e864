using UnityEngine;

/// <summary>
/// Holds one lazily built flat-colour material per colour, shared by all callers for the life of
/// the process.
/// </summary>
public class MaterialManager : MonoBehaviour {
	static Shader		_internalColored = null;
	static Material		_black		= null;
	static Material		_grey		= null;
	static Material		_white		= null;
	static Material		_red		= null;
	static Material		_green		= null;
	static Material		_blue		= null;
	public static Material BLACK {
		get {
			if (_black == null) // Create colored material on the first access
				_black = InitMaterial(Color.black);
			return _black;
		}
	}
	public static Material GREY {
		get {
			if (_grey == null) // Create colored material on the first access
				_grey = InitMaterial(Color.grey);
			return _grey;
		}
	}
	public static Material WHITE {
		get {
			if (_white == null) // Create colored material on the first access
				_white = InitMaterial(Color.white);
			return _white;
		}
	}
	public static Material RED {
		get {
			if (_red == null) // Create colored material on the first access
				_red = InitMaterial(Color.red);
			return _red;
		}
	}
	public static Material GREEN {
		get {
			if (_green == null) // Create colored material on the first access
				_green = InitMaterial(Color.green);
			return _green;
		}
	}
	public static Material BLUE {
		get {
			if (_blue == null) // Create colored material on the first access
				_blue = InitMaterial(Color.blue);
			return _blue;
		}
	}

	/// <summary>
	/// Builds an unlit material that writes the colour as is, shows both faces, skips depth writes
	/// and always passes the depth test, so it draws over anything already on screen.
	/// </summary>
	static Material InitMaterial(Color color) {
		// The shader is looked up once and reused for every colour.
		if (_internalColored == null) // Create coloring utility shader
			_internalColored = Shader.Find("Hidden/Internal-Colored");
		// Create materials with the created shader
		Material mat = new Material(_internalColored) { hideFlags = HideFlags.HideAndDontSave };
		mat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
		mat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
		mat.SetInt("_Cull", (int)UnityEngine.Rendering.CullMode.Off);
		mat.SetInt("_ZWrite", (int)UnityEngine.Rendering.BlendMode.Zero);
		mat.SetInt("_ZTest", (int)UnityEngine.Rendering.CompareFunction.Always);

		mat.color = color; // set material color
		return mat;
	}
}
