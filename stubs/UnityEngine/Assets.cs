// Stand-in for Unity's art assets: Texture, Texture2D, Sprite and AudioClip. Art is missing here,
// so these are blank placeholders of a size; nothing is drawn or played.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Reads the size from a PNG header; the pixels are not kept.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24)
                return false;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture == null ? "" : texture.name };
        }
    }

    public sealed class AudioClip : Object
    {
        /// <summary>Placeholder clips last one second.</summary>
        public float length = 1;
    }
}
