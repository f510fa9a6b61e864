/*
 * Shows one Spine clip looping in a UI SkeletonGraphic with its name, and copies that name to the
 * clipboard on button press.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class AnimationViewerSlot : MonoBehaviour
{
    public SkeletonGraphic skeletonGraphic;
    public Text animationName;
    public Button copyButton;

    private void Start()
    {
        copyButton.onClick.AddListener(delegate {
            CopyAnimationNameToClipboard();
        });
    }
    public void SetAnimation(SkeletonDataAsset skeletonDataAsset, Spine.Animation animation)
    {


        // Clear and Initialize(true) rebuild the graphic for the new asset so a slot can be
        // reused; unscaledTime keeps it animating while the game is paused.
        skeletonGraphic.Clear();
        skeletonGraphic.skeletonDataAsset = skeletonDataAsset;
        skeletonGraphic.Initialize(true);
        skeletonGraphic.AnimationState.SetAnimation(0, animation.Name, true);
        skeletonGraphic.unscaledTime = true;
        skeletonGraphic.Update();

        animationName.text = animation.Name;

    }

    void CopyAnimationNameToClipboard()
    {
        // TextEditor's SelectAll and Copy place the text on the system clipboard.
        var te = new TextEditor
        {
            text = animationName.text
        };

        te.SelectAll();
        te.Copy();
    }
}
