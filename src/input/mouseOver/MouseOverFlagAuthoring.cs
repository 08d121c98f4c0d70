/*
 * Bakes an empty, enableable MouseOverFlag onto the authored object's dynamic entity; only its
 * enabled bit carries meaning, and it is set while the mouse ray hits that entity.
 */
using Unity.Entities;
using UnityEngine;

namespace input.mouseOver
{
    public class MouseOverFlagAuthoring : MonoBehaviour
    {
            
        public class MouseOverFlagBaker : Baker<MouseOverFlagAuthoring>
        {
            public override void Bake(MouseOverFlagAuthoring authoring)
            {
                Entity entity = GetEntity(TransformUsageFlags.Dynamic);
                AddComponent<MouseOverFlag>(entity);
            }
        }
    }

    public struct MouseOverFlag : IComponentData, IEnableableComponent
    {
    }
}
