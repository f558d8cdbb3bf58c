/*
 * Counts the winter badges the player holds per tier in a three-slot array. It finds the highest
 * tier held and raises PropertyChanged when a badge is added or the array is replaced.
 */
using System;
using System.ComponentModel;
using Game.Scripts.Controllers.UI.Panels;
using JetBrains.Annotations;

namespace Game.Scripts.Data
{
    [Serializable]
    public class WinterBadgeData : INotifyPropertyChanged
    {
        /// <summary>
        /// One count per tier in bronze, silver, gold order; a state's integer value is the index.
        /// </summary>
        private int[] _winterBadges = new[] { 0, 0, 0}; // Array of badges => first index number of bronze badges

        //Bronze badges
        //Silver badges
        //Gold badges

        public int[] WinterBadges
        {
            get => _winterBadges;
            set
            {
                // Compares references, so editing the same array and assigning it back raises no
                // event.
                if (_winterBadges != value)
                {
                    _winterBadges = value;
                    OnPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// GetCurrentWinterBadge is a function that returns the current winter badge by the winter badge state.
        public WinterChestState GetCurrentWinterBadge()
        {
            // Returns the highest tier with a nonzero count. Example: {2, 0, 1} returns the tier
            // at index 2; all zeros returns None.
            var badge = WinterChestState.None;
            for (var i = 0; i < _winterBadges.Length; i++)
            {
                if (_winterBadges[i] > 0)
                    badge = (WinterChestState)i;
            }

            return badge;
        }

        public int GetWinterBadgeCount(WinterChestState state)
        {
            // None has no slot, so it is answered with 0 and never used as an index.
            return state == WinterChestState.None ? 0 : _winterBadges[(int)state];
        }

        public void SetWinterBadge(WinterChestState state)
        {
            // Changes the array in place and raises PropertyChanged by hand, because the setter's
            // reference check would not see this change.
            _winterBadges[(int)state]++;
            OnPropertyChanged();
        }
        
    }
}
