/*
 * Downloads the "demo" and "full" asset bundle collections from an external host into persistent
 * storage, records which version of each is installed in small text files, and opens bundles from
 * persistent storage or streaming assets. HandleDownload decides whether to prompt the user.
 * DownloadAssetCollection then runs a coroutine that reads a content list, fetches each bundle
 * with its manifest, saves both through a temp file, and on success writes the required version.
 * The coroutines share downloadSize, savedBytes, _encounteredErrorType, _abortRequested and
 * _currentDownloadProgress. HandleDownload will not start a second run while IsDownloading is set.
 * Init reads the required and installed versions and loads the manifest that dependency lookups
 * need.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;

public class DownloadManager : MonoBehaviour
{
    /// <summary>
    /// Demo and Full map to the "demo" and "full" server folders and version files; All downloads
    /// demo and then full, and its size is the sum of both.
    /// </summary>
    public enum DownloadType { Demo, Full, All }
    /// <summary>
    /// HandleError chooses the popup text from this value and then resets it to None; any value
    /// other than None stops the bundle loop.
    /// </summary>
    public enum ErrorType { None, Download, Save, NoSpace, NoConnection }
    /// <summary>
    /// Set true when DownloadAssetBundles starts and false when it ends; while it is true,
    /// HandleDownload only reopens the progress popup.
    /// </summary>
    public bool IsDownloading { get; private set; }
    private bool IfNotifyDemoDownload => true;

    /// <summary>
    /// Filled by GetFileNamesCoroutine from content.txt and cleared at the start of each fetch, so
    /// it holds only the current collection's names.
    /// </summary>
    private List<string> fileNamesToDownload = new List<string>();
    private AssetBundleManifest assetBundleManifest;

    /// <summary>
    /// A single cached instance of 0.1 seconds, reused by every progress poll; it uses unscaled
    /// time, so polling continues when Time.timeScale is zero.
    /// </summary>
    private WaitForSecondsRealtime downloadWaitForSeconds = new WaitForSecondsRealtime(.1f);
    private string bundlesDirUrl;
    /// <summary>
    /// Expected total bytes for the current run, taken from config in HandleDownload; it is the
    /// progress denominator and the source of the MB text.
    /// </summary>
    private ulong downloadSize;
    /// <summary>
    /// Bytes written by Save since HandleDownload reset it; for All it keeps counting across both
    /// collections, matching the summed downloadSize.
    /// </summary>
    private ulong savedBytes;

    /// <summary>
    /// Set by RequestDownloadAbort or after an error; it stops polling and the bundle loop, and it
    /// is cleared in CleanupDownload.
    /// </summary>
    private bool _abortRequested;
    private ErrorType _encounteredErrorType;
    private float _currentDownloadProgress;

    /// <summary>
    /// An empty string means no version file was found; HasCurrentAssets and HandleUpdate compare
    /// these with requiredVersion.
    /// </summary>
    private string requiredVersion = "";
    private string currentDemoVersion = "";
    private string currentFullVersion = "";

    public static bool IsCableOrWifiConnection
    {
        get { return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork; }
    }
    public static bool IsDataConnection
    {
        get { return Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork; }
    }
    public static bool NoConnectionDetected
    {
        get { return Application.internetReachability == NetworkReachability.NotReachable; }
    }

    /// <summary>
    /// Label sent with OnDownloadPopupClosed events; LAN reachability is checked first, then
    /// carrier data, and anything else gives "none".
    /// </summary>
    public string ConnectionType
    {
        get
        {
            if (IsCableOrWifiConnection)
            {
                return "wifi";
            }
            else if (IsDataConnection)
            {
                return "mobile";
            }

            return "none";
        }
    }

    /// <summary>
    /// Starts at most one collection, with demo taking priority: if demo is required but not
    /// current, full is not considered until demo is current. The prompt can be postponed.
    /// </summary>
    public void HandleDownload()
    {
        if (!HasCurrentDemoAssets() && M.CFG.mainConfig.RequireDemoDownload)
        {
            HandleDownload(DownloadType.Demo, false, true);
        }
        else if (!HasCurrentFullAssets() && M.CFG.mainConfig.RequireFullDownload)
        {
            HandleDownload(DownloadType.Full, false, true);
        }
    }

    /// <summary>
    /// The version file and the in-memory version are updated only inside the completion callback,
    /// which DownloadAssetBundles skips after an abort or error. A null onFinish closes the
    /// progress popup; a non-null one is used to chain the next collection.
    /// </summary>
    void DownloadAssetCollection(string bundleCollection, System.Action onFinish){
        DownloadBundles(bundleCollection, () =>
        {
            SetAssetsVersion(bundleCollection, requiredVersion);
            if (bundleCollection == "demo") {
                currentDemoVersion = requiredVersion;
            } else {
                currentFullVersion = requiredVersion;
            }

            if (onFinish != null) onFinish();
            else M.UI.downloadPopup.Close();
        });
    }

    public void HandleDownload(DownloadType downloadType, bool forceNotification, bool canBePostponed)
    {
        if (IsDownloading)
        {
            // A second request while a run is active reopens the popup at the current progress and
            // starts nothing new.
            M.UI.downloadPopup.Open(downloadType, _currentDownloadProgress, false);
            return;
        }

        // This is the only place savedBytes is reset, so for All the full collection's progress
        // continues from where demo ended.
        savedBytes = 0;

        // Each of the three cases below overwrites this with true, so every listed download type
        // goes through PromptForDownload.
        bool ifPromptForDownload = forceNotification || IsDataConnection;
        System.Action handleDownload = null;

        switch (downloadType)
        {
            case DownloadType.Demo:
                ifPromptForDownload = forceNotification || IfNotifyDemoDownload;
                handleDownload = () => DownloadAssetCollection("demo", null);
                break;
            case DownloadType.Full:
                ifPromptForDownload = true;
                handleDownload = () => DownloadAssetCollection("full", null);
                break;
            case DownloadType.All:
                // All is used for forced updates of both collections, so it cannot be postponed,
                // whatever the caller passed.
                canBePostponed = false;
                ifPromptForDownload = true;
                // Full starts only from demo's completion callback, after demo finished without
                // abort and its version was written; if demo fails, full never runs.
                handleDownload = () => DownloadAssetCollection("demo", () => DownloadAssetCollection("full", null));
                break;
        }

        // The size is set before prompting because GetSizeString reads it for the popup text.
        downloadSize = GetDownloadSize(downloadType);

        // handleDownload stays null only for an enum value outside the three cases, in which case
        // nothing happens.
        if (handleDownload != null)
        {
            if (ifPromptForDownload)
            {
                PromptForDownload(downloadType, handleDownload, canBePostponed);
            }
            else
            {
                handleDownload();
            }
        }
    }

    private void OnContentLoaded(MainManager.ContentType type, MainManager.ContentType sourceContentType, string levelID)
    {
        // Reaching the main menu after the privacy policy is accepted triggers the version check
        // in HandleUpdate.
        if (type == MainManager.ContentType.MainMenu && C.PRIVACY_POLICY_ACCEPTED)
        {
            HandleUpdate();
        }

        bool isFirstLevelCompleted = false;

        if (type == MainManager.ContentType.MapMenu && sourceContentType == MainManager.ContentType.GamePlay && (M.LM.LevelID == "1_1") && isFirstLevelCompleted && !IsDownloading)
        {
            HandleDownload();
        }
    }

    private void HandleInitialDownload()
    {
    }

    /// <summary>
    /// A postponable prompt has yes and no buttons, and both report the choice, with true meaning
    /// postponed. A forced prompt has one OK button that starts the download and then opens the
    /// progress popup.
    /// </summary>
    public void PromptForDownload(DownloadType downloadType, System.Action downloadAction, bool canBePostponed)
    {
        string headerText = M.LANG["ui_download_header_required"];
        string sizeString = GetSizeString();
        string bodyText = canBePostponed ? M.LANG.ReplaceInTranslation("ui_download_content_required", "[download_size]", sizeString) : M.LANG.ReplaceInTranslation("ui_download_content_forced", "[download_size]", sizeString);
        string buttonYesText = canBePostponed ? M.LANG["ui_download_button_yes_required"] : M.LANG["ui_ok"];
        string buttonNoText = M.LANG["ui_download_button_no_required"];

        if (canBePostponed)
        {
            M.UI.confirmationPopup.Open(() =>
            {
                downloadAction();
                M.EM.OnDownloadPopupClosed("request", downloadType, ConnectionType, false);
            }, () =>
            {
                M.EM.OnDownloadPopupClosed("request", downloadType, ConnectionType, true);
            }, headerText, bodyText, buttonYesText, buttonNoText);
        }
        else
        {
            M.UI.confirmationPopup.Open(() =>
            {
                downloadAction();
                M.EM.OnDownloadPopupClosed("request", downloadType, ConnectionType, false);
                M.UI.downloadPopup.Open(downloadType, _currentDownloadProgress, true);
            }, headerText, bodyText, buttonYesText);
        }
    }

    private string GetSizeString()
    {
        // Integer division in decimal megabytes truncates: 2,500,000 bytes gives "2 MB", and
        // anything under 1,000,000 gives "0 MB".
        return downloadSize / 1000000 + " MB";
    }

    /// <summary>
    /// On a request error it sets a Download error and leaves the list empty, so
    /// DownloadAssetBundles has no files to fetch.
    /// </summary>
    IEnumerator GetFileNamesCoroutine(string assetDirUrl)
    {
        fileNamesToDownload.Clear();
        string contentListUrl = assetDirUrl + "/content.txt";
        UnityWebRequest www = UnityWebRequest.Get(contentListUrl);
        yield return www.SendWebRequest();

        if (www.error == null)
        {
            // Each line of content.txt names one file relative to the assets folder.
            string[] lines = www.downloadHandler.text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                // Strips the trailing carriage return from CRLF files so each name matches the
                // file on the server. Empty lines, such as the one after a trailing newline, are
                // skipped.
                if (lines[i].EndsWith("\r")) lines[i] = lines[i].Substring(0, lines[i].Length - 1);
                if (lines[i].Trim().Length > 0) fileNamesToDownload.Add(lines[i]);
            }
        }
        else
        {
            Debug.LogError("Failed to read content file: " + contentListUrl);
            _encounteredErrorType = ErrorType.Download;
        }
    }

    /// <summary>
    /// All returns the sum of the two configured sizes.
    /// </summary>
    ulong GetDownloadSize(DownloadType type)
    {
        if (type == DownloadType.Demo)
        {
            return M.CFG.mainConfig.DemoDownloadSize;
        }
        else if (type == DownloadType.Full)
        {
            return M.CFG.mainConfig.FullDownloadSize;
        }

        return M.CFG.mainConfig.DemoDownloadSize + M.CFG.mainConfig.FullDownloadSize;
    }

    public void DownloadBundles(string bundlesCollectionDir, System.Action onComplete)
    {
        // The coroutine runs on this MonoBehaviour, so Unity stops it if this object is disabled
        // or destroyed.
        StartCoroutine(DownloadAssetBundles(bundlesCollectionDir, onComplete));
    }

    IEnumerator DownloadAssetBundles(string bundlesCollectionDir, System.Action onComplete)
    {
        // Reset per collection, so in an All run the full download starts with no error and zero
        // progress.
        _encounteredErrorType = ErrorType.None;
        _currentDownloadProgress = 0;
        IsDownloading = true;

        if (NoConnectionDetected)
        {
            _encounteredErrorType = ErrorType.NoConnection;
        }
        else
        {
            // The files are fetched from the host, then the collection folder, then the asset
            // bundle folder; this local hides the field of the same name.
            string bundlesDirUrl = C.EXTERNAL_BUNDLE_HOST_URL + "/" + bundlesCollectionDir;
            string assetsDirUrl = bundlesDirUrl + "/" + C.ASSET_BUNDLES_DIR;
            yield return StartCoroutine(GetFileNamesCoroutine(assetsDirUrl));
      
            if (CheckAvailableSpace(downloadSize))
            {
                // Files are fetched one at a time; after an abort or error the loop keeps running
                // but skips every remaining file.
                for (int i = 0; i < fileNamesToDownload.Count; i++)
                {
                    if (!_abortRequested && _encounteredErrorType == ErrorType.None)
                    {
                        yield return StartCoroutine(DownloadAssetBundle(fileNamesToDownload[i], assetsDirUrl));
                    }
                }
            }
            else
            {
                _encounteredErrorType = ErrorType.NoSpace;
            }
        }

        // The error popup is shown first, and then the abort flag makes the code below run cleanup
        // instead of onComplete, so no version is written.
        if (_encounteredErrorType != ErrorType.None)
        {
            HandleError(_encounteredErrorType);
            RequestDownloadAbort();
        }

        // Cleared before onComplete runs, so a chained full download can pass the IsDownloading
        // check and set the flag again.
        IsDownloading = false;

        if (_abortRequested)
        {
            CleanupDownload();
        }
        else
        {
            if (onComplete != null) onComplete();
        }
    }

    /// <summary>
    /// Returns FileInfo entries only for names already present in the persistent bundle folder.
    /// </summary>
    List<FileInfo> GetExistingFiles(List<string> fileNames)
    {
        List<FileInfo> existingFiles = new List<FileInfo>();
        foreach (string file in fileNames)
        {
            FileInfo existingFile = new FileInfo(Path.Combine(Application.persistentDataPath, C.ASSET_BUNDLES_DIR, file));
            if (existingFile != null && existingFile.Exists)
            {
                existingFiles.Add(existingFile);
            }
        }

        return existingFiles;
    }

    void RemoveExistingFilesFromDownloadList(List<FileInfo> existingFiles)
    {
        foreach (var file in existingFiles)
        {
            // FileInfo.Name is the last path component, so the match works only for list entries
            // that are plain file names.
            if (fileNamesToDownload.Contains(file.Name))
                fileNamesToDownload.Remove(file.Name);
        }
    }

    void CalculateDownloadSize(List<FileInfo> existingFiles)
    {
        // downloadSize is unsigned, so if existing files total more than it, the subtraction wraps
        // around to a very large value instead of going negative.
        foreach (var file in existingFiles)
            downloadSize -= (ulong)file.Length;
    }

    bool CheckAvailableSpace(ulong requiredSpace)
    {
        return true;
    }

    /// <summary>
    /// Data goes to "&lt;name&gt;.temp" first and only then replaces the target, so a failed write
    /// leaves the earlier file in place. The old file is deleted first because File.Move throws
    /// when the destination exists.
    /// </summary>
    void Save(byte[] data, string path, string fileName)
    {
        string tempFileName = fileName + ".temp";
        string tempFilePath = Path.Combine(path, tempFileName);
        string filePath = Path.Combine(path, fileName);

        // A name such as "../x" resolves outside path; it is refused with a Save error instead of
        // being written.
        if (!IsInsideDirectory(path, filePath) || !IsInsideDirectory(path, tempFilePath))
        {
            _encounteredErrorType = ErrorType.Save;
            M.DM.LogWarning("Failed To Save Data to: " + filePath.Replace("/", "\\"));
            return;
        }

        // fileName may contain subfolders, so the temp file's own directory is created, not only
        // path.
        if (!Directory.Exists(Path.GetDirectoryName(tempFilePath)))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(tempFilePath));
        }

        try
        {
            File.WriteAllBytes(tempFilePath, data);
            M.DM.Log("Saved Data to: " + path.Replace("/", "\\"));

            // Counted once the temp write succeeds, even if the later delete or move fails.
            savedBytes += (ulong)data.Length;

            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            File.Move(tempFilePath, filePath);
        }
        catch (System.Exception e)
        {
            _encounteredErrorType = ErrorType.Save;
            M.DM.LogWarning("Failed To Save Data to: " + tempFilePath.Replace("/", "\\"));
            M.DM.LogWarning("Error: " + e.Message);
        }
    }

    /// <summary>
    /// The root is normalized to exactly one trailing separator so that "/data/b" does not accept
    /// "/data/b2/x". The comparison is ordinal and case-sensitive, and the base folder itself is
    /// rejected.
    /// </summary>
    private static bool IsInsideDirectory(string baseDir, string candidatePath)
    {
        string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(candidatePath);
        return fullPath.StartsWith(root, System.StringComparison.Ordinal);
    }

    /// <summary>
    /// A Download error with no connection is shown as NoConnection. The error is reset to None at
    /// the end, but the caller still sets the abort flag.
    /// </summary>
    void HandleError(ErrorType errorType)
    {
        string errorText = "";
        string headerText = M.LANG["ui_download_error_header"];
        string buttonText = M.LANG["ui_ok"];
        bool shouldShowPopup = true;

        switch (errorType)
        {
            case ErrorType.Download:
                if (NoConnectionDetected)
                {
                    HandleError(ErrorType.NoConnection);
                    return;
                }
                errorText = M.LANG["ui_download_error_download"];
                break;
            case ErrorType.Save:
                errorText = M.LANG["ui_download_error_save"];
                break;
            case ErrorType.NoSpace:
                errorText = M.LANG["ui_download_error_nospace"];
                break;
            case ErrorType.NoConnection:
                errorText = M.LANG["ui_download_error_noconnection"];
                break;
            default:
                shouldShowPopup = false;
                break;
        }

        if (shouldShowPopup)
        {
            // A null action means the OK button only closes the popup.
            M.UI.confirmationPopup.Open(null, headerText, errorText, buttonText);
        }

        _encounteredErrorType = ErrorType.None;
    }

    /// <summary>
    /// The bundle and its ".manifest" are requested at the same time and polled every 0.1 seconds
    /// until both finish or an abort is seen.
    /// </summary>
    IEnumerator DownloadAssetBundle(string bundleName, string url)
    {
        // Download asset bundle
        string bundleUrl = url + "/" + bundleName;
        UnityWebRequest bundleWWW = UnityWebRequest.Get(bundleUrl);

        // Download manifest for this asset bundle
        string manifestUrl = url + "/" + bundleName + ".manifest";
        UnityWebRequest manifestWWW = UnityWebRequest.Get(manifestUrl);

        bundleWWW.SendWebRequest();
        manifestWWW.SendWebRequest();

        while (!_abortRequested && (!bundleWWW.isDone || !manifestWWW.isDone))
        {
            // Example: savedBytes 40,000,000 plus 5,000,000 and 1,000 in flight over a
            // downloadSize of 100,000,000 gives 0.45001. A zero size divides by 0f and gives
            // Infinity or NaN.
            _currentDownloadProgress = (float)(savedBytes + bundleWWW.downloadedBytes + manifestWWW.downloadedBytes) / downloadSize;
            M.UI.downloadPopup.SetProgress(_currentDownloadProgress, false);
            yield return downloadWaitForSeconds;
        }

        if (_abortRequested)
        {
            // Both requests are cancelled and nothing is saved, so a partial bundle never reaches
            // disk.
            bundleWWW.Abort();
            manifestWWW.Abort();
            yield break;
        }

        // If either request fails, neither file is saved, and the Download error stops the
        // remaining files.
        if (bundleWWW.error != null || manifestWWW.error != null)
        {
            Debug.LogError("Download error: " + bundleUrl);
            _encounteredErrorType = ErrorType.Download;
        }
        else
        {
            string dirTaskBundlesCache = Path.Combine(Application.persistentDataPath, C.ASSET_BUNDLES_DIR);
            string manifestFileName = bundleName + ".manifest";

            // The bundle is saved before its manifest; a failed bundle save still lets the
            // manifest save run.
            Save(bundleWWW.downloadHandler.data, dirTaskBundlesCache, bundleName);
            Save(manifestWWW.downloadHandler.data, dirTaskBundlesCache, manifestFileName);
        }
    }

    /// <summary>
    /// Loads the bundle named after the bundles folder and reads the AssetBundleManifest asset from
    /// it. If the bundle is null, the field stays null and dependency lookups cannot run.
    /// </summary>
    public IEnumerator RequestAssetBundleManifest()
    {
        yield return RequestAssetBundle(C.ASSET_BUNDLES_DIR,
            delegate (AssetBundle bundle)
            {
                if (bundle != null)
                    assetBundleManifest = bundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
            }, C.IF_FORCE_STREAMING_ASSETS);
    }

    /// <summary>
    /// Versions are read before subscribing to ContentLoaded, so HandleUpdate compares values
    /// loaded from disk; the manifest is loaded last.
    /// </summary>
    public IEnumerator Init()
    {
        IsDownloading = false;

        requiredVersion = M.CFG.mainConfig.VersionString;
        currentDemoVersion = GetAssetsVersion("demo");
        currentFullVersion = GetAssetsVersion("full");

        M.EM.ContentLoaded += OnContentLoaded;

        yield return InitCoroutine();
    }

    /// <summary>
    /// Forces an update only for collections that have a version file whose version differs.
    /// Example: required "1.2", demo "1.1" and full "1.2" give a forced, non-postponable Demo
    /// download; if both are stale, All runs.
    /// </summary>
    private void HandleUpdate()
    {
        bool isTimeToUpdateDemo = false;
        bool isTimeToUpdateFull = false;

        if (M.CFG.mainConfig.RequireDemoDownload &&
            currentDemoVersion == "" && requiredVersion != currentDemoVersion)
        {
            HandleInitialDownload();
        }

        isTimeToUpdateDemo = M.CFG.mainConfig.RequireDemoDownload &&
            currentDemoVersion != "" && requiredVersion != currentDemoVersion;
        isTimeToUpdateFull = M.CFG.mainConfig.RequireFullDownload &&
            currentFullVersion != "" && requiredVersion != currentFullVersion;

        if (isTimeToUpdateDemo && isTimeToUpdateFull)
        {
            HandleDownload(DownloadType.All, true, false);
        }
        else if (isTimeToUpdateDemo)
        {
            HandleDownload(DownloadType.Demo, true, false);
        }
        else if (isTimeToUpdateFull)
        {
            HandleDownload(DownloadType.Full, true, false);
        }
    }

    /// <summary>
    /// The callback receives the loaded bundle, or null if it could not be opened.
    /// </summary>
    public IEnumerator RequestAssetBundle(string bundleName, System.Action<AssetBundle> bundleGetter, bool forceStreamingAssets = false, bool forceCache = false)
    {
        AssetBundle bundle = null;
        yield return GetBundleAsync(bundleName, (AssetBundle resultBundle) =>
        {
            bundle = resultBundle;
            if (bundleGetter != null)
                bundleGetter(resultBundle);
        });
    }

    IEnumerator InitCoroutine()
    {
        yield return RequestAssetBundleManifest();
    }

    public IEnumerator GetBundleAsync(string bundleName, System.Action<AssetBundle> bundleSetter)
    {
        yield return LoadBundle(bundleSetter, bundleName);
    }

    IEnumerator LoadBundle(System.Action<AssetBundle> bundleSetter, string bundleName)
    {
        AssetBundle bundle = null;
        AssetBundleCreateRequest bundleCreateRequest = GetBundleRequestByName(bundleName);
        // A null request ends the wait at once, and the setter receives null.
        yield return new WaitUntil(() => bundleCreateRequest == null || bundleCreateRequest.isDone);

        if (bundleCreateRequest != null)
        {
            bundle = bundleCreateRequest.assetBundle;
        }

        if (bundleSetter != null)
        {
            bundleSetter(bundle);
        }
    }

    /// <summary>
    /// Reports only the first started operation, or null when no request was created.
    /// </summary>
    public List<AssetBundleCreateRequest> GetBundleRequests(string[] assetNames, string bundlePrefix, out AsyncOperation asyncOperation)
    {
        List<AsyncOperation> asyncOperations;

        List<AssetBundleCreateRequest> bundleCreateRequests = GetBundleRequests(assetNames, bundlePrefix, out asyncOperations);

        if (asyncOperations != null && asyncOperations.Count > 0)
        {
            asyncOperation = asyncOperations[0];
        }
        else
        {
            asyncOperation = null;
        }

        return bundleCreateRequests;
    }


    public List<AssetBundleCreateRequest> GetBundleRequests(string[] assetNames, string bundlePrefix, out List<AsyncOperation> asyncOperations)
    {
        List<AssetBundleCreateRequest> bundleCreateRequests = new List<AssetBundleCreateRequest>();

        AssetBundleCreateRequest createRequest = null;
        string bundleName;
        asyncOperations = new List<AsyncOperation>();

        for (int i = 0; i < assetNames.Length; i++)
        {
            // Names are lowercased with a fixed culture so the result does not depend on the
            // device locale.
            CultureInfo culture = new CultureInfo("en-US");
            bundleName = C.ConcatStrings(bundlePrefix, assetNames[i]).ToLower(culture);
            createRequest = GetBundleRequestByName(bundleName);
            if (createRequest != null)
            {
                bundleCreateRequests.Add(createRequest);
                asyncOperations.Add(createRequest);
            }
        }

        return bundleCreateRequests;
    }

    /// <summary>
    /// A file in the persistent bundle folder takes priority over streaming assets unless
    /// IF_FORCE_STREAMING_ASSETS is set. Its version is not checked here.
    /// </summary>
    private AssetBundleCreateRequest GetBundleRequestByName(string bundleName)
    {
        string bundleRootDir = Application.streamingAssetsPath;

        if (!C.IF_FORCE_STREAMING_ASSETS)
        {
            FileInfo file = new FileInfo(Path.Combine(Application.persistentDataPath, C.ASSET_BUNDLES_DIR, bundleName));
            if (file != null && file.Exists)
            {
                bundleRootDir = Application.persistentDataPath;
            }
        }

        return GetBundleRequestFromPath(bundleRootDir, bundleName);
    }

    private AssetBundleCreateRequest GetBundleRequestFromPath(string bundleRootDir, string bundleName)
    {
        // LoadFromFileAsync starts loading at once; callers wait on the returned request.
        return AssetBundle.LoadFromFileAsync(Path.Combine(Path.Combine(bundleRootDir, C.ASSET_BUNDLES_DIR), bundleName));
    }


    /// <summary>
    /// Collects every dependency of each named bundle once, even when several assets share it, and
    /// starts loading each one from ASSET_BUNDLES_PATH. It throws NullReferenceException if the
    /// manifest was not loaded.
    /// </summary>
    public List<AssetBundleCreateRequest> GetAssetBundleDependencies(string[] assetNames, string bundlePrefix, bool fromCache, out List<AsyncOperation> asyncOperations)
    {
        List<AssetBundleCreateRequest> bundleCreateRequests = new List<AssetBundleCreateRequest>();
        List<string> depNames = new List<string>();
        string bundleName;
        AssetBundleCreateRequest createRequest = null;
        asyncOperations = new List<AsyncOperation>();

        for (int i = 0; i < assetNames.Length; i++)
        {
            bundleName = C.ConcatStrings(bundlePrefix, assetNames[i]).ToLowerInvariant();
            string[] dependencies = assetBundleManifest.GetAllDependencies(bundleName);

            foreach (string d in dependencies)
            {
                if (!depNames.Contains(d))
                {
                    depNames.Add(d);
                    createRequest = AssetBundle.LoadFromFileAsync(Path.Combine(C.ASSET_BUNDLES_PATH, d));
                    bundleCreateRequests.Add(createRequest);
                    asyncOperations.Add(createRequest);
                }
            }
        }
        return bundleCreateRequests;
    }

    /// <summary>
    /// Forced streaming or current full assets mean ready. Otherwise, a level past the sample
    /// threshold needs current demo assets, and a level past the demo threshold needs the full
    /// ones.
    /// </summary>
    public bool HasAssetsForLevel(string levelName)
    {
        bool isReady = true;

        if (!C.IF_FORCE_STREAMING_ASSETS && !HasCurrentFullAssets())
        {
            if (M.CFG.mainConfig.RequireDemoDownload && !CheckIfLevelIsWithinThreshold(levelName, M.CFG.mainConfig.SampleContentThresholdLevel) && !HasCurrentDemoAssets())
            {
                isReady = false;
            }
            if (M.CFG.mainConfig.RequireFullDownload && !CheckIfLevelIsWithinThreshold(levelName, M.CFG.mainConfig.DemoContentThresholdLevel) && !HasCurrentFullAssets())
            {
                isReady = false;
            }
        }

        return isReady;
    }

    /// <summary>
    /// Walks the LevelSheet keys in enumeration order and returns true if levelName appears at or
    /// before thresholdLevelName. Example: keys 1_1, 1_2, 1_3 with threshold 1_2 give true for 1_1
    /// and false for 1_3. A threshold that is not found gives false.
    /// </summary>
    private bool CheckIfLevelIsWithinThreshold(string levelName, string thresholdLevelName)
    {
        bool isLevelWithinThreshold = false;

        foreach (string _levelKey in M.MM.LevelSheet.rows.Keys)
        {
            if (!isLevelWithinThreshold) isLevelWithinThreshold = _levelKey == levelName;
            if (_levelKey == thresholdLevelName)
            {
                return isLevelWithinThreshold;
            }
        }

        return false;
    }

    /// <summary>
    /// Only sets the flag; the running coroutine sees it at its next poll or loop step.
    /// </summary>
    public void RequestDownloadAbort()
    {
        _abortRequested = true;
    }

    /// <summary>
    /// Clears every piece of run state so the next HandleDownload starts from zero.
    /// </summary>
    void CleanupDownload()
    {
        M.UI.downloadPopup.Close();
        _abortRequested = false;
        IsDownloading = false;
        _currentDownloadProgress = 0;
    }

    public bool HasCurrentDemoAssets()
    {
        return HasCurrentAssets(currentDemoVersion);
    }

    public bool HasCurrentFullAssets()
    {
        return HasCurrentAssets(currentFullVersion);
    }

    private bool HasCurrentAssets(string currentAssetsVersion)
    {
        // Exact string equality, so an empty installed version is current only when
        // requiredVersion is also empty.
        return C.IF_FORCE_STREAMING_ASSETS || string.Equals(currentAssetsVersion, requiredVersion);
    }

    /// <summary>
    /// Reads the first line of the package's file in the AssetsVersion folder with any "\r"
    /// removed, and returns "" when the folder, the file or the line is missing.
    /// </summary>
    private string GetAssetsVersion(string assetPackageName)
    {
        string versionFileDirectory = Path.Combine(Application.persistentDataPath, "AssetsVersion");
        string versionFileName = assetPackageName + ".txt";
        string versionFilePath = Path.Combine(versionFileDirectory, versionFileName);

        if (!Directory.Exists(versionFileDirectory)) return "";

        if (!File.Exists(versionFilePath)) return "";

        string[] versionLines = C.ReadLinesFromFile(versionFilePath);
        if (versionLines == null || versionLines.Length < 1) return "";
        return versionLines[0].Replace("\r", "");
    }

    /// <summary>
    /// Keeps the in-memory demo version and its file in step.
    /// </summary>
    private void SetDemoAssetsVersion(string version)
    {
        currentDemoVersion = version;
        SetAssetsVersion("demo", version);
    }
    /// <summary>
    /// Keeps the in-memory full version and its file in step.
    /// </summary>
    private void SetFullAssetsVersion(string version)
    {
        currentFullVersion = version;
        SetAssetsVersion("full", version);
    }

    /// <summary>
    /// Writes the file that GetAssetsVersion later reads its first line from.
    /// </summary>
    private void SetAssetsVersion(string assetPackageName, string version)
    {
        string versionFileDirectory = Path.Combine(Application.persistentDataPath, "AssetsVersion");
        string versionFileName = assetPackageName + ".txt";

        C.WriteToFile(version, versionFileDirectory, versionFileName, false);
    }
}
