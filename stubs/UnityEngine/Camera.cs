// Stand-in for the Unity engine: Camera (orthographic, centred on its position, over the screen of
// StandIn.Device), Ray, and Physics as a plain 2D hit test: a ray from the camera goes along +z and
// hits the BoxColliders of active objects on the layers of the mask whose x/y extent holds its origin,
// nearest first. LayerMask knows Unity's built-in layers and the ones the game's code names.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                    if (camera.gameObject.tag == "MainCamera") return camera;
                return null;
            }
        }

        /// <summary>Screen pixels to world units: the screen's height spans twice orthographicSize; z is the distance from the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unit = 2f * orthographicSize / Device.ScreenSize.y;
            Vector3 centre = transform.position;
            return new Vector3(centre.x + (position.x - Device.ScreenSize.x / 2) * unit,
                centre.y + (position.y - Device.ScreenSize.y / 2) * unit, centre.z + position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), Vector3.forward);
        }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }

        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
    }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider?.transform; } }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            Vector3 o = ray.origin;
            foreach (GameObject go in Player.Objects)
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                Vector3 scale = Vector3.one;
                for (Transform t = go.transform; t != null; t = t.parent)
                    scale = new Vector3(scale.x * t.localScale.x, scale.y * t.localScale.y, scale.z * t.localScale.z);
                foreach (BoxCollider box in go.GetComponents<BoxCollider>())
                {
                    Vector3 c = go.transform.position + new Vector3(box.center.x * scale.x, box.center.y * scale.y, box.center.z * scale.z);
                    Vector3 half = new Vector3(Math.Abs(box.size.x * scale.x), Math.Abs(box.size.y * scale.y), Math.Abs(box.size.z * scale.z)) / 2;
                    if (Math.Abs(o.x - c.x) > half.x || Math.Abs(o.y - c.y) > half.y || c.z + half.z < o.z) continue;
                    float distance = Math.Max(0f, c.z - half.z - o.z);
                    if (distance <= maxDistance)
                        hits.Add(new RaycastHit { collider = box, point = new Vector3(o.x, o.y, o.z + distance), distance = distance });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
    }

    public struct LayerMask
    {
        private static readonly string[] names =
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            "Terrain", "Buildings", "DragLayer", "Crate",
        };

        /// <summary>The layer's index, or -1 for a name no layer has.</summary>
        public static int NameToLayer(string layerName) { return layerName == null ? -1 : Array.IndexOf(names, layerName); }
    }
}
