using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

/// <summary>
/// The game booted once for the process, as the start boots it: the first scene's objects, then
/// frames until the first content after the splash has loaded. Also runs the start itself in a
/// process of its own, for what a test must not leave in the shared game.
/// </summary>
internal static class BootedGame
{
    public const string PlayerName = "Tester";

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

    /// <summary>
    /// The main menu with its popups closed; a blank first profile is named as the player names it.
    /// </summary>
    public static void ToMainMenu()
    {
        Boot();
        M.MM.PlayContent(MainManager.ContentType.MainMenu, MainManager.ContentType.None, true);
        Host.Frames(2);
        if (M.PP.GetCurrentName() == C.DEFAULT_PLAYER_NAME)
        {
            Host.Execute("text UIManager/newProfilePopup/nameInput " + PlayerName);
            Host.Execute("click UIManager/newProfilePopup/acceptButton");
        }
    }

    /// <summary>
    /// Runs frames until done holds, at most maxFrames; whether it holds.
    /// </summary>
    public static bool RunUntil(Func<bool> done, int maxFrames = 1500)
    {
        for (int i = 0; i < maxFrames && !done(); i++)
        {
            Host.Frames(1);
        }
        return done();
    }

    /// <summary>
    /// A serialized field as a scene sets it; gives the value it held.
    /// </summary>
    public static object SetField(object target, string field, object value)
    {
        FieldInfo info = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        object old = info.GetValue(target);
        info.SetValue(target, value);
        return old;
    }

    public static string NewFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "program-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>
    /// Runs the start in its own process on that persistent folder with the typed lines, then
    /// quit; gives what it printed.
    /// </summary>
    public static string RunStart(string persistentFolder, params string[] lines)
    {
        ProcessStartInfo info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false
        };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Start.dll"));
        info.Environment["GAME_PERSISTENT_DATA_PATH"] = persistentFolder;
        using (Process start = Process.Start(info))
        {
            start.StandardInput.Write(string.Join("\n", lines) + "\nquit\n");
            start.StandardInput.Close();
            string output = start.StandardOutput.ReadToEnd();
            start.WaitForExit();
            return output;
        }
    }
}
