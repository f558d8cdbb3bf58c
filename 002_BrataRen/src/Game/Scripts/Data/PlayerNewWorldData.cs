/*
 * Stores one world's saved progress: currency, prestige bonus, experience, buildings, progression
 * path, timers and flags. Each setter raises PropertyChanged only when the value differs. Exact
 * comparison is used for ints, longs, bools and strings, and the PlayerData.Tolerance margin for
 * the two doubles.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BrataRen.CityMerge.Data;
using JetBrains.Annotations;

namespace Game.Scripts.Data
{
    /// <summary>
    /// Per-world saved progress; each setter raises PropertyChanged with a null name, meaning "some
    /// property changed", after the field is written.
    /// </summary>
    [Serializable]
    public sealed class PlayerNewWorldData : INotifyPropertyChanged
    {
        private double _currency;
        /// <summary>
        /// Both bonuses start at 1, the neutral multiplier; the float literal is widened to double.
        /// </summary>
        private double _prestigeBonus = 1f;
        private double _oldPrestigeBonus = 1f;
        private int _exp;
        private string _progressionPath;
        private long _mysteryBoxTime;
        private int _rewardedState;
        private long _rewardedVideoTime;
        private bool _hasRated;
        private bool _hasTownSwitchBonus;
        private int _prestigeState;
        public double Currency
        {
            get => _currency;
            set
            {
                // The difference must exceed PlayerData.Tolerance; a smaller change raises no
                // event.
                if (Math.Abs(_currency - value) > PlayerData.Tolerance)
                {
                    // Written before listeners run, so reading Currency inside a handler returns
                    // the new value.
                    _currency = value;
                    OnPropertyChanged();
                }

                // Runs on every set, so a change within tolerance is still stored, only silently.
                _currency = value;
            }
        }

        public double PrestigeBonus
        {
            get => _prestigeBonus;
            set
            {
                if (Math.Abs(_prestigeBonus - value) > PlayerData.Tolerance)
                {
                    // The previous bonus is kept only on a change beyond tolerance; a tiny change
                    // overwrites _prestigeBonus and leaves the old value where it was.
                    _oldPrestigeBonus = _prestigeBonus;
                    _prestigeBonus = value;
                    OnPropertyChanged();
                }

                _prestigeBonus = value;
            }
        }

        /// <summary>
        /// A plain setter that raises no PropertyChanged.
        /// </summary>
        public double OldPrestigeBonus
        {
            get => _oldPrestigeBonus;
            set => _oldPrestigeBonus = value;
        }

        public int Exp
        {
            get => _exp;
            set
            {
                if (_exp != value)
                {
                    _exp = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// An auto-property with no notification: neither replacing the list nor editing it raises
        /// PropertyChanged.
        /// </summary>
        public List<PlayerBuilding> Buildings { get; set; }


        public string ProgressionPath
        {
            get => _progressionPath;
            set
            {
                // Strings compare by value, so assigning an equal string raises no event.
                if (_progressionPath != value)
                {
                    _progressionPath = value;
                    OnPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public long MysteryBoxTime
        {
            get => _mysteryBoxTime;
            set
            {
                if (_mysteryBoxTime != value)
                {
                    _mysteryBoxTime = value;
                    OnPropertyChanged();
                }
            }
        }

        public int RewardedState
        {
            get => _rewardedState;
            set
            {
                if (_rewardedState != value)
                {
                    _rewardedState = value;
                    OnPropertyChanged();
                }
            }
        }

        public long RewardedVideoTime
        {
            get => _rewardedVideoTime;
            set
            {
                if (_rewardedVideoTime != value)
                {
                    _rewardedVideoTime = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool HasRated
        {
            get => _hasRated;
            set
            {
                if (_hasRated != value)
                {
                    _hasRated = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool HasTownSwitchBonus
        {
            get => _hasTownSwitchBonus;
            set
            {
                if (_hasTownSwitchBonus != value)
                {
                    _hasTownSwitchBonus = value;
                    OnPropertyChanged();
                }
            }
        }

        public int PrestigeState
        {
            get => _prestigeState;
            set
            {
                if (_prestigeState != value)
                {
                    _prestigeState = value;
                    OnPropertyChanged();
                }
            }
        }

        private void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
