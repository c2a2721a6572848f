/*
 * Builds an RGBA texture that is white everywhere, with alpha taken from the inverse of the
 * source's red channel. Dark source pixels become opaque and light ones transparent, so UI images
 * can tint the result with their color.
 */
using UnityEngine;

public class AlphaTextureUtil
{
	public static Texture2D MakeWhiteTexture(Texture2D theAlphaTexture)
	{
		Texture2D		theTexture = new Texture2D(theAlphaTexture.width, theAlphaTexture.height, TextureFormat.RGBA32, false);
		Color32[]		theColor32 = theAlphaTexture.GetPixels32();
		int				thePixels = theColor32.Length;
		Color32			theWhite = new Color32(255, 255, 255, 255);

		for (int i = 0; i < thePixels; i++)
		{
			// For example, red 0 gives alpha 255, red 100 gives 155, and red 255 gives 0; the
			// source's other channels are ignored.
			theWhite.a = (byte)(255 - theColor32[i].r);
			theColor32[i] = theWhite;
		}

		theTexture.SetPixels32(theColor32);
		theTexture.Apply();

		return theTexture;
	}
}
