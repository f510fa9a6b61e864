/*
 * Scales a Spine SkeletonGraphic uniformly every frame so the skeleton data's width and height fit
 * inside its RectTransform, keeping the z scale it started with.
 */
using Spine.Unity;
using UnityEngine;

public class SkeletonGraphicFitter : MonoBehaviour
{
    float _graphicWidth;
    float _graphicHeight;
    float _referenceZ;
    RectTransform _rectTransform;
    void Start()
    {
        _rectTransform = GetComponent<RectTransform>();
        SkeletonDataAsset skeleton = this.GetComponent<SkeletonGraphic>().skeletonDataAsset;
        _graphicWidth = skeleton.GetSkeletonData(true).Width;
        _graphicHeight = skeleton.GetSkeletonData(true).Height;
        _referenceZ = transform.localScale.z;
    }

    void Update()
    {
        float widthMultiplier = _rectTransform.rect.width / _graphicWidth;
        float heightMultiplier = _rectTransform.rect.height / _graphicHeight;
        // The smaller ratio makes both sides fit. A 200x100 rect and a 400x100 skeleton give
        // ratios 0.5 and 1, so the scale is 0.5.
        float scaleMultiplier = Mathf.Min(widthMultiplier, heightMultiplier);
        _rectTransform.localScale = new Vector3(scaleMultiplier, scaleMultiplier, _referenceZ);
    }
}
