/*
 * Runs the mystery-box cooldown for one world. Initialize loads the claim time from DataProvider,
 * derives ReadyForClaim, starts a one-second System.Timers timer and writes the initial text.
 * Execute refreshes the countdown text while the shop view is open and switches the shop's claim
 * and countdown buttons. ClaimMisteryBox moves the claim time two hours ahead in UTC and persists
 * it. While a claim is pending, a pause listener rechecks the counter on resume, and Cleanup stops
 * and disposes the timer.
 */
using System;
using System.Timers;

using Entitas;

using BrataRen.CityMerge;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.UI.Views;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Services;
using BrataRen.Framework.SceneAttach;

using UnityEngine.UI;
using UnityEngine;

namespace Game.Scripts.Controllers
{
    public class GiftBoxReplenishController : IInitializeSystem, IExecuteSystem, ICleanupSystem
    {
        /// <summary>
        /// Hours, because it is passed to AddHours.
        /// </summary>
        private const int CoolDown = 2;

        private readonly GameDataContext _gameDataContext;
        private readonly WorldType _worldType;
        private DataProvider _dataProvider;
        private bool _isRunning;
        private bool _updateView;
        
        /// <summary>
        /// Initialize writes this directly, skipping the setter's listener handling; CheckCounter
        /// then sets it through the property.
        /// </summary>
        private bool _readyForClaim;

        private Timer _timer;
        private DateTime _claimTime;
        private ShopPanelView _shopPanelView;


        public GiftBoxReplenishController(GameDataContext gameDataContext, WorldType worldType)
        {
            _gameDataContext = gameDataContext;
            _worldType = worldType;
        }

        public bool ReadyForClaim
        {
            get { return _readyForClaim; }
            set
            {
                _readyForClaim = value;

                // Once claimable there is nothing to recheck on resume, so the listener is
                // dropped. Otherwise it is removed before being added again.
                if (_readyForClaim)
                {
                    SceneAttachment.RemovePauseListener(OnApplicationPause);
                }
                else
                {
                    SceneAttachment.RemovePauseListener(OnApplicationPause);
                    SceneAttachment.AddPauseListener(OnApplicationPause);
                }
            }
        }
        public long TimerMilliseconds
        {
            // Becomes negative once the claim time has passed.
            get { return (long)_claimTime.Subtract(DateTime.UtcNow).TotalMilliseconds; }
        }

        private void UpdateButtons()
        {
            // Nothing happens until OnViewOpened has supplied a view.
            if (_shopPanelView != null)
            {
                _shopPanelView.mysteryBoxButton.gameObject.SetActive(ReadyForClaim);
                _shopPanelView.mysteryBoxCountDownButton.gameObject.SetActive(!ReadyForClaim);
            }
        }




        public void Initialize()
        {
            _dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            _isRunning = true;
            _updateView = false;
            _readyForClaim = true;

            CheckCounter();
            InitTimer();
            UpdateText(true);
        }

        private void InitTimer()
        {
            _timer = new Timer(1000);
            _timer.Elapsed += OnTimerTick;
            _timer.Enabled = true;
            _timer.Start();
        }
        /// <summary>
        /// Passing false reuses the in-memory _claimTime, as the resume handler does. A stored
        /// value with a very early year, such as an unset DateTime (year 1), counts as ready.
        /// </summary>
        private void CheckCounter(bool getTimeFromDatabase = true)
        {
            if (getTimeFromDatabase)
            {
                _claimTime = _dataProvider.GetPlayerMysteryBoxTime(_worldType);
            }

            if (_claimTime.Subtract(DateTime.UtcNow).TotalSeconds <= 0 || _claimTime.Year < 2017)
            {
                ReadyForClaim = true;
            }
            else
            {
                ReadyForClaim = false;
            }
        }

        private void OnApplicationPause(bool pause)
        {
            if (!pause)
            {
                // On resume the cached claim time is compared with the current UTC time, which
                // covers the time spent paused.
                CheckCounter(false);
                UpdateText();
            }
        }

        /// <summary>
        /// System.Timers raises this on a thread-pool thread. It switches ReadyForClaim to true
        /// once the claim time passes, and does nothing after Close or Cleanup clears _isRunning.
        /// </summary>
        public void OnTimerTick(System.Object source, ElapsedEventArgs e)
        {
            if (_isRunning)
            {
                if (!ReadyForClaim)
                {
                    _claimTime.AddSeconds(-1);

                    if (_claimTime.Subtract(DateTime.UtcNow).TotalSeconds <= 0)
                    {
                        ReadyForClaim = true;
                    }
                }
            }
        }

        public void UpdateText(bool init = false)
        {
            // dont update UI if window is closed
            if (!_updateView && !init)
                return;

            string time = "FREE";
            if (!ReadyForClaim)
            {   
                // For example, 1 h 5 min 9 s remaining is shown as "01:05:09".
                var _time = _claimTime.Subtract(DateTime.UtcNow);
                time = string.Format("{0:00}:{1:00}:{2:00}", _time.Hours, _time.Minutes, _time.Seconds);
            }

            _gameDataContext.UpdateMisteryBoxReplenishTime(time);
        }

        public void Close()
        {
            _isRunning = false;
        }

        public void OnViewOpened(ShopPanelView shopPanelView)
        {
            _updateView = true;

            // Only the first view passed in is kept; later calls just turn on updates.
            if (_shopPanelView == null)
            {
                _shopPanelView = shopPanelView;
            }

            UpdateText();
        }

        public void OnViewClosed()
        {
            _updateView = false;
        }

        // increase timers and save to database
        public void ClaimMisteryBox()
        {
            // A claim at T makes the box claimable again at T+2 h UTC.
            _claimTime = DateTime.UtcNow.AddHours(CoolDown);
            _dataProvider.SetPlayerMysteryBoxTime(_claimTime, _worldType);
            _dataProvider.PersistPlayerData();
            ReadyForClaim = false;
        }


        public void Execute()
        {
            UpdateText();
            UpdateButtons();
        }

        public void Cleanup()
        {
            // Clearing the flag first makes any tick that is already in flight do nothing.
            _isRunning = false;
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
            }
        }
    }
}
