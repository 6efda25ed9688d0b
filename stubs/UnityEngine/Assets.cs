// Stand-in for Unity's assets and rendering parts (Unity is not rebuilt; nothing is drawn):
// textures decode and encode for real through StbImageSharp and StbImageWriteSharp, materials keep
// their settings, and the rest are plain holders.
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private byte[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
        }

        // PNG or JPG data replaces the texture's size and pixels; other data leaves it and returns false.
        public bool LoadImage(byte[] data)
        {
            try
            {
                // StbImageSharp also decodes formats such as BMP or TGA, which Unity's LoadImage
                // does not take. Here those succeed as well.
                ImageResult image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                width = image.Width;
                height = image.Height;
                pixels = image.Data;
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public byte[] EncodeToPNG()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WritePng(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// rect and pivot are ignored in this stub; a Unity sprite keeps them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public class Material : Object
    {
        private readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        private readonly HashSet<string> keywords = new HashSet<string>();

        public int renderQueue = -1;

        public void SetInt(string name, int value) => ints[name] = value;
        public int GetInt(string name) => ints.TryGetValue(name, out int value) ? value : 0;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
    }

    public class Mesh : Object
    {
    }

    public class MeshRenderer : Component
    {
    }

    public static class GL
    {
        public static bool wireframe;
    }

    public struct CharacterInfo
    {
        public int advance;
    }

    // Every character asked for, but control characters, is half the font size wide.
    public class Font : Object
    {
        private readonly HashSet<char> inTexture = new HashSet<char>();

        public int fontSize = 16;

        public void RequestCharactersInTexture(string characters)
        {
            foreach (char c in characters)
                if (!char.IsControl(c))
                    inTexture.Add(c);
        }

        public bool GetCharacterInfo(char ch, out CharacterInfo info)
        {
            info = new CharacterInfo { advance = inTexture.Contains(ch) ? fontSize / 2 : 0 };
            return inTexture.Contains(ch);
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        // Silent here.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
        }
    }

    public class Canvas : Behaviour
    {
        /// <summary>
        /// Empty here; Unity rebuilds the layout of its canvases on this call.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode
    {
        Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5,
        OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10
    }
}
