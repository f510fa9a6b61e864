using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class DownloadTests
{
    [Fact]
    public void NoDownloadIsNeededAndOneAskedForOfflineEndsWithNoConnection()
    {
        BootedGame.ToMainMenu();
        // The blank scene's settings ask for no download: the main menu offers none.
        Assert.False(M.UI.confirmationPopup.isOpen);
        Assert.True(M.DWM.HasAssetsForLevel("1_2"));
        List<bool> closed = new List<bool>();
        System.Action<string, DownloadManager.DownloadType, string, bool> onClosed = (popup, type, connection, canceled) => closed.Add(canceled);
        M.EM.DownloadPopupClosed += onClosed;
        try
        {
            M.DWM.HandleDownload(DownloadManager.DownloadType.Full, false, true);
            Host.Execute("frames 1");
            Host.Execute("click UIManager/confirmationPopup/confirmButton");

            Assert.Equal(new[] { false }, closed);
            Assert.False(M.DWM.IsDownloading);
            Assert.True(M.UI.confirmationPopup.isOpen);
            Assert.Equal(M.LANG["ui_download_error_noconnection"], M.UI.confirmationPopup.descriptionText.text);
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "AssetsVersion", "full.txt")));
        }
        finally
        {
            M.EM.DownloadPopupClosed -= onClosed;
            BootedGame.ToMainMenu();
        }
    }
}
