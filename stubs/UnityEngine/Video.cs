// Stand-in for UnityEngine.Video: a VideoPlayer that plays nothing. Prepare readies it at once, or
// reports an error for a clip path that cannot be read, and a clip lasts no time, so it is no
// longer playing as soon as Play is called.
namespace UnityEngine.Video
{
    public enum VideoSource
    {
        Url = 1
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public event ErrorEventHandler errorReceived;

        public VideoSource source { get; set; }
        public string url { get; set; } = "";
        public RenderTexture targetTexture { get; set; }
        public bool isPrepared { get; private set; }

        public bool isPlaying
        {
            get { return false; }
        }

        public void Prepare()
        {
            isPrepared = true;
            if (source == VideoSource.Url && System.IO.Path.IsPathRooted(url))
            {
                try
                {
                    System.IO.File.OpenRead(url).Dispose();
                }
                catch (System.Exception)
                {
                    isPrepared = false;
                    if (errorReceived != null)
                    {
                        errorReceived(this, "Cannot read file.");
                    }
                }
            }
        }

        public void Play()
        {
            isPrepared = true;
        }
    }
}
