/*
 * Serializable settings record for grid layout, camera, crate spawning and ad cool-downs. CrateVO
 * loads it from "Data/gameConfig" through DataProvider and reads crateShakeWaitTime from it.
 */
using System;
using UnityEngine;

namespace BrataRen.CityMerge
{
    [Serializable]
    public class GameConfig
    {
        public string appVersion;
        public CityIntVector2 gridSize;
        public CityVector2 gridStartPos;
        public string cellPrefabPath;
        public float cellSpacingFactor;
        public float cameraZoomOutTime;
        public float experienceTrailTime;
        public float maxOfflineTime;
        public int showDropIncreaseLevel;
        public string [] layerPriority;
        public float crateSpawnTime;
        public float fasterCratesTime;
        public int maxCrates;
        public bool spawnSpecialBuildings;
        public float crateShakeWaitTime;
        public float expFXTime;
        public float interstitialCoolDownTime;
        public float interstitialCoolDownTime2;
    }
}
