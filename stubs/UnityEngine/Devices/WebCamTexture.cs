// Stand-in for UnityEngine.WebCamTexture and WebCamDevice: one camera whose frames are the image file the player names
// (PNG; no frames when unset: the texture stays 16x16 as before a real camera's first frame).
using System.IO;

namespace UnityEngine
{
    public struct WebCamDevice
    {
        public string name { get; internal set; }
    }

    public sealed class WebCamTexture : Texture
    {
        Color32[] frame;

        public static WebCamDevice[] devices => new[] { new WebCamDevice { name = "Camera" } };

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.requestedWidth = requestedWidth; this.requestedHeight = requestedHeight;
            width = height = 16;
        }

        public int requestedWidth { get; }
        public int requestedHeight { get; }
        public int videoRotationAngle => 0;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            string path = StubHost.Settings.WebCamImage;
            if (frame == null && !string.IsNullOrEmpty(path) && File.Exists(path))
            {
                frame = Texture2D.Decode(File.ReadAllBytes(path), out int w, out int h);
                width = w; height = h;
            }
        }

        public void Stop() => isPlaying = false;

        public Color32[] GetPixels32() => (Color32[])(frame ?? new Color32[width * height]).Clone();
    }
}
