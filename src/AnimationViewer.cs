/*
 * Lists every Spine clip of chosen actors as columns of slots, for browsing during development.
 * Start collects actor names from every M.MM.LevelSheet row into a sorted dropdown, wires the
 * buttons and the text filter, then restores saved columns by calling Populate once per saved name
 * and index pair. Populate loads the actor prefab from an asset bundle or from Resources, and
 * builds a temporary Actor on the chosen skeleton to read its clips. It then adds one slot per
 * clip and rewrites PlayerPrefs. horizontalLists is the shared state: UpdatePlayerPrefs saves it,
 * FilterAnimations shows or hides its slots, and Clear and DestroyViewerList shrink it.
 */
using System;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using System.IO;


/// <summary>
/// Developer tool listing every clip of chosen actors; the selection persists in PlayerPrefs as
/// '@'-joined actor names and skeleton indices.
/// </summary>
public class AnimationViewer : MonoBehaviour
{

    public GameObject slotListPrefab, slotPrefab;
    public Button populateButton, clearButton;
    public Button changeScreenButton;
    public Transform horizontalListParent;
    public InputField animationFilter;
    public Dropdown skeletonDropdown, actorDropdown;

    /// <summary>
    /// One entry per populated column, kept in creation order, which is the order saved to
    /// PlayerPrefs and so the order restored by Start.
    /// </summary>
    private List<AnimationViewerList> horizontalLists;
    private List<AssetBundle> actorsUsedInSceneAssetBundles;
    /// <summary>
    /// Bundles loaded by Populate that the scene had not already loaded; UnloadAssets releases only
    /// these.
    /// </summary>
    private List<AssetBundle> actorsUsedInViewerOnlyAssetBundles = new List<AssetBundle>();
    private string[] availableActors;

    private void Awake()
    {
        // Starts hidden; Start therefore runs only on the first Show.
        gameObject.SetActive(false);
    }

    private void Start()
    {

        // Populate searches these before loading a bundle from disk.
        actorsUsedInSceneAssetBundles = M.MM.ActorsAssetBundles;
        horizontalLists = new List<AnimationViewerList>();

        animationFilter.onValueChanged.AddListener(delegate { FilterAnimations(); });
        populateButton.onClick.AddListener(delegate {

            // The option text is the actor name, and the skeleton dropdown index goes through
            // SetSkeletonType, e.g. index 3 gives Sit.
            Populate(actorDropdown.options[actorDropdown.value].text, skeletonDropdown.value);
        });
        clearButton.onClick.AddListener(Clear);
        changeScreenButton.onClick.AddListener(ChangeScreen);

        var tempActors = new HashSet<string>();


        // Collects actor names from every level row; the HashSet removes duplicates before
        // sorting.
        foreach (var kvp in M.MM.LevelSheet.rows)
        {
            for (int i = 0; i < kvp.Value.actors.Length; i++)
            {
                tempActors.Add(kvp.Value.actors[i]);
            }
        }

        availableActors = new string[tempActors.Count];
        tempActors.CopyTo(availableActors);
        Array.Sort(availableActors);

        foreach (var ts in availableActors)
        {
            // Options are appended after any already set on the Dropdown in the inspector.
            actorDropdown.options.Add(new Dropdown.OptionData(ts));
        }

        var actorsPref = PlayerPrefs.GetString("VIEWER_ACTORS", "");

        string[] actorNames = null;

        // An empty preference means nothing was saved, so actorNames stays null and no column is
        // restored.
        if (actorsPref != "")
        {
            actorNames = actorsPref.Split('@');
        }

        var skeletonsPref = PlayerPrefs.GetString("VIEWER_SKELETONS", "");

        string[] skeletonIndices = null;

        if (skeletonsPref != "")
        {
            skeletonIndices = skeletonsPref.Split('@');
        }

        // Saved strings end with '@', giving a trailing empty name that is skipped; names with no
        // parseable index are skipped too.
        if (actorNames != null)
        {
            // Names and indices pair by position; e.g. "a@b@" with "0@3@" restores a on S and b on
            // Sit.
            for (int i = 0; i < actorNames.Length; i++)
            {
                int skeletonIndex;
                if (actorNames[i] != "" &&
                    skeletonIndices != null &&
                    skeletonIndices.Length > i &&
                    Int32.TryParse(skeletonIndices[i], out skeletonIndex))
                {
                    Populate(actorNames[i], skeletonIndex);
                }

            }
        }

    }

