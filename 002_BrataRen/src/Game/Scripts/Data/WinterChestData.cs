using System;
using System.Collections.Generic;
using System.ComponentModel;
using Game.Scripts.Controllers.UI.Panels;
using BrataRen.CityMerge.WorldArea;
using JetBrains.Annotations;

namespace Game.Scripts.Data
{
    [Serializable]
    public class WinterChestClaimData
    {
        /// <summary>
        /// One ClaimState per world, indexed by WorldType.
        /// </summary>
        public List<ClaimState> Claim;
    }

    [Serializable]
    public class WinterChestData : INotifyPropertyChanged
    {
        private WinterChestState _state = WinterChestState.None;

        /// <summary>
        /// Outer index is the chest tier, inner index the world; Init must run before any claim
        /// call or it is null.
        /// </summary>
        public List<WinterChestClaimData> HasClaimed { get; set; }

        public WinterChestState State
        {
            get => _state;
            set
            {
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged();
                }
            }
        }

        // Specifies the number of chests collected to make our lives easier
        public int Count { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Claim is a function that sets a winter chest reward as claimed.
        /// </summary>
        /// <param name="state">The state of winter chest to claim.</param>
        /// <param name="worldType">Player current world</param>
        public void Claim(WinterChestState state, WorldType worldType)
        {
            SetClaim(state, worldType, ClaimState.Claimed);
        }

        /// <summary>
        /// SetClaim is a function that changes the claim state of a winter chest reward.
        /// </summary>
        /// <param name="state">The state of winter chest to claim.</param>
        /// <param name="worldType">Player current world</param>
        /// <param name="claimState">Claim state of the winter chest.</param>
        public void SetClaim(WinterChestState state, WorldType worldType, ClaimState claimState)
        {
            HasClaimed[(int)state].Claim[(int)worldType] = claimState;
            OnPropertyChanged();
        }

        /// <param name="worldType">Player current world</param>
        /// <returns>The state of the ready to claim winter chest or None if all chests are claimed or locked.</returns>
        public WinterChestState GetChestState(WorldType worldType)
        {
            // Returns the lowest-tier chest that is ready but unclaimed in that world.
            for (int i = 0; i < HasClaimed.Count; i++)
            {
                var chestState = HasClaimed[i].Claim[(int)worldType];
                //If the current chest is unlocked and is not claimed yet, we return that chest state as this is the next chest to show.
                if (chestState == ClaimState.Ready)
                {
                    return (WinterChestState)i;
                }
            }

            return WinterChestState.None;
        }

        /// <summary>
        /// Returns the highest-tier chest already claimed in that world, or None.
        /// </summary>
        public WinterChestState GetLastClaimedChestState(WorldType worldType)
        {
            var visibleChest = WinterChestState.None;
            for (int i = 0; i < HasClaimed.Count; i++)
            {
                var chestClaimState = HasClaimed[i].Claim[(int)worldType];
                if (chestClaimState == ClaimState.Claimed)
                {
                    visibleChest = (WinterChestState)i;
                }
            }

            return visibleChest;
        }

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Init()
        {
            HasClaimed = new List<WinterChestClaimData>();
            // Three chests by three worlds, all starting at ClaimState.None.
            for (int i = 0; i < 3; i++) // we have 3 chests
            {
                WinterChestClaimData winterChestClaimData = new WinterChestClaimData();
                HasClaimed.Add(winterChestClaimData);
                winterChestClaimData.Claim = new List<ClaimState>();
                for (int j = 0; j < 3; j++)
                {
                    winterChestClaimData.Claim.Add(ClaimState.None);
                }
            }

            // Set on the field, so resetting does not raise PropertyChanged.
            _state = WinterChestState.None;
        }
    }
}
