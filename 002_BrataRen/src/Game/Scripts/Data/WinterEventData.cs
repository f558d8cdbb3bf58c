/*
 * Holds one winter event flag and raises PropertyChanged for listeners when the flag flips.
 */
using System.ComponentModel;
using JetBrains.Annotations;

namespace Game.Scripts.Data
{
    /// <summary>
    /// Saved state of the winter event; the setter notifies only when the value differs.
    /// </summary>
    public class WinterEventData : INotifyPropertyChanged
    {
        private bool _hasSeenStartPopup;

        public bool HasSeenStartPopup
        {
            get => _hasSeenStartPopup;
            set
            {
                if (_hasSeenStartPopup != value)
                {
                    _hasSeenStartPopup = value;
                    // No name is passed, so listeners get a null property name, which
                    // INotifyPropertyChanged treats as any property having changed.
                    OnPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            // With no subscribers, the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
