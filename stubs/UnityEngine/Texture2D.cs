// Stand-in for UnityEngine.Texture, Texture2D and TextureFormat: the image's pixels in a
// System.Drawing bitmap; LoadImage decodes PNG or JPG data, EncodeToPNG encodes it. Nothing is drawn.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32 = 5 }

    public class Texture : Object
    {
        public int width { get; protected set; }

        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Bitmap image;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            image = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            this.width = width;
            this.height = height;
        }

        // replaces the texture with the decoded image, sized as the image is; false when the data is
        // no image
        public bool LoadImage(byte[] data)
        {
            try
            {
                using (var stream = new MemoryStream(data))
                using (var decoded = new Bitmap(stream))
                {
                    image = new Bitmap(decoded);
                }
                width = image.Width;
                height = image.Height;
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        public byte[] EncodeToPNG()
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
