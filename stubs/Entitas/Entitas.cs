// Stand-in for the Entitas entity framework (not served by NuGet), written from the game's calls:
// an Entity holds at most one component per index, a Pool makes and destroys entities, a Group
// gives the pool's entities that a Matcher accepts. It compiles into the game assembly, beside the
// game's generated code (GameComponentIds, Pools.game, the per-component Entity members).
using System.Collections.Generic;
using System.Linq;

namespace Entitas
{
    /// <summary>
    /// Entitas keeps one cached group per matcher and updates its members as components change.
    /// This stub keeps no groups, raises no component events and does not disable destroyed
    /// entities, so an entity still takes components after DestroyEntity.
    /// </summary>
    public interface IComponent { }

    public interface ISystem { }

    public interface IInitializeSystem : ISystem { void Initialize(); }

    public interface IExecuteSystem : ISystem { void Execute(); }

    public interface ICleanupSystem : ISystem { void Cleanup(); }

    public partial class Entity
    {
        readonly IComponent[] _components;
        readonly string[] _componentNames;

        public Entity(int totalComponents, string[] componentNames)
        {
            _components = new IComponent[totalComponents];
            _componentNames = componentNames;
        }

        public bool HasComponent(int index) { return _components[index] != null; }

        public IComponent GetComponent(int index)
        {
            if (!HasComponent(index))
                throw new EntitasException("Cannot get component '" + _componentNames[index] + "' from " + this + "!", "You should check if an entity has the component before getting it.");
            return _components[index];
        }

        public Entity AddComponent(int index, IComponent component)
        {
            if (HasComponent(index))
                throw new EntitasException("Cannot add component '" + _componentNames[index] + "' to " + this + "!", "You should check if an entity already has the component before adding it.");
            _components[index] = component;
            return this;
        }

        public Entity RemoveComponent(int index)
        {
            if (!HasComponent(index))
                throw new EntitasException("Cannot remove component '" + _componentNames[index] + "' from " + this + "!", "You should check if an entity has the component before removing it.");
            _components[index] = null;
            return this;
        }

        public void RemoveAllComponents()
        {
            for (int i = 0; i < _components.Length; i++) _components[i] = null;
        }
    }

    public class Pool
    {
        readonly int _totalComponents;
        readonly string[] _componentNames;
        readonly List<Entity> _entities = new List<Entity>();

        public Pool(int totalComponents, string[] componentNames)
        {
            _totalComponents = totalComponents;
            _componentNames = componentNames;
        }

        public Entity CreateEntity()
        {
            var entity = new Entity(_totalComponents, _componentNames);
            _entities.Add(entity);
            return entity;
        }

        public bool HasEntity(Entity entity) { return _entities.Contains(entity); }

        public void DestroyEntity(Entity entity)
        {
            if (!_entities.Remove(entity))
                throw new EntitasException("Cannot destroy " + entity + "!", "The entity does not exist in this pool.");
            entity.RemoveAllComponents();
        }

        /// <summary>
        /// Each call builds a new Group over the pool's live entity list, so two calls with the
        /// same matcher give different objects, where Entitas returns the same cached group.
        /// Membership is worked out again on every GetEntities call.
        /// </summary>
        public Group GetGroup(IMatcher matcher) { return new Group(_entities, matcher); }
    }

    public partial class Pools
    {
        static Pools _sharedInstance;

        public static Pools sharedInstance { get { return _sharedInstance ?? (_sharedInstance = new Pools()); } }
    }

    /// <summary>The pool's entities that the matcher accepts, at the time GetEntities is called.</summary>
    public class Group
    {
        readonly List<Entity> _entities;
        readonly IMatcher _matcher;

        public Group(List<Entity> entities, IMatcher matcher)
        {
            _entities = entities;
            _matcher = matcher;
        }

        public Entity[] GetEntities() { return _entities.Where(_matcher.Matches).ToArray(); }
    }

    public interface IMatcher { bool Matches(Entity entity); }

    public class Matcher : IMatcher
    {
        readonly int[] _allOfIndices;
        public string[] componentNames;

        Matcher(int[] allOfIndices) { _allOfIndices = allOfIndices; }

        public static IMatcher AllOf(params int[] indices) { return new Matcher(indices); }

        public bool Matches(Entity entity) { return _allOfIndices.All(entity.HasComponent); }
    }
}

namespace Entitas.Unity.VisualDebugging
{
    public static class GameObjectDestroyExtension
    {
        public static void DestroyGameObject(this UnityEngine.GameObject gameObject) { UnityEngine.Object.Destroy(gameObject); }
    }
}
