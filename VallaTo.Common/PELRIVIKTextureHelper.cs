/*
 * Reads a texture's pixels, scales each red, green and blue value by alpha over 255, and writes
 * the pixels back, giving premultiplied colour. For example, R 200 at A 128 becomes 100. Running
 * it twice darkens the texture again.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VallaTo.Common
{
    public static class PELRIVIKTextureHelper
    {
        public static void PremultiplyAlpha(Texture2D texture)
        {
            Color[] buffer = new Color[texture.Width * texture.Height];
            texture.GetData<Color>(buffer);

            for (int i = 0; i < buffer.Length; i++)
            {
                float ratio = buffer[i].A / 255f;
                buffer[i].R = Convert.ToByte(buffer[i].R * ratio);
                buffer[i].G = Convert.ToByte(buffer[i].G * ratio);
                buffer[i].B = Convert.ToByte(buffer[i].B * ratio);
            }

            texture.SetData<Color>(buffer);
        }
    }
}
