/*
 * Tests the asset bundle download against a local HTTP server. Each download test uses SetField to
 * point MainConfig at the server, with a bundle version, a full-download requirement and a size.
 * It writes a version stamp of "1" under persistent data and then calls Restart. Restart makes
 * DownloadManager read the stamp again, and the main menu then asks to update. Progress is watched
 * frame by frame, with a short sleep in each frame, because the transfer runs in real time on
 * another thread. The finally blocks restore the fields, delete the stamp and bundles, and restart
 * again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class DownloadTests
{
    [Fact]
    public void NoDownloadIsNeeded()
    {
        BootedGame.ToMainMenu();
        // The blank scene's settings ask for no download: the main menu offers none.
        Assert.False(Shown(M.UI.confirmationPopup));
        // With no download set up, the assets for "1_2" count as present.
        Assert.True(M.DWM.HasAssetsForLevel("1_2"));
    }

    /// <summary>
    /// The scene's settings for a full package of version 2 on a host at this machine, over a
    /// stamp of version 1: the main menu forces the update.
    /// </summary>
    [Fact]
    public void ForcedUpdateDownloadsTheBundlesOnceAndAFailedOneShowsItsError()
    {
        string stamp = Path.Combine(Application.persistentDataPath, "AssetsVersion", "full.txt");
        string bundles = Path.Combine(Application.persistentDataPath, "WindowsAssetBundles");
        using (BundleHost host = new BundleHost())
        {
            string served = Path.Combine(host.Folder, "2", "full", "WindowsAssetBundles");
            Directory.CreateDirectory(served);
            File.WriteAllText(Path.Combine(served, "content.txt"), "ab_test");
            // The host sends this 40000-byte body as 20000 bytes, a 200 ms pause, and then the
            // other 20000.
            File.WriteAllBytes(Path.Combine(served, "ab_test"), new byte[40000]);
            File.WriteAllText(Path.Combine(served, "ab_test.manifest"), "ManifestFileVersion: 0\nCRC: 1\n");
            MainConfig config = M.CFG.mainConfig;
            object hostUrl = BootedGame.SetField(config, "_externalBundleHostURL", host.Url);
            object version = BootedGame.SetField(config, "_versionNumberString", "2");
            object required = BootedGame.SetField(config, "_requireFullDownload", true);
            // The byte size is an unsigned long, matching the type of the field it replaces.
            object size = BootedGame.SetField(config, "_fullDownloadByteSize", 40030UL);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(stamp));
                File.WriteAllText(stamp, "1");
                Restart();
                // A stamp of 1 against a required version 2 makes the main menu show the
                // confirmation.
                Assert.True(Shown(M.UI.confirmationPopup));
                Host.Execute("click UIManager/confirmationPopup/confirmButton");
                DownloadManagerPopup popup = M.UI.downloadPopup;
                Assert.True(Shown(popup));
                HashSet<string> progress = new HashSet<string>();
                // Every progress text seen while the popup is open goes into the set. The set
                // drops duplicates, so the checks below ask only whether a value appeared.
                Assert.True(RunUntil(() =>
                {
                    progress.Add(popup.progressText.text);
                    return !Shown(popup);
                }));

                // "0%" comes before any bytes arrive. A value of 40% or more is caught during the
                // 200 ms pause after the first 20000 bytes.
                Assert.Contains("0%", progress);
                Assert.Contains(progress, shown => int.Parse(shown.TrimEnd('%')) >= 40);
                Assert.Equal(new byte[40000], File.ReadAllBytes(Path.Combine(bundles, "ab_test")));
                Assert.True(File.Exists(Path.Combine(bundles, "ab_test.manifest")));
                // The stamp is rewritten to the served version only after the bundles are saved.
                Assert.Equal("2", File.ReadAllLines(stamp)[0]);
                Restart();
                // With the stamp now at 2, a restart asks nothing, so the bundles download only
                // once.
                Assert.False(Shown(M.UI.confirmationPopup));

                // Version 3 is not on the host.
                BootedGame.SetField(config, "_versionNumberString", "3");
                Restart();
                Host.Execute("click UIManager/confirmationPopup/confirmButton");
                // The failure reopens the confirmation popup with the localized download error
                // text.
                Assert.True(RunUntil(() => Shown(M.UI.confirmationPopup)));
                Assert.Equal(M.LANG["ui_download_error_download"], M.UI.confirmationPopup.descriptionText.text);
                Assert.True(RunUntil(() => !Shown(popup)));
                // The failed update leaves the stamp at the last version that succeeded.
                Assert.Equal("2", File.ReadAllLines(stamp)[0]);
            }
            finally
            {
                BootedGame.SetField(config, "_externalBundleHostURL", hostUrl);
                BootedGame.SetField(config, "_versionNumberString", version);
                BootedGame.SetField(config, "_requireFullDownload", required);
                BootedGame.SetField(config, "_fullDownloadByteSize", size);
                File.Delete(stamp);
                // The bundles folder is deleted only if a download created it.
                if (Directory.Exists(bundles)) Directory.Delete(bundles, true);
                // The restart lets DownloadManager read the restored settings with no stamp left
                // behind.
                Restart();
            }
        }
    }

    /// <summary>
    /// A content list that ends in a newline is downloaded and stamped; a player's abort while a
    /// bundle is under way saves nothing and shows no error.
    /// </summary>
    [Fact]
    public void ListEndingInANewlineIsStampedAndAnAbortSavesNothing()
    {
        string stamp = Path.Combine(Application.persistentDataPath, "AssetsVersion", "full.txt");
        string bundles = Path.Combine(Application.persistentDataPath, "WindowsAssetBundles");
        using (BundleHost host = new BundleHost())
        {
            // Both versions are served with the same files, and each content list ends in a
            // newline.
            foreach (string served in new[] { "2", "3" })
            {
                string folder = Path.Combine(host.Folder, served, "full", "WindowsAssetBundles");
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "content.txt"), "ab_test\n");
                File.WriteAllBytes(Path.Combine(folder, "ab_test"), new byte[40000]);
                File.WriteAllText(Path.Combine(folder, "ab_test.manifest"), "ManifestFileVersion: 0\n");
            }
            MainConfig config = M.CFG.mainConfig;
            object hostUrl = BootedGame.SetField(config, "_externalBundleHostURL", host.Url);
            object version = BootedGame.SetField(config, "_versionNumberString", "2");
            object required = BootedGame.SetField(config, "_requireFullDownload", true);
            object size = BootedGame.SetField(config, "_fullDownloadByteSize", 40030UL);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(stamp));
                File.WriteAllText(stamp, "1");
                Restart();
                Host.Execute("click UIManager/confirmationPopup/confirmButton");
                DownloadManagerPopup popup = M.UI.downloadPopup;
                Assert.True(RunUntil(() => !Shown(popup)));
                Assert.Equal("2", File.ReadAllLines(stamp)[0]);

                // The earlier bundles are removed, so a bundle file found after the abort could
                // only have come from the version 3 download.
                Directory.Delete(bundles, true);
                BootedGame.SetField(config, "_versionNumberString", "3");
                Restart();
                Host.Execute("click UIManager/confirmationPopup/confirmButton");
                // Progress leaves "0%" once the first half arrives. The 200 ms pause then keeps
                // the bundle incomplete while the abort is requested.
                Assert.True(RunUntil(() => popup.progressText.text != "0%"));
                M.DWM.RequestDownloadAbort();
                Assert.True(RunUntil(() => !Shown(popup)));
                // An abort by the player closes the download without opening the error
                // confirmation.
                Assert.False(Shown(M.UI.confirmationPopup));
                Assert.False(File.Exists(Path.Combine(bundles, "ab_test")));
                Assert.Equal("2", File.ReadAllLines(stamp)[0]);
            }
            finally
            {
                BootedGame.SetField(config, "_externalBundleHostURL", hostUrl);
                BootedGame.SetField(config, "_versionNumberString", version);
                BootedGame.SetField(config, "_requireFullDownload", required);
                BootedGame.SetField(config, "_fullDownloadByteSize", size);
                File.Delete(stamp);
                if (Directory.Exists(bundles)) Directory.Delete(bundles, true);
                Restart();
            }
        }
    }

    /// <summary>
    /// Open and not closing: a popup leaves the open popups as it starts to close, before its out
    /// animation ends.
    /// </summary>
    private static bool Shown(Popup popup)
    {
        // A popup counts as shown only while it is in UIManager's list of open popups.
        return M.UI.openPopups.Contains(popup);
    }

    /// <summary>
    /// What a start does for downloads: DownloadManager reads the version stamps in its Init (which
    /// subscribes to the content events again, so its earlier subscription goes), then the main menu.
    /// </summary>
    private static void Restart()
    {
        // The new delegate has the same target and method as the subscribed one, so the two are
        // equal and -= removes the earlier subscription. Init would otherwise add a second one.
        Action<MainManager.ContentType, MainManager.ContentType, string> handler = (Action<MainManager.ContentType, MainManager.ContentType, string>)
            Delegate.CreateDelegate(typeof(Action<MainManager.ContentType, MainManager.ContentType, string>), M.DWM, "OnContentLoaded");
        M.EM.ContentLoaded -= handler;
        // Init runs as a coroutine on DownloadManager. ToMainMenu then runs frames, during which
        // the coroutine can read the stamps.
        M.DWM.StartCoroutine(M.DWM.Init());
        BootedGame.ToMainMenu();
    }

    /// <summary>
    /// Frames while the download runs in real time.
    /// </summary>
    private static bool RunUntil(Func<bool> done)
    {
        return BootedGame.RunUntil(() =>
        {
            // Each frame sleeps for 2 ms, so 2500 frames last at least about 5 seconds of real
            // time for the transfer.
            Thread.Sleep(2);
            return done();
        }, 2500);
    }

    /// <summary>
    /// A plain HTTP server on 127.0.0.1 serving a folder; each body's second half comes a moment
    /// after its first, so a download is seen under way.
    /// </summary>
    private sealed class BundleHost : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// Each host serves its own new temporary folder.
        /// </summary>
        public readonly string Folder = BootedGame.NewFolder();
        public readonly string Url;

        public BundleHost()
        {
            // Binding to port 0 lets the system choose a free port. The probe is stopped so that
            // HttpListener can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            // HttpListener prefixes must end in "/", which the URL above does.
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // Serve runs on the thread pool and is not awaited; it answers requests until the
            // listener is closed.
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context = await _listener.GetContextAsync();
                // The request path is resolved against Folder, so "/2/full/..." maps to the
                // version folder.
                string path = Path.Combine(Folder, context.Request.Url.AbsolutePath.TrimStart('/'));
                if (!File.Exists(path))
                {
                    // A missing file gets a 404, and this is how a version that is not on the host
                    // fails.
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    continue;
                }
                byte[] data = File.ReadAllBytes(path);
                // The full length is declared before the first half is sent, so the client knows
                // the total size while the body is still arriving.
                context.Response.ContentLength64 = data.Length;
                // The first half is flushed before the pause; for an odd length such as 7, the
                // split is 3 bytes and then 4.
                await context.Response.OutputStream.WriteAsync(data, 0, data.Length / 2);
                await context.Response.OutputStream.FlushAsync();
                await Task.Delay(200);
                await context.Response.OutputStream.WriteAsync(data, data.Length / 2, data.Length - data.Length / 2);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            // Closing the listener makes the pending GetContextAsync in Serve fail, which ends its
            // loop.
            _listener.Close();
        }
    }
}
