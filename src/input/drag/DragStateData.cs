/*
 * Enum of three drag phases and a component holding the current phase.
 */
using Unity.Entities;

namespace input.drag
{
    public enum DragState
    {
        None,
        Dragging,
        Dropped
    }

    public struct DragStateData : IComponentData
    {
        public DragState DragState;
    }
}
