// Stand-in for iTween: a tween is a component added to its target GameObject. It starts on its
// Start (after "delay"), advances in its Update over "time" seconds (scaled time, or unscaled
// with "ignoretimescale"), eased by "easetype", repeats by "looptype" (loop, pingPong), and calls
// its "onupdate" and "oncomplete" methods by SendMessage on the target or on "onupdatetarget" /
// "oncompletetarget", with "onupdateparams" / "oncompleteparams" (a ValueTo's onupdate gets the
// current value). "name" names it for StopByName. Keys are read in any case, and int and double
// values count as floats. A new tween of the same kind stops a running one on the same object,
// or is dropped when it is the same tween (value tweens never clash). Supported: ValueTo (float,
// Vector3, Color "from"/"to"), MoveTo ("position", or "path" with "movetopath"; "islocal"),
// ScaleTo ("scale"), PunchScale and ShakePosition ("amount"; "islocal"), FadeTo ("alpha" on a
// SpriteRenderer's or UI Graphic's color, children too), MoveUpdate ("position", "time",
// "islocal": one smoothing step a call).
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unlike iTween, this stub ignores keys such as "speed", "onstart", "looktarget" and
/// "orienttopath". A tween's length comes only from "time", no start callback is ever sent, and
/// nothing turns the object while it moves.
/// </summary>
public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only six of iTween's easings exist here. A string easetype that names any other makes
    /// Enum.Parse in Launch throw.
    /// </summary>
    public enum EaseType
    {
        easeOutQuad,
        easeInQuart,
        easeOutExpo,
        linear,
        easeInBack,
        easeOutBack
    }

    private enum LoopType
    {
        none,
        loop,
        pingPong
    }

    private const float DefaultTime = 1f;
    private const float UpdateTimePercentage = 0.05f;

    private Hashtable _args;
    private string _type;
    private string _method;
    private string _name;
    private float _time;
    private float _delay;
    private EaseType _easeType;
    private LoopType _loopType;
    private bool _isLocal;
    private bool _useRealTime;

    private bool _isRunning;
    private bool _looping;
    private bool _reverse;
    private bool _disposed;
    private float _wait;
    private float _runningTime;
    private float _percentage;

    private float[] _floats;
    private Vector3[] _vectors;
    private Color[] _colors;
    private SpriteRenderer _spriteRenderer;
    private Graphic _graphic;
    private Action _apply;

    #region Launchers

    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        Hashtable hashTable = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length - 1; i += 2)
        {
            hashTable.Add(args[i], args[i + 1]);
        }
        return hashTable;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        if (!args.Contains("onupdate") || !args.Contains("from") || !args.Contains("to"))
        {
            Debug.LogError("iTween Error: ValueTo() requires an 'onupdate' callback function and a 'from' and 'to' property.");
            return;
        }
        object from = args["from"];
        // iTween's ValueTo also takes Vector2 and Rect values. Here any type but float, Vector3 or
        // Color gets this error and no tween.
        string method = from is float ? "float" : from is Vector3 ? "vector3" : from is Color ? "color" : null;
        if (method == null || args["to"] == null || args["to"].GetType() != from.GetType())
        {
            Debug.LogError("iTween Error: ValueTo() only works with 'from' and 'to' of one type: floats, Vector3s or Colors!");
            return;
        }
        Launch(target, args, "value", method);
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, CleanArgs(args), "move", "to");
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, CleanArgs(args), "scale", "to");
    }

    public static void PunchScale(GameObject target, Hashtable args)
    {
        Launch(target, CleanArgs(args), "punch", "scale");
    }

    public static void ShakePosition(GameObject target, Hashtable args)
    {
        Launch(target, CleanArgs(args), "shake", "position");
    }

    /// <summary>
    /// Also fades the children (unless "includechildren" is false), without their callbacks;
    /// linear unless an easetype is given.
    /// </summary>
    public static void FadeTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        if (!args.Contains("includechildren") || (bool)args["includechildren"])
        {
            foreach (Transform child in target.transform)
            {
                Hashtable childArgs = (Hashtable)args.Clone();
                childArgs["ischild"] = true;
                FadeTo(child.gameObject, childArgs);
            }
        }
        if (!args.Contains("easetype"))
        {
            args["easetype"] = EaseType.linear;
        }
        Launch(target, args, "color", "to");
    }

    /// <summary>
    /// One step of smoothing toward "position", called each frame by the game; no component.
    /// </summary>
    public static void MoveUpdate(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        float time = args.Contains("time") ? (float)args["time"] * UpdateTimePercentage : DefaultTime * UpdateTimePercentage;
        bool isLocal = args.Contains("islocal") && (bool)args["islocal"];
        Vector3 from = isLocal ? target.transform.localPosition : target.transform.position;
        Vector3 to = (Vector3)args["position"];
        Vector3 next = new Vector3(SmoothDamp(from.x, to.x, time), SmoothDamp(from.y, to.y, time), SmoothDamp(from.z, to.z, time));
        if (isLocal)
        {
            target.transform.localPosition = next;
        }
        else
        {
            target.transform.position = next;
        }
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween item in target.GetComponents<iTween>())
        {
            item.Dispose();
        }
    }

    /// <summary>
    /// Stops the tweens whose kind and method start with type ("value", "move", ...).
    /// </summary>
    public static void Stop(GameObject target, string type)
    {
        foreach (iTween item in target.GetComponents<iTween>())
        {
            if ((item._type + item._method).StartsWith(type, StringComparison.OrdinalIgnoreCase))
            {
                item.Dispose();
            }
        }
    }

    public static void StopByName(GameObject target, string name)
    {
        foreach (iTween item in target.GetComponents<iTween>())
        {
            if (item._name == name)
            {
                item.Dispose();
            }
        }
    }

    /// <summary>
    /// Keys in lower case; int and double values as floats.
    /// </summary>
    private static Hashtable CleanArgs(Hashtable args)
    {
        Hashtable cleaned = new Hashtable(args.Count);
        foreach (DictionaryEntry item in args)
        {
            object value = item.Value;
            if (value is int)
            {
                value = (float)(int)value;
            }
            else if (value is double)
            {
                value = (float)(double)value;
            }
            cleaned[item.Key.ToString().ToLowerInvariant()] = value;
        }
        return cleaned;
    }

    private static void Launch(GameObject target, Hashtable args, string type, string method)
    {
        iTween tween = target.AddComponent<iTween>();
        tween._args = args;
        tween._type = type;
        tween._method = method;
        tween._name = args.Contains("name") ? (string)args["name"] : "";
        tween._time = args.Contains("time") ? (float)args["time"] : DefaultTime;
        tween._delay = args.Contains("delay") ? (float)args["delay"] : 0f;
        tween._isLocal = args.Contains("islocal") && (bool)args["islocal"];
        tween._useRealTime = args.Contains("ignoretimescale") && (bool)args["ignoretimescale"];
        tween._easeType = EaseType.easeOutExpo;
        if (args.Contains("easetype"))
        {
            object easeType = args["easetype"];
            tween._easeType = easeType is EaseType ? (EaseType)easeType : (EaseType)Enum.Parse(typeof(EaseType), (string)easeType, true);
        }
        tween._loopType = LoopType.none;
        if (args.Contains("looptype"))
        {
            // The looptype is read only as a string, since the enum is private here. iTween also
            // takes its public LoopType values.
            tween._loopType = (LoopType)Enum.Parse(typeof(LoopType), (string)args["looptype"], true);
        }
    }

    #endregion

    #region Running

    private float Delta()
    {
        return _useRealTime ? Time.unscaledDeltaTime : Time.deltaTime;
    }

    private void Start()
    {
        _wait = _delay;
        if (!_disposed && _wait <= 0f)
        {
            TweenStart();
        }
    }

    private void Update()
    {
        if (_disposed)
        {
            return;
        }
        if (!_isRunning)
        {
            _wait -= Delta();
            if (_wait <= 0f)
            {
                TweenStart();
            }
            return;
        }
        if (_reverse ? _percentage > 0f : _percentage < 1f)
        {
            TweenUpdate();
        }
        else
        {
            TweenComplete();
        }
    }

    /// <summary>
    /// The start values are taken now, as the object is when the tween begins.
    /// </summary>
    private void TweenStart()
    {
        if (!_looping)
        {
            ConflictCheck();
            if (_disposed)
            {
                return;
            }
            GenerateTargets();
        }
        _isRunning = true;
    }

    private void ConflictCheck()
    {
        if (_type == "value")
        {
            return;
        }
        foreach (iTween item in GetComponents<iTween>())
        {
            if (item == this || item._disposed || !item._isRunning || item._type != _type || item._method != _method)
            {
                continue;
            }
            if (SameArgs(item._args, _args))
            {
                Dispose();
                return;
            }
            item.Dispose();
        }
    }

    private static bool SameArgs(Hashtable a, Hashtable b)
    {
        if (a.Count != b.Count)
        {
            return false;
        }
        foreach (DictionaryEntry entry in b)
        {
            if (!a.Contains(entry.Key) || !Equals(a[entry.Key], entry.Value))
            {
                return false;
            }
        }
        return true;
    }

    private void TweenUpdate()
    {
        _apply();
        CallBack("onupdate");
        _runningTime += Delta();
        _percentage = _reverse ? 1f - _runningTime / _time : _runningTime / _time;
    }

    private void TweenComplete()
    {
        _isRunning = false;
        _percentage = _percentage > 0.5f ? 1f : 0f;
        _apply();
        if (_type == "value")
        {
            CallBack("onupdate");
        }
        if (_loopType == LoopType.none)
        {
            Dispose();
        }
        else
        {
            TweenLoop();
        }
        CallBack("oncomplete");
    }

    private void TweenLoop()
    {
        if (_loopType == LoopType.loop)
        {
            _percentage = 0f;
            _apply();
        }
        else
        {
            _reverse = !_reverse;
        }
        _runningTime = 0f;
        _looping = true;
        _wait = _delay;
        if (_wait <= 0f)
        {
            TweenStart();
        }
    }

    private void CallBack(string callbackType)
    {
        if (!_args.Contains(callbackType) || _args.Contains("ischild"))
        {
            return;
        }
        GameObject target = _args.Contains(callbackType + "target") ? (GameObject)_args[callbackType + "target"] : gameObject;
        target.SendMessage((string)_args[callbackType], _args[callbackType + "params"], SendMessageOptions.DontRequireReceiver);
    }

    private void Dispose()
    {
        _disposed = true;
        _isRunning = false;
        Destroy(this);
    }

    #endregion

    #region Targets

    private Vector3 Position
    {
        get { return _isLocal ? transform.localPosition : transform.position; }
        set
        {
            if (_isLocal)
            {
                transform.localPosition = value;
            }
            else
            {
                transform.position = value;
            }
        }
    }

    private void GenerateTargets()
    {
        switch (_type)
        {
            case "value":
                if (_method == "float")
                {
                    _floats = new float[] { (float)_args["from"], (float)_args["to"] };
                    _apply = () => _args["onupdateparams"] = Ease(_floats[0], _floats[1]);
                }
                else if (_method == "vector3")
                {
                    _vectors = new Vector3[] { (Vector3)_args["from"], (Vector3)_args["to"] };
                    _apply = () => _args["onupdateparams"] = Ease(_vectors[0], _vectors[1]);
                }
                else
                {
                    _colors = new Color[] { (Color)_args["from"], (Color)_args["to"] };
                    _apply = () => _args["onupdateparams"] = Ease(_colors[0], _colors[1]);
                }
                break;
            case "move":
                if (_args.Contains("path"))
                {
                    GeneratePathTargets();
                }
                else
                {
                    // Only a Vector3 "position" works here. iTween also takes a Transform for it,
                    // and separate "x", "y" and "z" keys, which this stub ignores.
                    _vectors = new Vector3[] { Position, (Vector3)_args["position"] };
                    _apply = () => Position = Ease(_vectors[0], _vectors[1]);
                }
                break;
            case "scale":
                // The "scale" must be a Vector3 here. iTween also takes a Transform, or separate
                // "x", "y" and "z" keys.
                _vectors = new Vector3[] { transform.localScale, (Vector3)_args["scale"] };
                _apply = () => transform.localScale = Ease(_vectors[0], _vectors[1]);
                break;
            case "punch":
                _vectors = new Vector3[] { transform.localScale, (Vector3)_args["amount"] };
                _apply = ApplyPunchScale;
                break;
            case "shake":
                _vectors = new Vector3[] { Position, (Vector3)_args["amount"] };
                _apply = ApplyShakePosition;
                break;
            case "color":
                GenerateColorTargets();
                break;
        }
    }

    /// <summary>
    /// A Catmull-Rom spline through the path's points, from the object's place first unless
    /// "movetopath" is false, with an end control point added on each side.
    /// </summary>
    private void GeneratePathTargets()
    {
        // Only a Vector3[] path works here; iTween also accepts a Transform[].
        Vector3[] supplied = (Vector3[])_args["path"];
        bool plotStart = Position != supplied[0] && (!_args.Contains("movetopath") || (bool)_args["movetopath"]);
        int offset = plotStart ? 2 : 1;
        Vector3[] points = new Vector3[supplied.Length + offset + 1];
        if (plotStart)
        {
            points[1] = Position;
        }
        Array.Copy(supplied, 0, points, offset, supplied.Length);
        points[0] = points[1] + (points[1] - points[2]);
        int last = points.Length - 1;
        points[last] = points[last - 1] + (points[last - 1] - points[last - 2]);
        _vectors = points;
        _apply = () => Position = PathPoint(Mathf.Clamp(EaseValue(_easeType, 0f, 1f, _percentage), 0f, 1f));
    }

    private Vector3 PathPoint(float t)
    {
        int sections = _vectors.Length - 3;
        int current = Mathf.Min(Mathf.FloorToInt(t * sections), sections - 1);
        float u = t * sections - current;
        Vector3 a = _vectors[current];
        Vector3 b = _vectors[current + 1];
        Vector3 c = _vectors[current + 2];
        Vector3 d = _vectors[current + 3];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
    }

    private void GenerateColorTargets()
    {
        // This stub changes only a SpriteRenderer's or a UI Graphic's color, and an object with
        // neither is left as it is. iTween instead fades the material color of a renderer such as
        // a MeshRenderer.
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _graphic = GetComponent<Graphic>();
        Color from = _spriteRenderer != null ? _spriteRenderer.color : _graphic != null ? _graphic.color : Color.white;
        Color to = from;
        if (_args.Contains("alpha"))
        {
            to.a = (float)_args["alpha"];
        }
        _colors = new Color[] { from, to };
        _apply = () =>
        {
            Color color = Ease(_colors[0], _colors[1]);
            if (_spriteRenderer != null)
            {
                _spriteRenderer.color = color;
            }
            else if (_graphic != null)
            {
                _graphic.color = color;
            }
        };
    }

    private void ApplyPunchScale()
    {
        Vector3 amount = _vectors[1];
        transform.localScale = _vectors[0] + new Vector3(Punch(amount.x, _percentage), Punch(amount.y, _percentage), Punch(amount.z, _percentage));
    }

    /// <summary>
    /// Back to the start, then a random offset within the amount, shrinking to none at the end.
    /// </summary>
    private void ApplyShakePosition()
    {
        Vector3 amount = _vectors[1] * (1f - _percentage);
        Position = _vectors[0] + new Vector3(UnityEngine.Random.Range(-amount.x, amount.x), UnityEngine.Random.Range(-amount.y, amount.y), UnityEngine.Random.Range(-amount.z, amount.z));
    }

    #endregion

    #region Curves

    /// <summary>
    /// At the end the value is exactly the end value.
    /// </summary>
    private float Ease(float start, float end)
    {
        return _percentage == 1f ? end : EaseValue(_easeType, start, end, _percentage);
    }

    private Vector3 Ease(Vector3 start, Vector3 end)
    {
        return new Vector3(Ease(start.x, end.x), Ease(start.y, end.y), Ease(start.z, end.z));
    }

    private Color Ease(Color start, Color end)
    {
        return new Color(Ease(start.r, end.r), Ease(start.g, end.g), Ease(start.b, end.b), Ease(start.a, end.a));
    }

    private static float EaseValue(EaseType easeType, float start, float end, float value)
    {
        const float back = 1.70158f;
        end -= start;
        switch (easeType)
        {
            case EaseType.easeOutQuad:
                return -end * value * (value - 2f) + start;
            case EaseType.easeInQuart:
                return end * value * value * value * value + start;
            case EaseType.easeOutExpo:
                return end * (-Mathf.Pow(2f, -10f * value) + 1f) + start;
            case EaseType.easeInBack:
                return end * value * value * ((back + 1f) * value - back) + start;
            case EaseType.easeOutBack:
                value -= 1f;
                return end * (value * value * ((back + 1f) * value + back) + 1f) + start;
            default:
                return start + end * value;
        }
    }

    /// <summary>
    /// iTween's punch: a decaying wave of the amplitude's sign, 0 at both ends.
    /// </summary>
    private static float Punch(float amplitude, float value)
    {
        if (amplitude == 0f || value == 0f || value == 1f)
        {
            return 0f;
        }
        const float period = 0.3f;
        float punch = Mathf.Abs(amplitude) * Mathf.Pow(2f, -10f * value) * Mathf.Sin(value * (2f * Mathf.PI) / period);
        return amplitude > 0f ? punch : -punch;
    }

    /// <summary>
    /// Unity's SmoothDamp from rest, over this frame's (scaled) time.
    /// </summary>
    private static float SmoothDamp(float current, float target, float smoothTime)
    {
        smoothTime = Mathf.Max(0.0001f, smoothTime);
        float omega = 2f / smoothTime;
        float x = omega * Time.deltaTime;
        float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
        float change = current - target;
        float output = target + (change + omega * change * Time.deltaTime) * exp;
        if (target - current > 0f == output > target)
        {
            output = target;
        }
        return output;
    }

    #endregion
}