    void ChangeScreen()
    {
        // Does nothing on a single display; otherwise it moves the tools camera to the second
        // display and hides the button.
        if (Display.displays.Length > 1)
        {
            Display.displays[1].Activate();
            M.UI.cameraManager.toolsCamera.targetDisplay = 1;
            M.UI.cameraManager.toolsCamera.clearFlags = CameraClearFlags.SolidColor;
            changeScreenButton.gameObject.SetActive(false);

        }
    }
    void Populate(string actorName, int skeletonIndex)
    {

        var actorObject = default(GameObject);
        string actorPrefabName = C.GetActorPrefabName(actorName);

        if (C.IF_LOAD_ASSETS_FROM_BUNDLES)
        {
            // The bundle name is "ab_" plus the prefab name in lower case, e.g. prefab "Hero"
            // gives "ab_hero".
            string actorAssetBundleName = C.ConcatStrings("ab_", actorPrefabName).ToLowerInvariant();
            // Reuses a bundle already loaded for the scene or for the viewer, since loading the
            // same bundle twice fails.
            AssetBundle actorAssetBundle = actorsUsedInSceneAssetBundles.Find(a => a.name == actorAssetBundleName);
            if (actorAssetBundle == null)
            {
                actorAssetBundle = actorsUsedInViewerOnlyAssetBundles.Find(a => a.name == actorAssetBundleName);
            }
            if (actorAssetBundle == null)
            {
                actorAssetBundle = AssetBundle.LoadFromFile(Path.Combine(C.ASSET_BUNDLES_PATH, actorAssetBundleName));
            }
            // Only bundles the scene did not load are tracked, so Clear unloads viewer bundles
            // without touching the scene's.
            if (!actorsUsedInSceneAssetBundles.Contains(actorAssetBundle) && !actorsUsedInViewerOnlyAssetBundles.Contains(actorAssetBundle))
            {
                actorsUsedInViewerOnlyAssetBundles.Add(actorAssetBundle);
            }
            actorObject = actorAssetBundle.LoadAsset<GameObject>(actorPrefabName);
        }
        else
        {
            // Without bundles the prefab is read from the Resources folder "Actors".
            actorObject = Resources.Load<GameObject>(Path.Combine("Actors", actorPrefabName) );
        }

        var list = Instantiate(slotListPrefab, horizontalListParent);
        // Slots are parented under the list prefab's first child, not its root.
        var listTransform = list.transform.GetChild(0);

        var viewerList = list.GetComponent<AnimationViewerList>();
        viewerList.actorName = actorName;
        // The index is stored as text, which UpdatePlayerPrefs writes out and Start parses back
        // with TryParse.
        viewerList.skeletonName = skeletonIndex.ToString();

        horizontalLists.Add(viewerList);

        // Unknown indices fall back to S in SetSkeletonType.
        var skeletonType = SetSkeletonType(skeletonIndex);


        // A temporary instance is initialized just to read the skeleton's clips, then destroyed
        // once the slots hold the data asset.
        var tmpActorObj = Instantiate(actorObject);
        var actor = tmpActorObj.GetComponent<Actor>();
        // Init first resets to the Default skeleton; SetSkeleton then swaps to the requested type
        // and reinitializes, so skeleton.Data reflects the chosen asset.
        actor.Init();
        actor.SetSkeleton(skeletonType, false);
        var skeletonAnimation = actor.GetComponent<SkeletonAnimation>();

        // Read after SetSkeleton, so every slot receives the chosen skeleton's asset.
        var skeletonDataAsset = skeletonAnimation.skeletonDataAsset;

        var animations = default(Spine.Animation[]);
        if (skeletonAnimation != null
                && skeletonAnimation.skeleton != null)
        {
            animations = skeletonAnimation.skeleton.Data.Animations.ToArray();
        }

        if (animations != null)
        {
            foreach (var anim in animations)
            {
                var slot = Instantiate(slotPrefab, listTransform);
                slot.SetActive(true);
                var animationSlot = slot.GetComponent<AnimationViewerSlot>();
                // Each slot gets the shared data asset plus one clip, so it no longer needs the
                // temporary actor.
                animationSlot.SetAnimation(skeletonDataAsset, anim);
                viewerList.slots.Add(animationSlot);
            }
        }
        // Unity destroys the object at the end of the frame, after the slots are filled.
        Destroy(tmpActorObj);
        UpdatePlayerPrefs();
    }

