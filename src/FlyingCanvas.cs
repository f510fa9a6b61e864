/*
 * Spawns a prefab that carries a FlyingObject as a child of this canvas and launches it between
 * two world positions. FlyItem converts both points into canvas-local coordinates, applies the
 * timing preset for the chosen FlyingObjectType, hands over sprites and the fade and scale flags,
 * and finally calls Fly. The preset must be applied before SetSprites, because the sprite frame
 * interval is computed from itemLoopTime at that moment.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FlyingCanvas : MonoBehaviour
{
    public enum FlyingObjectType
    {
        Item,
        Coin,
        Star
    }

    public GameObject _prefab;
    public GameObject starPrefab;
    private RectTransform _rectTransform;

    // arg can be Sprite or List<Sprite>
    public FlyingObject FlyItem(GameObject prefab, FlyingObjectType objectType, Vector3 from, Vector3 to, object arg, System.Action callback = null, FlyingObject.FadeType fade = FlyingObject.FadeType.None, bool scale = false)
    {
        GameObject go = GameObject.Instantiate(prefab);

        // object spawned as a child - then it would work with any UI position anchor
        go.transform.SetParent(transform, false);

        Vector3 localBegin = GetLocalPointFromWorld(from);
        go.transform.localPosition = localBegin;

        FlyingObject fo = go.GetComponent<FlyingObject>();
        SetFlyingObjectParams(fo, objectType);

        if (arg != null)
        {
            var argType = arg.GetType();
            // A single Sprite is wrapped into a one-element list, a List<Sprite> is passed on as
            // is, and any other argument type is ignored, so no sprites are set.
            if (arg is Sprite)
            {
                List<Sprite> listOfOne = new List<Sprite>();
                listOfOne.Add((Sprite)arg);

                fo.SetSprites(listOfOne);
            }
            else if (argType.IsGenericType
              && argType.GetGenericTypeDefinition() == typeof(List<>)
              && argType.GetGenericArguments()[0] == typeof(Sprite))
            {
                List<Sprite> sprites = (List<Sprite>)arg;

                fo.SetSprites(sprites);
            }
        }

        fo.SetParams(fade, scale);
        fo.Fly(localBegin, GetLocalPointFromWorld(to), callback);

        return fo;
    }

    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
    }

    private Vector3 GetLocalPointFromWorld(Vector3 point)
    {
        // Projects the world point to screen pixels with M.CM.MainCamera, then maps those pixels
        // into this canvas's RectTransform with Camera.main; z is set to 0 so the object stays in
        // the canvas plane.
        Vector3 screenPos = M.CM.MainCamera.WorldToScreenPoint(point);

        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTransform, screenPos, Camera.main, out localPos);
        Vector3 localPosV3 = new Vector3(localPos.x, localPos.y, 0);
        return localPosV3;
    }
    private void SetFlyingObjectParams(FlyingObject fo, FlyingObjectType foType)
    {
        // These defaults apply only if foType matches no case. Item flies in 0.5 s, Coin flies in
        // 1 s with a 2x scale peak, and Star keeps the flyingTime already set on the prefab's
        // FlyingObject.
        float peakOffset = 100f;
        float itemMaxScale = 1.2f;
        float itemLoopTime = 5f;
        float flyingTime = 10f;
        float fadeTime = 0.1f;

        switch (foType)
        {
            case FlyingObjectType.Item:
                peakOffset = 100f;
                itemMaxScale = 1.2f;
                itemLoopTime = 5f;
                flyingTime = 0.5f;
                fadeTime = 0.1f;
                break;
            case FlyingObjectType.Coin:
                peakOffset = 100f;
                itemMaxScale = 2.00f;
                itemLoopTime = 0.25f;
                flyingTime = 1f;
                fadeTime = 0.1f;
                break;
            case FlyingObjectType.Star:
                peakOffset = 100f;
                itemMaxScale = 1.00f;
                itemLoopTime = 0.25f;
                flyingTime = fo.flyingTime;
                fadeTime = 0.1f;
                break;
        }

        fo.peakOffset = peakOffset;
        fo.itemMaxScale = itemMaxScale;
        fo.flyingTime = flyingTime;
        fo.fadeTime = fadeTime;
        fo.itemLoopTime = itemLoopTime;
    }
}
