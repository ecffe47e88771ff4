/*
 * Panel justification values Left, Right or Centre, with Undefined as the zero default.
 */
namespace JalvoTra.Core
{
    public enum PanelJustification
    {
        Undefined = 0,
        
        Left,
        
        Right,
        
        Centre
    }
}
