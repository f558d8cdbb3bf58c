/*
 * Holds the player's starter pack state: whether it is shown, its state, end time and loop count.
 * Each property setter raises PropertyChanged only on a real change.
 */
using System.ComponentModel;
using Game.Scripts.Controllers;
using JetBrains.Annotations;

namespace Game.Scripts.Data
{
    /// <summary>
    /// A data object containing player data for Starter Pack.
    /// </summary>
    public class StarterPackData : INotifyPropertyChanged
    {
        private bool _isShowStarterPack;
        
        /// <summary>
        /// The last time Starter Pack is shown - from remote config + current time.
        /// Only needed for Adding time left for the intro Starter Pack
        /// </summary>
        private long _lastChanceShowTime;
        
        /// <summary>
        /// Starts at None, the same value Restart returns it to.
        /// </summary>
        private StarterPackState _state = StarterPackState.None;
        
        private long _endTime;

        private int _loopCount;

        public StarterPackData()
        {
        }

        public bool IsShowStarterPack
        {
            get => _isShowStarterPack;
            set
            {
                if (_isShowStarterPack != value)
                {
                    _isShowStarterPack = value;
                    OnPropertyChanged();
                }
            }
        }

        public StarterPackState State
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

        public long EndTime
        {
            get => _endTime;
            set
            {
                if (_endTime != value)
                {
                    _endTime = value;
                    OnPropertyChanged();
                }
            }
        }

        public int LoopCount
        {
            get => _loopCount;
            set
            {
                if (_loopCount != value)
                {
                    _loopCount = value;
                    OnPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Writes the fields directly and skips the setters, so listeners get no PropertyChanged
        /// for the reset. It also clears _lastChanceShowTime, which no property here exposes.
        /// </summary>
        public void Restart()
        {
            _isShowStarterPack = false;
            _lastChanceShowTime = 0;
            _state = StarterPackState.None;
            _endTime = 0;
            _loopCount = 0;
        }

        /// <summary>
        /// Protected virtual, so a subclass can hook every notification; the attribute is a
        /// JetBrains annotation used only by the IDE.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
