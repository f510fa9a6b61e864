using UnityEngine;
using System.IO;

//This is basically a one timer WWW class
//Mostly used to download precompiled level strings

public class CustomWWW
{
    private WWW request;
    private string _data = "";

    public CustomWWW Load(string path, bool online = true)
    {
        //Different treatment for local files on different platforms
        if (online)
        {
            request = new WWW(path);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            request = new WWW(path);
            // Busy-waits on the main thread until the Android load finishes. Load therefore
            // returns only after the data is ready.
            while (!request.isDone) { }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On iOS the file is read synchronously. request stays null, so isDone and GetProgress
            // report completion and getData returns the text.
            _data = File.ReadAllText(path);
        }
        else
        {
            request = new WWW("file:///" + path);
        }

        return this;
    }


    public bool isDone()
    {
        if (request == null) return true;
        return request.isDone;
    }

    public string getData()
    {

        if (request == null)
            return _data;
        else
            return request.text;

    }

    public float GetProgress()
    {
        if (request == null)
        {
            return 1.0f;
        }

        return request.progress;
    }

    public void Dispose()
    {
        if (request != null)
        {
            request.Dispose();
        }
    }
}
