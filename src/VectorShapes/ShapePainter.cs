/*
 * Records drawing calls as command objects and replays all of them each time RefreshMesh runs.
 * Every rebuild starts from a cleared draw state and an emptied vertex helper. Commands are only
 * appended; hasChanged is set on each append and cleared after a rebuild, and this class never
 * reads it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VectorShapes
{
    /// <summary>
    /// Stores a list of shape editing commands and builds mesh after all of them are executed in it
    /// </summary>
    public class ShapePainter
    {
        private VertexHelper vertexHelper = new VertexHelper();

        private List<IShapeCommand> commands = new List<IShapeCommand>();

        private ShapeDrawState drawState = new ShapeDrawState();

        public bool hasChanged = true;

        public void RefreshMesh(Mesh mesh)
        {
            drawState.Clear();

            vertexHelper.Clear(false);

            for (int i = 0; i < commands.Count; i++)
            {
                commands[i].Draw(drawState, vertexHelper);
            }
            // The last run of stroke points is drawn only here, because commands draw a run only
            // when a later move or stroke command replaces it. Fill points still held after the
            // last command add nothing, since fills are drawn only by EndFillCommand.
            ShapeMeshDrawer.DrawStroke(drawState, vertexHelper);
            vertexHelper.FillMesh(mesh);
            hasChanged = false;
        }

        private void AddCommand(IShapeCommand cmd)
        {
            commands.Add(cmd);

            hasChanged = true;
        }

        public void BeginFill(Color color)
        {
            BeginFillCommand command = new BeginFillCommand();
            command.color = color;
            AddCommand(command);
        }

        public void EndFill()
        {
            AddCommand(new EndFillCommand());
        }

        public void Stroke(Color color, float width)
        {
            StrokeShapeCommand command = new StrokeShapeCommand();
            command.color = color;
            command.width = width;
            AddCommand(command);
        }

        public void LineTo(Vector3 point)
        {
            LineToShapeCommand command = new LineToShapeCommand();
            command.position = point;
            AddCommand(command);
        }

        public void MoveTo(Vector3 point)
        {
            MoveToShapeCommand command = new MoveToShapeCommand();
            command.position = point;
            AddCommand(command);
        }
    }
}
