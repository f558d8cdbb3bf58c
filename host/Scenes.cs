// What each build index holds, as the Unity scenes would: scene 0 is the Loader, scene 1 the game.
using BrataRen.CityMerge;
using BrataRen.CityMerge.Controls;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace CityMerge.Host
{
    public static class Scenes
    {
        public static void Register()
        {
            Player.RegisterScene(0, BuildLoader);
            Player.RegisterScene(1, BuildGame);
        }

        private static void BuildLoader()
        {
            var root = new GameObject("Loader");
            root.SetActive(false);
            var loader = root.AddComponent<Loader>();
            loader.loadingSceneRoot = new GameObject("LoadingSceneRoot");
            loader.loadingSceneRoot.transform.SetParent(root.transform);
            root.SetActive(true);
        }

        /// <summary>
        /// The objects the game's behaviours look for: the three cameras by tag, the terrain the
        /// pointer is cast onto, the event system, the input manager and Main.
        /// </summary>
        private static void BuildGame()
        {
            AddCamera("Main Camera", "MainCamera");
            AddCamera("Drag Camera", "DragCamera");
            AddCamera("UI Camera", "UICamera");
            var terrain = new GameObject("Terrain");
            terrain.layer = LayerMask.NameToLayer("Terrain");
            terrain.AddComponent<BoxCollider>().size = new Vector3(1000, 1000, 1);
            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("InputManager").AddComponent<InputManager>();
            new GameObject("Main").AddComponent<Main>();
        }

        private static void AddCamera(string name, string tag)
        {
            var go = new GameObject(name) { tag = tag };
            go.transform.position = new Vector3(0, 0, -10);
            go.AddComponent<Camera>();
        }
    }
}
