namespace VectorShapes
{
    /// <summary>
    /// Cut is the first member and so the default value, 0.
    /// </summary>
    public enum StrokeCapType
    {
        Cut,
        Fill
    }
}
