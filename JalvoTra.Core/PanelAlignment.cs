/*
 * Panel placement values Top, Bottom or Centre, with Undefined as the zero default.
 */
namespace JalvoTra.Core
{
    public enum PanelAlignment
    {
        Undefined = 0,
        
        Top,
        
        Bottom,
        
        Centre
    }
}
