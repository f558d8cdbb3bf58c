/*
 * Loading-scene behaviour: Start runs a coroutine that waits one second, hides the loading root,
 * loads the scene at build index 1 and initializes the version manager.
 */
using System.Collections;
using System.Collections.Generic;
using BrataRen.CityMerge.Data;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BrataRen.CityMerge
{
    public class Loader : MonoBehaviour
    {
        public static bool isSRDebuggerInited;

        public GameObject loadingSceneRoot;
        public VersionManager version = new VersionManager();
        public Scene targetScene;

        void Start()
        {
            StartCoroutine(Wait());
        }

        private void SetupVersionNumber()
        {
            version.Init();
        }

        IEnumerator Wait() {
            yield return new WaitForSeconds (1.0f);
            loadingSceneRoot.SetActive(false);
            // LoadScene finishes on the next frame, so SetupVersionNumber runs before the new
            // scene is active.
            SceneManager.LoadScene(1);
            SetupVersionNumber();
        }
    }
}
