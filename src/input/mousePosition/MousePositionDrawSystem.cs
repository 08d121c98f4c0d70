/*
 * Each frame, draws a cyan cross of size 1 at the singleton mouse position.
 */
using Drawing;
using Unity.Entities;
using UnityEngine;

namespace input.mousePosition
{
    public partial struct MousePositionDrawSystem : ISystem
    {
        public void OnCreate(ref SystemState state)
        {
            // Skips updates until at least one MousePositionData exists, since GetSingleton below
            // needs exactly one.
            state.RequireForUpdate<MousePositionData>();
        }

        public void OnUpdate(ref SystemState state)
        {
            var mousePositionData = SystemAPI.GetSingleton<MousePositionData>();
            var builder = DrawingManager.GetBuilder(true);
            // Color and width are pushed, then popped in reverse order, so the builder's state is
            // balanced before disposal.
            builder.PushColor(Color.cyan);
            builder.PushLineWidth(2);
            builder.Cross(mousePositionData.Position, 1);
            builder.PopLineWidth();
            builder.PopColor();
            builder.Dispose();
        }
    }
}
