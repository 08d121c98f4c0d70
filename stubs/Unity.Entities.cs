// Stand-in for Unity's Entities package (Unity.Entities): a small entity world in plain C#, with
// no source generators. It stores components and their enabled bits per entity, matches queries,
// runs systems, IJobEntity jobs, command buffers and bakers, and creates the game's systems in an
// order that honours [UpdateAfter].
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Unity.Collections;
using Unity.Jobs;
using Unity.Transforms;
using UnityEngine;

namespace Unity.Entities
{
    public readonly record struct Entity(int Index, int Version)
    {
        public override string ToString() => $"Entity({Index}:{Version})";
    }

    public interface IComponentData { }
    public interface IEnableableComponent { }
    public interface IJobEntity { }

    public interface ISystem
    {
        void OnCreate(ref SystemState state);
        void OnUpdate(ref SystemState state);
    }

    public class SimulationSystemGroup { }

    public enum TransformUsageFlags { None, Dynamic }

    [AttributeUsage(AttributeTargets.Struct, AllowMultiple = true)]
    public class UpdateAfterAttribute : Attribute
    {
        public UpdateAfterAttribute(Type systemType) => SystemType = systemType;
        public Type SystemType { get; }
    }

    public class UpdateInGroupAttribute : Attribute
    {
        /// <summary>
        /// The group type is dropped here: every system runs in one flat list in World.Update,
        /// ordered only by [UpdateAfter], whereas Unity runs each system inside the group that this
        /// attribute names.
        /// </summary>
        public UpdateInGroupAttribute(Type groupType) { }
    }

    /// <summary>On a job: these components must be present and enabled.</summary>
    [AttributeUsage(AttributeTargets.Struct, AllowMultiple = true)]
    public class WithAllAttribute : Attribute
    {
        public WithAllAttribute(params Type[] types) => Types = types;
        public Type[] Types { get; }
    }

