namespace VallaTo.Common
{
    /// <summary>
    /// Rectangle, BoundingBox and Box are one shape: the object's bounding box.
    /// </summary>
    public enum BoundingShapeType
    {
        None,
        Rectangle,
        BoundingBox = Rectangle,
        Box = Rectangle
    }
}
