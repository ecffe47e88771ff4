using System;

namespace VallaTo.SceneManagement
{
    /// <summary>
    /// How a scene enters and leaves. Scene tests the FadeScreen, ScaleScreen and SlideScreen
    /// bits, so the named styles carry those bits.
    /// </summary>
    [Flags]
    public enum TransitionStyle
    {
        None = 0,
        NoTransition = None,
        FadeScreen = 1,
        ScaleScreen = 2,
        SlideScreen = 4,
        /// <summary>
        /// Not implemented by Scene; a scene with this style enters and leaves without an effect.
        /// </summary>
        CornerCubes = 8,
        Fade = FadeScreen,
        HorizontalSlide = SlideScreen,
    }

    /// <summary>
    /// The side a SlideScreen transition moves the scene towards.
    /// </summary>
    public enum TransitionSlideDirection
    {
        Left,
        Right,
    }

    /// <summary>
    /// The state of a scene. Scene sets Normal once it has entered; the manager and the scenes
    /// read it as Active, so both name the same value.
    /// </summary>
    public enum SceneState
    {
        Normal,
        Active = Normal,
        Hidden,
        Entering,
        Exiting,
    }

    /// <summary>
    /// The texture sampling a layer's renderer uses. Default (0, the value of an unset layer) is
    /// SpriteBatch's own sampler.
    /// </summary>
    public enum SamplerMode
    {
        Default = 0,
        PointClamp,
        LinearClamp,
        LinearWrap,
        ReflectLoopLinear,
        Scroll,
        Cross,
        Wrap = LinearWrap,
    }
}
