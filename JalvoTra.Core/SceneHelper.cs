/*
 * Registers a font with a scene, keyed by the FontIDS integer value and loaded from the file named
 * after the enum member. The shorter overloads default spacing to int.MaxValue and line spacing
 * scale to 1.0.
 */
using VallaTo.Common;
using VallaTo.SceneManagement;

namespace JalvoTra.Core
{
    public static class SceneHelper
    {
        public static void AddFont(Scene scene, FontIDS fontId)
        {
            AddFont(scene, fontId, int.MaxValue);
        }

        public static void AddFont(Scene scene, FontIDS fontId, int spacing)
        {
            AddFont(scene, fontId, spacing, 1.0f);
        }

        public static void AddFont(Scene scene, FontIDS fontId, int spacing, float lineSpacingScale)
        {
            int realIntForId = (int)fontId;
            string fontFile = System.Enum.GetName(typeof(FontIDS), fontId);
            scene.AddFont(realIntForId, fontFile, spacing, lineSpacingScale);
        }
    }
}
