/*
 * Plays a run of splash assets at startup, either images faded in and out with iTween or video
 * clips, in one name-sorted order. Start shares a 1920x1080 render texture between the child
 * VideoPlayer and the RawImage, puts the canvas on the main camera, and starts loading.
 * GetSplashAssetsCoroutine gathers sprites and .mp4 paths and returns them through three setter
 * callbacks. GetSplashAssets stores those results, raises MainManager.splashAssetsReady and starts
 * playback. DisplayAssetsCoroutine then advances splashIndex one asset at a time, waiting for each
 * sprite or clip coroutine, and sets MainManager.splashScreensDone after the last one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Video;
public class SplashScreenMenu : MonoBehaviour
{
    [SerializeField]
    string[] splashVideoNames;
    [SerializeField]
    Canvas canvas;

    /// <summary>
    /// Each sprite fades in over fadeTime, holds for displayTime and fades out over fadeTime, so
    /// with the defaults it takes 0.8 + 1.0 + 0.8 = 2.6 seconds.
    /// </summary>
    public float fadeTime = 0.8f;
    public float displayTime = 1.0f;

    /// <summary>
    /// Sorted names of sprites and clips together, which is the play order; DisplayNextAsset looks
    /// each name up first in _sprites, then in _videoUrls.
    /// </summary>
    string[] _splashAssetsNames;
    Dictionary<string, Sprite> _sprites;
    Dictionary<string, string> _videoUrls;

    public Image image;
    public RawImage videoScreen;
    /// <summary>
    /// Index of the next name in _splashAssetsNames; only DisplayNextAsset advances it, after its
    /// asset has finished.
    /// </summary>
    int splashIndex;

    float waitTimeLeft;

    VideoPlayer videoPlayer;

    // Start is called before the first frame update
    void Start()
    {
        // The player renders into this texture and the RawImage shows it, so video frames appear
        // in the UI.
        RenderTexture renderTexture = new RenderTexture(new RenderTextureDescriptor(1920, 1080));
        videoScreen.texture = renderTexture;

        // Searches this object and its children; the next line needs one to be found.
        videoPlayer = GetComponentInChildren<VideoPlayer>();
        videoPlayer.targetTexture = renderTexture;

        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = Camera.main;

        StartCoroutine(GetSplashAssets());
    }

    private IEnumerator GetSplashAssets()
    {
        // Waiting on the nested coroutine means its three callbacks, invoked at its very end, have
        // filled the fields before the flag is set and playback begins.
        yield return StartCoroutine(GetSplashAssetsCoroutine(
            resultNames =>
            {
                _splashAssetsNames = resultNames;
            },
            resultSprites =>
            {
                _sprites = resultSprites;
            },
            resultClipUrls =>
            {
                _videoUrls = resultClipUrls;
            }           
        ));
        MainManager.splashAssetsReady = true;
        DisplayAllAssets();
    }
    /// <summary>
    /// Called by iTween's onupdate with the tweened value; Color is a struct, so the copy is
    /// changed and then assigned back.
    /// </summary>
    private void SetAlpha(float newAlpha)
    {
        var newColor = image.color;
        newColor.a = newAlpha;
        image.color = newColor;
    }

    private void DisplayAllAssets()
    {
        StartCoroutine(DisplayAssetsCoroutine());
    }

    IEnumerator DisplayAssetsCoroutine()
    {
        // With no names the loop never runs and splashScreensDone is set at once.
        while (splashIndex < _splashAssetsNames.Length)
        {
            yield return StartCoroutine(DisplayNextAsset());
        }
        MainManager.splashScreensDone = true;
    }

    IEnumerator DisplayNextAsset()
    {
        var assetName = _splashAssetsNames[splashIndex];
        // A name found in neither dictionary shows nothing and only advances the index.
        if (_sprites.ContainsKey(assetName))
        {
            yield return StartCoroutine(DisplaySprite(_sprites[assetName]));
        }
        else if (_videoUrls.ContainsKey(assetName))
        {
            yield return StartCoroutine(DisplayClip(_videoUrls[assetName]));
        }

        splashIndex++;
    }

    IEnumerator DisplaySprite(Sprite sprite)
    {
        image.sprite = sprite;
        // Tweens alpha linearly from 0 to 1 over fadeTime, calling SetAlpha on each update; the
        // WaitForSeconds below match the tween lengths rather than waiting on the tween itself.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", fadeTime, "easetype", "linear", "onupdate", "SetAlpha", "oncomplete", "BeginWaitTime"));
        yield return new WaitForSeconds(fadeTime);
        yield return new WaitForSeconds(displayTime);
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0.0f, "time", fadeTime, "easetype", "linear", "onupdate", "SetAlpha", "oncomplete", "NextSplashScreen"));
        yield return new WaitForSeconds(fadeTime);
    }

    IEnumerator DisplayClip(string clipUrl)
    {
        videoPlayer.source = VideoSource.Url;
        videoPlayer.url = clipUrl;
        // Yielding the enumerator runs the parameterless overload as a nested coroutine.
        yield return DisplayClip();
    }

    IEnumerator DisplayClip()
    {
        // Hidden while the clip prepares, so whatever the texture last held is not shown; it is
        // enabled again after the wait that follows Play.
        videoScreen.enabled = false;
        bool prepareFailed = false;
        // An error during preparation sets the local flag, which ends the 0.1 s polling loop; the
        // handler is removed afterwards so later errors no longer reach it.
        VideoPlayer.ErrorEventHandler onError = (source, message) => prepareFailed = true;
        videoPlayer.errorReceived += onError;
        videoPlayer.Prepare();
        while (!videoPlayer.isPrepared && !prepareFailed)
        {
            yield return new WaitForSeconds(0.1f);
        }
        videoPlayer.errorReceived -= onError;
        // A clip that fails to prepare is skipped, and DisplayNextAsset still moves on to the next
        // name.
        if (prepareFailed)
            yield break;

        videoPlayer.Play();

        //wait for first frame to render
        yield return new WaitForSeconds(0.5f);
        videoScreen.enabled = true;

        // Returns once playback stops, polling every 0.1 s; the screen is left enabled.
        while (videoPlayer.isPlaying)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Delivers nothing until every load has finished, then calls the names, sprites and URL
    /// setters once each, in that order.
    /// </summary>
    public IEnumerator GetSplashAssetsCoroutine(Action<string[]> splashNamesSetter, Action<Dictionary<string, Sprite>> spriteSetter, Action<Dictionary<string, string>> clipUrlSetter)
    {
        List<string> assetNames = new List<string>();
        Sprite[] sprites = new Sprite[0];


        string splashDirectoryPath = Path.Combine(Application.streamingAssetsPath, "SplashScreens");
        // Empty when the folder does not exist, so no clips are listed in that case.
        string[] videoNames = GetSplashVideoNames(splashDirectoryPath);

        if (Directory.Exists(splashDirectoryPath))
        {
            string[] files = Directory.GetFiles(splashDirectoryPath);
            Array.Sort(files, (a, b) => a.CompareTo(b));
            var imageFileNames = new List<string>();
            foreach (var file in files)
            {
                if (C.IsValidImageFile(file))
                    imageFileNames.Add(file);
            }

            // All requests are sent before the single WaitUntil, so the textures load side by
            // side; an empty list passes the wait at once.
            var loadRequests = new List<UnityWebRequest>();

            for (var imageFileNameIndex = 0; imageFileNameIndex < imageFileNames.Count; imageFileNameIndex++)
            {
                var fileName = imageFileNames[imageFileNameIndex];
                var www = UnityWebRequestTexture.GetTexture(Path.Combine(splashDirectoryPath, fileName));
                www.SendWebRequest();
                loadRequests.Add(www);
            }

            yield return new WaitUntil(() => (loadRequests.TrueForAll(www => www.isDone)));

            List<Sprite> loadedSprites = new List<Sprite>();

            var dummyTexture = image.mainTexture; //just here to shut up the warning
            for (var index = 0; index < loadRequests.Count; index++)
            {
                var textureReq = loadRequests[index];
                // loadRequests and imageFileNames share indexes, so skipping a failed request does
                // not shift which name goes with which texture.
                if (!string.IsNullOrEmpty(textureReq.error))
                    continue;
                var texture = DownloadHandlerTexture.GetContent(textureReq);
                // Uses the whole texture with a bottom-left pivot.
                var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                sprite.name = imageFileNames[index];
                loadedSprites.Add(sprite);
            }

            sprites = loadedSprites.ToArray();
        }


        // The sprites found here replace the array built from the folder: the bundle's sprites
        // when a bundle was set, otherwise all sprites under Resources/SplashScreens.
        if (C.IF_LOAD_ASSETS_FROM_BUNDLES)
        {
            // Cleared first so that a null after the request means the callback set no bundle.
            M.MM.splashScreenAssetBundle = null;

            yield return M.DWM.RequestAssetBundle("ab_splash", bundle =>
            {
                M.MM.splashScreenAssetBundle = bundle;
            }, C.IF_FORCE_STREAMING_ASSETS);

            if (M.MM.splashScreenAssetBundle != null)
            {
                sprites = M.MM.splashScreenAssetBundle.LoadAllAssets<Sprite>();
            }
        }
        else
        {
            sprites = Resources.LoadAll<Sprite>("SplashScreens");
        }

        // Dictionary.Add throws on a repeated name, so two sprites or two clips sharing a name
        // throw before any setter runs.
        var assetNamesToSprites = new Dictionary<string, Sprite>();
        var assetNamesToUrls = new Dictionary<string, string>();
        foreach (var sprite in sprites)
        {
            assetNames.Add(sprite.name);
            assetNamesToSprites.Add(sprite.name, sprite);
        }

        foreach(var videoName in videoNames)
        {
            assetNames.Add(videoName);
            var videoPath = Path.Combine(splashDirectoryPath, videoName);
            assetNamesToUrls.Add(videoName, videoPath);
        }

        var stringArray = assetNames.ToArray();
        // Sorting the combined list interleaves sprites and clips, so the play order comes only
        // from their names.
        Array.Sort(stringArray, (a, b) => a.CompareTo(b));
        
        splashNamesSetter.Invoke(stringArray);
        spriteSetter.Invoke(assetNamesToSprites);
        clipUrlSetter.Invoke(assetNamesToUrls);
    }

    /// <summary>
    /// Returns the sorted paths of files ending in ".mp4". The check is case-sensitive, so ".MP4"
    /// files are left out, and a missing folder gives an empty array.
    /// </summary>
    string[] GetSplashVideoNames(string splashDirectoryPath)
    {
        List<string> fileList = new List<string>();
        if (Directory.Exists(splashDirectoryPath))
        {
            string[] files = Directory.GetFiles(splashDirectoryPath);
            Array.Sort(files, (a, b) => a.CompareTo(b));
            foreach (var file in files)
            {
                if (file.EndsWith(".mp4"))
                    fileList.Add(file);
            }
        }

        return fileList.ToArray();
    }

}
