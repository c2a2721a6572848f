// Stand-in for the Unity engine, not the engine: textures, sprites, renderers and the camera hold their values; nothing is drawn.
using System;
using StbImageSharp;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
        DXT5 = 12,
    }

    public enum SpriteMeshType
    {
        FullRect = 0,
    }

    public class Texture2D : Object
    {
        Color32[] itsPixels;

        public Texture2D(int theWidth, int theHeight, TextureFormat theFormat, bool theMipChain)
        {
            // The format and mip chain are ignored, unlike Unity's Texture2D, which keeps them as
            // format and mipmapCount.
            Reinitialize(theWidth, theHeight);
        }

        public int width { get; private set; }

        public int height { get; private set; }

        internal void Reinitialize(int theWidth, int theHeight)
        {
            width = theWidth;
            height = theHeight;
            itsPixels = new Color32[theWidth * theHeight];
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])itsPixels.Clone();
        }

        public void SetPixels32(Color32[] thePixels)
        {
            thePixels.CopyTo(itsPixels, 0);
        }

        // Unity uploads the pixels to the GPU here; there is none.
        public void Apply()
        {
        }
    }

    public static class ImageConversion
    {
        // PNG and JPEG; on data that is no image, false and an 8x8 texture.
        public static bool LoadImage(this Texture2D theTexture, byte[] theData)
        {
            ImageResult theImage;
            try {
                theImage = ImageResult.FromMemory(theData, ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception) {
                theTexture.Reinitialize(8, 8);
                return false;
            }
            theTexture.Reinitialize(theImage.Width, theImage.Height);
            Color32[] thePixels = new Color32[theImage.Width * theImage.Height];
            for (int i0 = 0; i0 < thePixels.Length; ++i0) {
                thePixels[i0] = new Color32(theImage.Data[i0 * 4], theImage.Data[i0 * 4 + 1], theImage.Data[i0 * 4 + 2], theImage.Data[i0 * 4 + 3]);
            }
            theTexture.SetPixels32(thePixels);
            return true;
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D theTexture, Rect theRect, Vector2 thePivot, float thePixelsPerUnit, uint theExtrude, SpriteMeshType theMeshType)
        {
            // Only the rect is kept: the texture, pivot and pixels per unit are dropped, while
            // Unity's sprite keeps them.
            return new Sprite { rect = theRect };
        }
    }

    public class Renderer : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
    }

    public class SpriteRenderer : Renderer
    {
        [field: SerializeField] public Sprite sprite { get; set; }

        [field: SerializeField] public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

        [field: SerializeField] public Vector2 size { get; set; }
    }

    public class Camera : Behaviour
    {
        [field: SerializeField] public float orthographicSize { get; set; } = 5f;
    }
}
