/*
 * Drives the bottom bar, which cannot be closed. It shows the crate that matches the active world,
 * shows the winter chest button only in the third world while the chest is not in its Gold state,
 * and points the player toward the progress bar. Start sets the first state and subscribes
 * OnWorldChange to the static world-change event, which OnDestroy removes. Taps on the progress
 * bar play a short scale tween and restart a five-second timer that Update uses to bring the
 * pointer back. The constructor stores the instance in a static field so UpdateStarterPackButton
 * can be called without a reference.
 */
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.DataBinding.Core;
using BrataRen.Framework.Services;
using BrataRen.Framework.UI;
using UnityEngine;
using UnityEngine.UI;

namespace BrataRen.CityMerge.UI.Views
{
    /// <summary>
    /// BottomPanelView.
    /// </summary>
    public class BottomPanelView : UIView
    {
        public GameObject cratePointer;
        public Button progressBarButton;
        public GameObject crate;
        public GameObject sunsetCrate;
        public GameObject winterCrate;
        public GameObject achievementButton;
        public Button winterChestButton;
        public GameObject StarterPackImages;

        /// <summary>
        /// Time the last tap tween finished. It starts at zero, so when maxCrates is false the
        /// pointer appears once five seconds of game time have passed.
        /// </summary>
        private float lastTapTime;

        public BottomPanelView()
        {
            IsClosable = false;
            // UpdateStarterPackButton reads this field, so a panel must be created before that
            // call, and the panel created last is the one it uses.
            _instance = this;
        }

        public void Start()
        {
            cratePointer.SetActive(false);
            this.progressBarButton.onClick.AddListener(OnClickForEffect);
            World.WorldChangeEventHandler += OnWorldChange;


            crate.SetActive(true);
            sunsetCrate.SetActive(false);
            winterCrate.SetActive(false);

            DataProvider dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            Game.Scripts.Data.WinterChestData data = dataProvider.GetSingleData<PlayerData>().WinterChestData;

            winterChestButton.gameObject.SetActive(World.ActiveWorld == WorldType.Third && 
                !(data.State == Game.Scripts.Controllers.UI.Panels.WinterChestState.Gold));
        }

        /// <summary>
        /// The static event lets go of a destroyed panel.
        /// </summary>
        private void OnDestroy()
        {
            World.WorldChangeEventHandler -= OnWorldChange;
        }

        private void OnWorldChange(WorldType oldtype)
        {
            crate.SetActive(World.ActiveWorld == WorldType.First);
            sunsetCrate.SetActive(World.ActiveWorld == WorldType.Second);
            winterCrate.SetActive(World.ActiveWorld == WorldType.Third);

            DataProvider dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            Game.Scripts.Data.WinterChestData data = dataProvider.GetSingleData<PlayerData>().WinterChestData;

            winterChestButton.gameObject.SetActive(World.ActiveWorld == WorldType.Third &&
                !(data.State == Game.Scripts.Controllers.UI.Panels.WinterChestState.Gold));

            achievementButton.SetActive(_lastAchievementButtonState);
        }

        private static BottomPanelView _instance;

        public static void UpdateStarterPackButton(int index)
        {
            Debug.Log("Index is null " + index);

            // Leaves exactly one child active. With index 2 and four children, only the third
            // child shows, and an index outside the range hides them all.
            for (int i = 0; i < _instance.StarterPackImages.transform.childCount; i++)      // sets the right starter pack active
            {
                Transform child = _instance.StarterPackImages.transform.GetChild(i);
                child.gameObject.SetActive(index == i);
            }
        }

        private void OnClickForEffect()
        {
            LeanTween.scale(progressBarButton.gameObject, new Vector3(1.1f, 1.1f, 1f), 0.1f).setEase(
                LeanTweenType.easeInOutBounce).setOnComplete((object obj) =>
                {
                    // Set when the tween ends, not at the tap: a tap at 10.0 sets 10.1, and Update
                    // shows the pointer again from 15.1.
                    lastTapTime = Time.time;
                    cratePointer.SetActive(false);

                    progressBarButton.gameObject.transform.localScale = Vector3.one;
                });
        }

        public void BindOnProgressClickedHandler(UnityEngine.Events.UnityAction onClick)
        {
            progressBarButton.onClick.AddListener(onClick);
        }

        private void Update()
        {
            if (ContextManager.Inst["gamedata"].GetValue<bool>("maxCrates") == false)
            {
                if (Time.time >= this.lastTapTime + 5f)
                {
                    cratePointer.SetActive(true);
                }
            }
        }

        bool _lastAchievementButtonState = false;
        public void UpdateLastAchievementButtonState(bool value)
        {
            _lastAchievementButtonState = value;
        }
    }
}
