// What each build index holds, as the Unity scenes would: scene 0 is the Loader, scene 1 the game.
using BrataRen.CityMerge;
using UnityEngine;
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

        private static void BuildGame()
        {
            new GameObject("Game");
        }
    }
}
