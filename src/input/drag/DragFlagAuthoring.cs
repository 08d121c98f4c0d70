/*
 * Bakes an authoring object into a dynamic entity tagged with DragFlag, which marks it for
 * ApplyDragSystem.
 */
using UnityEngine;
using Unity.Entities;

namespace input.drag
{
    public class DragFlagAuthoring : MonoBehaviour
    {
        public class DragFlagBaker : Baker<DragFlagAuthoring>
        {
            public override void Bake(DragFlagAuthoring authoring)
            {
                var entity = GetEntity(TransformUsageFlags.Dynamic);
                AddComponent<DragFlag>(entity);
            }
        }
    }

    /// <summary>
    /// Because it is enableable, dragging can be switched on or off without adding or removing the
    /// component.
    /// </summary>
    public struct DragFlag : IComponentData, IEnableableComponent
    {
    }
}
