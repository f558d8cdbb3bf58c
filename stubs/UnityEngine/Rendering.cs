// Stand-in for the Unity engine: the art and sound the game's code touches. Nothing is drawn or heard:
// Sprite and Texture2D keep their rect and pixels (a loaded placeholder sprite is 0 x 0), Animator and
// Material do nothing, and AudioSource keeps what it is set to; a placeholder clip holds no sound, so
// a one-shot has ended at once and only a loop plays on until stopped.
namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1 }

    public enum SpriteMeshType { FullRect = 0 }

    public class Texture2D : Object
    {
        private readonly int width, height;
        private readonly Color[] pixels;

        internal Texture2D() : this(0, 0, TextureFormat.Alpha8, false, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>Coordinates outside the texture are clamped to its edge.</summary>
        public Color GetPixel(int x, int y)
        {
            if (pixels.Length == 0) return Color.clear;
            return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        }

        /// <summary>A pixel outside the texture is left unwritten.</summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && x < width && y >= 0 && y < height) pixels[y * width + x] = color;
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) block[j * blockWidth + i] = pixels[(y + j) * width + x + i];
            return block;
        }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, width, height, colors); }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) pixels[(y + j) * width + x + i] = colors[j * blockWidth + i];
        }

        public void Apply() { }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        public Texture2D texture { get; private set; } = new Texture2D();

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public class Material : Object { }

    public class Animator : Behaviour
    {
        public void SetTrigger(string name) { }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public float pitch = 1f;
        private bool playing;

        public bool isPlaying { get { return playing && loop; } }

        /// <summary>The clips the sources were told to play, in order (not an engine member: the host reads it).</summary>
        public static readonly System.Collections.Generic.List<string> Played = new System.Collections.Generic.List<string>();

        public void Play() { playing = true; Played.Add(clip?.name); }

        public void Stop() { playing = false; }
    }
}