    public void DestroyViewerList(AnimationViewerList list)
    {

        // Removing the list before saving drops the column from the stored preferences.
        horizontalLists.Remove(list);
        UpdatePlayerPrefs();
        Destroy(list.gameObject);
    }

    void UpdatePlayerPrefs()
    {

        string actors = "";
        string skeletons = "";
        foreach (var list in horizontalLists)
        {
            // Each entry is followed by '@', which produces the trailing empty item that Start
            // skips.
            actors += list.actorName + '@';
            skeletons += list.skeletonName + '@';
        }

        PlayerPrefs.SetString("VIEWER_ACTORS", actors);
        PlayerPrefs.SetString("VIEWER_SKELETONS", skeletons);
    }

    void Clear()
    {

        // Iterates backwards over the list while queueing destruction before clearing it.
        for (int i = horizontalLists.Count - 1; i >= 0; i--)
        {
            Destroy(horizontalLists[i].gameObject);
        }

        horizontalLists.Clear();
        // With no lists left, both preferences become empty strings, so the next Start restores
        // nothing.
        UpdatePlayerPrefs();
        
        UnloadAssets();
    }

    Actor.SkeletonType SetSkeletonType(int skeletonIndex)
    {
        // Index 5, Default in Actor.SkeletonType, also yields S here, because the switch covers
        // only 0 to 4.
        Actor.SkeletonType skeletonType = Actor.SkeletonType.S;

        switch (skeletonIndex)
        {
            case 0: skeletonType = Actor.SkeletonType.S; break;
            case 1: skeletonType = Actor.SkeletonType.E; break;
            case 2: skeletonType = Actor.SkeletonType.N; break;
            case 3: skeletonType = Actor.SkeletonType.Sit; break;
            case 4: skeletonType = Actor.SkeletonType.Boat; break;        
        }
        return skeletonType;
    }


    void FilterAnimations()
    {
        foreach (var list in horizontalLists)
        {
            foreach (var slot in list.slots)
            {
                // Case-insensitive substring match; an empty filter shows every slot.
                var filter = animationFilter.text.ToLower();
                var animName = slot.animationName.text.ToLower();
                slot.gameObject.SetActive(animName.Contains(filter));
            }
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        // Hide pauses with true and Show with false, as passed to M.LM.PauseGame.
        M.LM.PauseGame(true);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        M.LM.PauseGame(false);
    }

    void UnloadAssets()
    {
        // Only viewer-only bundles are passed, so the scene's bundles stay loaded.
        M.MM.UnloadAssetBundlesFromList(ref actorsUsedInViewerOnlyAssetBundles);
        // Frees assets no longer referenced, such as those used by the destroyed columns; the call
        // returns an AsyncOperation and finishes later.
        Resources.UnloadUnusedAssets();   
    }
}