    /// <summary>On a job: these components must be present, enabled or not.</summary>
    [AttributeUsage(AttributeTargets.Struct, AllowMultiple = true)]
    public class WithPresentAttribute : Attribute
    {
        public WithPresentAttribute(params Type[] types) => Types = types;
        public Type[] Types { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public class EntityIndexInQueryAttribute : Attribute { }

    internal class EntityData
    {
        public readonly Dictionary<Type, object> Components = new();
        readonly HashSet<Type> _disabled = new();

        public bool Has(Type type) => Components.ContainsKey(type);
        public bool Enabled(Type type) => Has(type) && !_disabled.Contains(type);

        public void SetEnabled(Type type, bool value)
        {
            // No presence check is made, so disabling a type the entity lacks is remembered and
            // takes effect once that component is added, where Unity requires the component to be
            // on the entity.
            if (value) _disabled.Remove(type);
            else _disabled.Add(type);
        }
    }

    public class World
    {
        public static World DefaultGameObjectInjectionWorld { get; set; }
        /// <summary>The world whose system is running; SystemAPI and jobs act on it.</summary>
        internal static World Running;

        internal readonly List<EntityData> Entities = new();
        readonly List<(ISystem System, SystemState State)> _systems = new();

        public World() => EntityManager = new EntityManager(this);

        public EntityManager EntityManager { get; }

        /// <summary>Entities where each of all is present and enabled and each of present is there.</summary>
        internal List<(Entity Entity, EntityData Data)> Match(IEnumerable<Type> all, IEnumerable<Type> present) =>
            Entities.Select((data, i) => (new Entity(i, 1), data))
                .Where(x => all.All(x.data.Enabled) && present.All(x.data.Has)).ToList();

        internal void AddSystem(ISystem system)
        {
            var state = new SystemState(this);
            Running = this;
            system.OnCreate(ref state);
            _systems.Add((system, state));
        }

        /// <summary>Runs each system whose required components all exist on some entity, enabled or not.</summary>
        public void Update()
        {
            foreach (var (system, state) in _systems)
            {
                if (!state.Required.All(type => Entities.Any(data => data.Has(type)))) continue;
                Running = this;
                SystemState s = state;
                system.OnUpdate(ref s);
            }
        }
    }

    public static class DefaultWorldInitialization
    {
        /// <summary>
        /// Unity's part: makes the default world with every system of the loaded assemblies built
        /// on this one, each after the systems that its [UpdateAfter] names.
        /// </summary>
        public static World Initialize()
        {
            var world = World.DefaultGameObjectInjectionWorld = new World();
            Assembly standIn = typeof(ISystem).Assembly;
            bool BuiltOnStandIn(Assembly a) => a == standIn || a.GetReferencedAssemblies().Any(r => r.Name == standIn.GetName().Name);
            List<Assembly> loaded = AppDomain.CurrentDomain.GetAssemblies().Where(BuiltOnStandIn).ToList();
            // A game assembly that nothing has touched yet is loaded through the assemblies using it.
            List<Type> types = loaded.SelectMany(a => a.GetReferencedAssemblies()).Select(Assembly.Load).Concat(loaded)
                .Distinct().Where(BuiltOnStandIn).SelectMany(a => a.GetTypes())
                .Where(t => t.IsValueType && typeof(ISystem).IsAssignableFrom(t))
                .OrderBy(t => t.FullName, StringComparer.Ordinal).ToList();
            while (types.Count > 0)
            {
                Type next = types.First(t => t.GetCustomAttributes<UpdateAfterAttribute>().All(a => !types.Contains(a.SystemType)));
                types.Remove(next);
                world.AddSystem((ISystem)Activator.CreateInstance(next));
            }
            return world;
        }
    }

    public class SystemState
    {
        internal readonly List<Type> Required = new();
        readonly World _world;

        internal SystemState(World world) => _world = world;

        public EntityManager EntityManager => _world.EntityManager;
        public JobHandle Dependency { get; set; }

        public void RequireForUpdate<T>() => Required.Add(typeof(T));

        /// <summary>
        /// isReadOnly is ignored here, so writes through a read-only lookup are stored, whereas
        /// Unity's safety checks reject them.
        /// </summary>
        public ComponentLookup<T> GetComponentLookup<T>(bool isReadOnly) where T : struct, IComponentData =>
            new ComponentLookup<T>(EntityManager);
    }

    public struct ComponentLookup<T> where T : struct, IComponentData
    {
        EntityManager _manager;

        internal ComponentLookup(EntityManager manager) => _manager = manager;

        public void Update(ref SystemState state) => _manager = state.EntityManager;

        public bool HasComponent(Entity entity) => _manager.HasComponent<T>(entity);

        public T this[Entity entity]
        {
            get => _manager.GetComponentData<T>(entity);
            set => _manager.SetComponentData(entity, value);
        }
    }

    public class EntityManager
    {
        readonly World _world;

        internal EntityManager(World world) => _world = world;

        /// <summary>
        /// Only Index is used: Version is ignored and entities are never destroyed, so
        /// default(Entity) reaches the first entity created, whereas in Unity default(Entity) is
        /// Entity.Null, which exists in no world.
        /// </summary>
        EntityData Data(Entity entity) => _world.Entities[entity.Index];

        /// <summary>Makes an entity with a default value of each component type given.</summary>
        public Entity CreateEntity(params Type[] types)
        {
            var data = new EntityData();
            foreach (Type type in types) data.Components[type] = Activator.CreateInstance(type);
            _world.Entities.Add(data);
            return new Entity(_world.Entities.Count - 1, 1);
        }

        public void AddComponentData<T>(Entity entity, T component) where T : struct, IComponentData =>
            Data(entity).Components[typeof(T)] = component;

        public void SetComponentData<T>(Entity entity, T component) where T : struct, IComponentData =>
            Unsafe.Unbox<T>(Data(entity).Components[typeof(T)]) = component;

        public T GetComponentData<T>(Entity entity) where T : struct, IComponentData =>
            (T)Data(entity).Components[typeof(T)];

        public bool HasComponent<T>(Entity entity) => Data(entity).Has(typeof(T));
        public bool IsComponentEnabled<T>(Entity entity) => Data(entity).Enabled(typeof(T));
        public void SetComponentEnabled<T>(Entity entity, bool value) => Data(entity).SetEnabled(typeof(T), value);

        public EntityQuery CreateEntityQuery(params Type[] types) => new EntityQuery(_world, types);
    }

    public class EntityQuery
    {
        readonly World _world;
        readonly Type[] _all;

        internal EntityQuery(World world, Type[] all)
        {
            _world = world;
            _all = all;
        }

        public NativeArray<Entity> ToEntityArray(Allocator allocator) =>
            new NativeArray<Entity>(_world.Match(_all, Type.EmptyTypes).Select(x => x.Entity).ToArray());

        public Entity GetSingletonEntity()
        {
            NativeArray<Entity> entities = ToEntityArray(Allocator.TempJob);
            if (entities.Length != 1)
                throw new InvalidOperationException($"{entities.Length} entities match {string.Join(", ", _all.Select(t => t.Name))}; a singleton needs exactly one");
            return entities[0];
        }

        public T GetSingleton<T>() where T : struct, IComponentData => _world.EntityManager.GetComponentData<T>(GetSingletonEntity());
    }

    public class EntityQueryBuilder
    {
        readonly List<Type> _all = new();

        public EntityQueryBuilder WithAll<T1, T2>()
        {
            _all.Add(typeof(T1));
            _all.Add(typeof(T2));
            return this;
        }

        public EntityQuery Build() => new EntityQuery(World.Running, _all.ToArray());
    }

    public readonly struct RefRO<T> where T : struct, IComponentData
    {
        readonly object _box;
        internal RefRO(EntityData data) => _box = data.Components[typeof(T)];
        public T ValueRO => (T)_box;
    }

    public readonly struct RefRW<T> where T : struct, IComponentData
    {
        readonly object _box;
        internal RefRW(EntityData data) => _box = data.Components[typeof(T)];
        /// <summary>A reference into the stored component, so writes through it are kept.</summary>
        public ref T ValueRW => ref Unsafe.Unbox<T>(_box);
    }

    public readonly struct EnabledRefRW<T> where T : struct, IEnableableComponent
    {
        readonly EntityData _data;
        internal EnabledRefRW(EntityData data) => _data = data;

        public bool ValueRW
        {
            get => _data.Enabled(typeof(T));
            set => _data.SetEnabled(typeof(T), value);
        }
    }

    /// <summary>A SystemAPI.Query over entities where each queried component is present and enabled.</summary>
    public class QueryEnumerable<T1, T2> : IEnumerable<(T1, T2)>
    {
        readonly World _world;
        readonly List<Type> _all = new() { ComponentOf(typeof(T1)), ComponentOf(typeof(T2)) };

        internal QueryEnumerable(World world) => _world = world;

        public QueryEnumerable<T1, T2> WithAll<T>()
        {
            _all.Add(typeof(T));
            return this;
        }

        public IEnumerator<(T1, T2)> GetEnumerator() =>
            _world.Match(_all, Type.EmptyTypes).Select(x => (Item<T1>(x.Data), Item<T2>(x.Data))).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>The component inside RefRO, RefRW or EnabledRefRW.</summary>
        static Type ComponentOf(Type wrapper) => wrapper.GetGenericArguments()[0];

        static T Item<T>(EntityData data) =>
            (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { data }, null);
    }

    public static class SystemAPI
    {
        static EntityManager Manager => World.Running.EntityManager;

        public static T GetSingleton<T>() where T : struct, IComponentData => Manager.CreateEntityQuery(typeof(T)).GetSingleton<T>();
        public static Entity GetSingletonEntity<T>() => Manager.CreateEntityQuery(typeof(T)).GetSingletonEntity();
        public static void SetComponent<T>(Entity entity, T component) where T : struct, IComponentData => Manager.SetComponentData(entity, component);

        public static IEnumerable<T1> Query<T1>() => Query<T1, T1>().Select(x => x.Item1);
        public static QueryEnumerable<T1, T2> Query<T1, T2>() => new QueryEnumerable<T1, T2>(World.Running);
        public static EntityQueryBuilder QueryBuilder() => new EntityQueryBuilder();
    }

    public static class JobEntityExtensions
    {
        /// <summary>
        /// Runs the job's Execute now for each entity whose Execute components and [WithAll] ones
        /// are present and enabled and whose [WithPresent] ones are present; ref components are
        /// written back.
        /// </summary>
        public static JobHandle ScheduleParallel<T>(this T job, JobHandle dependsOn) where T : struct, IJobEntity
        {
            MethodInfo execute = typeof(T).GetMethod("Execute");
            ParameterInfo[] parameters = execute.GetParameters();
            var present = typeof(T).GetCustomAttributes<WithPresentAttribute>().SelectMany(a => a.Types);
            var all = typeof(T).GetCustomAttributes<WithAllAttribute>().SelectMany(a => a.Types)
                .Concat(parameters.Where(p => p.ParameterType.IsByRef).Select(p => p.ParameterType.GetElementType()));
            int index = 0;
            foreach (var (entity, data) in World.Running.Match(all, present))
            {
                object[] args = parameters.Select(p => p.ParameterType == typeof(Entity) ? entity
                    : p.IsDefined(typeof(EntityIndexInQueryAttribute)) ? index
                    : data.Components[p.ParameterType.GetElementType()]).ToArray();
                execute.Invoke(job, args);
                foreach (ParameterInfo p in parameters.Where(p => p.ParameterType.IsByRef && !p.IsIn))
                    data.Components[p.ParameterType.GetElementType()] = args[p.Position];
                index++;
            }
            // The job has already run on this thread before this returns, so the handle passed in
            // is handed back as it is, whereas Unity returns a new handle for the scheduled job.
            return dependsOn;
        }
    }

    public class EntityCommandBuffer : IDisposable
    {
        readonly List<Action<EntityManager>> _commands = new();

        public EntityCommandBuffer(Allocator allocator) { }

        public void SetComponent<T>(Entity entity, T component) where T : struct, IComponentData =>
            _commands.Add(manager => manager.SetComponentData(entity, component));

        public void SetComponentEnabled<T>(Entity entity, bool value) =>
            _commands.Add(manager => manager.SetComponentEnabled<T>(entity, value));

        public ParallelWriter AsParallelWriter() => new ParallelWriter(this);

        /// <summary>Applies the recorded commands in the order they were recorded.</summary>
        public void Playback(EntityManager manager) => _commands.ForEach(command => command(manager));

        public void Dispose() => _commands.Clear();

        public struct ParallelWriter
        {
            readonly EntityCommandBuffer _buffer;
            internal ParallelWriter(EntityCommandBuffer buffer) => _buffer = buffer;

            /// <summary>
            /// sortKey is ignored: commands apply in recording order, which is the job's entity
            /// order because jobs run one entity after another, whereas Unity sorts parallel
            /// commands by sortKey at playback.
            /// </summary>
            public void SetComponentEnabled<T>(int sortKey, Entity entity, bool value) => _buffer.SetComponentEnabled<T>(entity, value);
        }
    }

    internal interface IBaker
    {
        TransformUsageFlags Bake(EntityManager manager, Entity entity, MonoBehaviour authoring);
    }

    public abstract class Baker<TAuthoring> : IBaker where TAuthoring : MonoBehaviour
    {
        EntityManager _manager;
        Entity _entity;
        TransformUsageFlags _flags;

        public abstract void Bake(TAuthoring authoring);

        TransformUsageFlags IBaker.Bake(EntityManager manager, Entity entity, MonoBehaviour authoring)
        {
            _manager = manager;
            _entity = entity;
            Bake((TAuthoring)authoring);
            return _flags;
        }

        public Entity GetEntity(TransformUsageFlags flags)
        {
            _flags |= flags;
            return _entity;
        }

        public void AddComponent<T>(Entity entity) where T : struct, IComponentData => _manager.AddComponentData(entity, new T());
        public void AddComponent<T>(Entity entity, T component) where T : struct, IComponentData => _manager.AddComponentData(entity, component);
    }

    public static class BakingUtility
    {
        /// <summary>
        /// Unity's baking: runs the Baker classes nested in each MonoBehaviour of the object into
        /// one entity, which gets a LocalTransform at the object's position unless every baker
        /// asked for None.
        /// </summary>
        public static Entity Bake(World world, GameObject gameObject)
        {
            Entity entity = world.EntityManager.CreateEntity();
            var flags = TransformUsageFlags.None;
            // Only bakers nested inside the authoring class and deriving directly from Baker of
            // that class are found, whereas Unity finds Baker classes anywhere in the loaded
            // assemblies.
            foreach (MonoBehaviour component in gameObject.Components)
                foreach (Type baker in component.GetType().GetNestedTypes())
                    if (baker.BaseType == typeof(Baker<>).MakeGenericType(component.GetType()))
                        flags |= ((IBaker)Activator.CreateInstance(baker)).Bake(world.EntityManager, entity, component);
            if (flags != TransformUsageFlags.None)
                world.EntityManager.AddComponentData(entity, new LocalTransform { Position = gameObject.transform.position });
            return entity;
        }
    }
}
