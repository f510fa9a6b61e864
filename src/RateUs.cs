/// <summary>
/// Show returns early when DownloadManager.NoConnectionDetected is set; OnConfirm is empty.
/// </summary>
public class RateUs
{
    public static void Show()
    {
        if (DownloadManager.NoConnectionDetected)
            return;
    }

    private static void OnConfirm()
    {
    }
}
