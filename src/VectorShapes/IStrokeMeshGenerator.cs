namespace VectorShapes
{
    /// <summary>
    /// Builds the segment p2→p3 of a stroke; p1 and p4 are its neighbours and shape the joints.
    /// </summary>
    public interface IStrokeMeshGenerator
    {
        void DrawPoints(VertexHelper vertexHelper, VertexInfo p1, VertexInfo p2, VertexInfo p3, VertexInfo p4);
    }
}
