/*
 * Shape commands draw into a VertexHelper using the current draw state.
 */
namespace VectorShapes
{
    internal interface IShapeCommand
    {
        void Draw(ShapeDrawState drawState, VertexHelper vertexHelper);
    }
}
