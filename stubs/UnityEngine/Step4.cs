// Stand-in for the Unity engine: the engine types the game's entity components and data files use.
namespace UnityEngine
{
    /// <summary>Animation is not drawn here: an Animator only takes its triggers.</summary>
    public class Animator : Behaviour { }

    /// <summary>Drawing is a no-op: a Material is a blank asset.</summary>
    public class Material : Object { }
}

namespace UnityEngine
{
    /// <summary>A rectangle as data files give it: position and size.</summary>
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Vector2 size { get { return new Vector2(width, height); } }
    }
}
