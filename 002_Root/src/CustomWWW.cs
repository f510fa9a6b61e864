using UnityEngine;
using System.IO;

//This is basically a one timer WWW class
//Mostly used to download precompiled level strings

public class CustomWWW
{
    private WWW url;
    private string _data = "";

    public CustomWWW Load(string path, bool online = true)
    {
        //Different treatment for local files on different platforms
        if (online)
        {
            url = new WWW(path);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            url = new WWW(path);
            // Busy-waits on the main thread until the Android load finishes. Load therefore
            // returns only after the data is ready.
            while (!url.isDone) { }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On iOS the file is read synchronously. url stays null, so isDone and GetProgress
            // report completion and getData returns the text.
            _data = File.ReadAllText(path);
        }
        else
        {
            url = new WWW("file:///" + path);
        }

        return this;
    }


    public bool isDone()
    {
        if (url == null) return true;
        return url.isDone;
    }

    public string getData()
    {

        if (url == null)
            return _data;
        else
            return url.text;

    }

    public float GetProgress()
    {
        if (url == null)
        {
            return 1.0f;
        }

        return url.progress;
    }

    public void Dispose()
    {
        if (url != null)
        {
            url.Dispose();
        }
    }
}
