namespace VectorShapes
{
    /// <summary>
    /// ScreenSpace is the only value, so it is also the default.
    /// </summary>
    public enum StrokeLineType
    {
        ScreenSpace
    }
}
