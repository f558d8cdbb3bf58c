using UnityEngine;

namespace BrataRen.CityMerge.Controls
{
    /// <summary>
    /// Base of a behaviour the scene holds once. Inst finds it on first use, so the derived class
    /// keeps its own Awake.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T inst;

        public static T Inst
        {
            get { return inst != null ? inst : (inst = FindObjectOfType<T>()); }
        }
    }
}
