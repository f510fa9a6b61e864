// Stand-in for UnityEngine.Video: a VideoPlayer that plays nothing. Prepare readies it at once,
// and a clip lasts no time, so it is no longer playing as soon as Play is called.
namespace UnityEngine.Video
{
    public enum VideoSource
    {
        Url = 1
    }

    public class VideoPlayer : Behaviour
    {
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
        }

        public void Play()
        {
            isPrepared = true;
        }
    }
}
