namespace VallaTo.SceneManagement
{
    /// <summary>
    /// A named set of bloom settings; SceneManager.SetBloom picks one by index.
    /// </summary>
    public class BloomSettings
    {
        /// <summary>
        /// The name of the preset.
        /// </summary>
        public readonly string Name;

        public BloomSettings(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The presets SetBloom indexes.
        /// </summary>
        public static BloomSettings[] PresetSettings =
        {
            new BloomSettings("Default"),
            new BloomSettings("Soft"),
            new BloomSettings("Desaturated"),
            new BloomSettings("Saturated"),
            new BloomSettings("Blurry"),
            new BloomSettings("Subtle"),
        };
    }
}
