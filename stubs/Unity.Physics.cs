// Stand-in for Unity Physics (Unity.Physics), not an engine: every collider is an axis-aligned
// box, rays are cast against the boxes with the collision filter, and the step moves each body by
// its linear velocity. No gravity, no contacts, no rotation.
using System;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;

namespace Unity.Physics
{
    public struct CollisionFilter
    {
        public uint BelongsTo;
        public uint CollidesWith;
        public int GroupIndex;

        public static CollisionFilter Default => new CollisionFilter { BelongsTo = ~0u, CollidesWith = ~0u };

        /// <summary>Two filters pass when each belongs to something that the other collides with.</summary>
        internal static bool Pass(CollisionFilter a, CollisionFilter b) =>
            (a.BelongsTo & b.CollidesWith) != 0 && (a.CollidesWith & b.BelongsTo) != 0;
    }

    public struct RaycastInput
    {
        public float3 Start;
        public float3 End;
        public CollisionFilter Filter;
    }

    public struct RaycastHit
    {
        public float3 Position;
        public int RigidBodyIndex;
    }

    public struct RigidBody
    {
        public Entity Entity;
    }

    public struct PhysicsVelocity : IComponentData
    {
        public float3 Linear;
        public float3 Angular;
    }

    /// <summary>A box of the given size, centred on its entity's position.</summary>
    public struct PhysicsCollider : IComponentData
    {
        public float3 Size;
        public CollisionFilter Filter;
    }

    public struct PhysicsWorld
    {
        public RigidBody[] Bodies;
        public CollisionWorld CollisionWorld;
    }

    public struct PhysicsWorldSingleton : IComponentData
    {
        public PhysicsWorld PhysicsWorld;
    }

    public struct CollisionWorld
    {
        /// <summary>Each body's centre and collider, at its rigid body index.</summary>
        internal (float3 Centre, PhysicsCollider Collider)[] Boxes;

        /// <summary>Finds the nearest box that the segment Start..End enters and whose filter passes.</summary>
        public bool CastRay(RaycastInput input, out RaycastHit hit)
        {
            hit = default;
            float nearest = float.MaxValue;
            float3 d = input.End - input.Start;
            for (int i = 0; i < Boxes.Length; i++)
            {
                if (!CollisionFilter.Pass(input.Filter, Boxes[i].Collider.Filter)) continue;
                float3 o = input.Start - Boxes[i].Centre, h = Boxes[i].Collider.Size * 0.5f;
                float enter = 0, exit = 1;
                if (Slab(o.x, d.x, h.x, ref enter, ref exit) && Slab(o.y, d.y, h.y, ref enter, ref exit)
                    && Slab(o.z, d.z, h.z, ref enter, ref exit) && enter < nearest)
                {
                    nearest = enter;
                    hit = new RaycastHit { Position = input.Start + d * enter, RigidBodyIndex = i };
                }
            }
            return nearest != float.MaxValue;
        }

        /// <summary>Narrows the segment's fractions inside the box along one axis.</summary>
        static bool Slab(float origin, float direction, float half, ref float enter, ref float exit)
        {
            if (direction == 0) return MathF.Abs(origin) <= half;
            float a = (-half - origin) / direction, b = (half - origin) / direction;
            enter = MathF.Max(enter, MathF.Min(a, b));
            exit = MathF.Min(exit, MathF.Max(a, b));
            return enter <= exit;
        }
    }
}

namespace Unity.Physics.Systems
{
    /// <summary>
    /// The physics step: moves each body by its linear velocity over a fixed time step, then
    /// rebuilds the PhysicsWorldSingleton from the colliders where they now stand.
    /// </summary>
    public partial struct PhysicsSolveAndIntegrateGroup : ISystem
    {
        public const float TimeStep = 1f / 60f;
        Entity _singleton;

        public void OnCreate(ref SystemState state)
        {
            _singleton = state.EntityManager.CreateEntity();
            state.EntityManager.AddComponentData(_singleton, Build(state.EntityManager));
        }

        public void OnUpdate(ref SystemState state)
        {
            foreach (var (transform, velocity) in SystemAPI.Query<RefRW<LocalTransform>, RefRO<PhysicsVelocity>>())
                transform.ValueRW.Position += velocity.ValueRO.Linear * TimeStep;
            state.EntityManager.SetComponentData(_singleton, Build(state.EntityManager));
        }

        static PhysicsWorldSingleton Build(EntityManager manager)
        {
            NativeArray<Entity> entities = manager.CreateEntityQuery(typeof(PhysicsCollider), typeof(LocalTransform)).ToEntityArray(Allocator.TempJob);
            var bodies = new RigidBody[entities.Length];
            var boxes = new (float3, PhysicsCollider)[entities.Length];
            for (int i = 0; i < entities.Length; i++)
            {
                bodies[i] = new RigidBody { Entity = entities[i] };
                boxes[i] = (manager.GetComponentData<LocalTransform>(entities[i]).Position, manager.GetComponentData<PhysicsCollider>(entities[i]));
            }
            return new PhysicsWorldSingleton { PhysicsWorld = new PhysicsWorld { Bodies = bodies, CollisionWorld = new CollisionWorld { Boxes = boxes } } };
        }
    }
}

namespace Unity.Physics.Authoring
{
    /// <summary>A box shape; its collider belongs to the object's layer and collides with every layer.</summary>
    public class PhysicsShapeAuthoring : MonoBehaviour
    {
        public Vector3 Size = new Vector3(1, 1, 1);

        public class ShapeBaker : Baker<PhysicsShapeAuthoring>
        {
            public override void Bake(PhysicsShapeAuthoring authoring)
            {
                AddComponent(GetEntity(TransformUsageFlags.Dynamic), new PhysicsCollider
                {
                    Size = authoring.Size,
                    Filter = new CollisionFilter { BelongsTo = 1u << authoring.gameObject.layer, CollidesWith = ~0u },
                });
            }
        }
    }

    /// <summary>A dynamic body: the step moves it by its velocity.</summary>
    public class PhysicsBodyAuthoring : MonoBehaviour
    {
        public class BodyBaker : Baker<PhysicsBodyAuthoring>
        {
            public override void Bake(PhysicsBodyAuthoring authoring) => AddComponent<PhysicsVelocity>(GetEntity(TransformUsageFlags.Dynamic));
        }
    }
}
