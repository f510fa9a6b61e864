using UnityEngine;

/// <summary>
/// The game booted once for the process, as the start boots it: the first scene's objects, then
/// frames until the first content after the splash has loaded.
/// </summary>
internal static class BootedGame
{
    private static bool _booted;

    public static MainManager.ContentType FirstContent { get; private set; }

    public static void Boot()
    {
        if (_booted)
        {
            return;
        }
        _booted = true;
        FirstScene.Load();
        Host.Attach();
        Host.RunUntilContentLoaded();
        FirstContent = M.MM.GetContentType;
    }
}
