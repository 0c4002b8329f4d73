namespace VectorShapes
{
    /// <summary>
    /// Smooth is the only value, so it is also the default.
    /// </summary>
    public enum ShapePointType
    {
        Smooth
    }
}
