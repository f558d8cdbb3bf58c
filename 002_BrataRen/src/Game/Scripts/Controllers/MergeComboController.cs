/*
 * Counts merges that follow each other within Timeout seconds and plays a sound for each step.
 * OnMerge is the only member with an effect; Initialize, Execute and PersistComboPerks have empty
 * bodies. The first merge, or a merge after a longer gap, plays "buildingsMerged". Each further
 * quick merge plays a numbered combo sound, capped at the fifth.
 */
using System;
using Entitas;
using BrataRen.CityMerge.Audio;


namespace Game.Scripts.Controllers
{
    public class MergeComboController : IInitializeSystem, IExecuteSystem
    {
        private int _comboCount;
        /// <summary>
        /// Seconds, compared against TotalSeconds.
        /// </summary>
        private const int Timeout = 3;
        private const string MergeSoundTag = "mergeCombo";
        private long _lastMergeTime = -1;

        public void Initialize()
        {
        }

        public void Execute()
        {
        }

        /// <summary>
        /// The entities passed in are not read; only the timing of the calls matters.
        /// </summary>
        public void OnMerge(Entity dragged, Entity collided)
        {
            if(_lastMergeTime == -1)
            {
                _comboCount = 1;
                _lastMergeTime = DateTime.UtcNow.Ticks;

                AudioController.Inst.PlayEffect("buildingsMerged");
            }
            else
            {
                var now = DateTime.UtcNow;
                // IncreaseComboCount stamps the time again, so each quick merge opens a new window
                // measured from itself.
                if ((now - new DateTime(_lastMergeTime)).TotalSeconds <= Timeout)
                {
                    IncreaseComboCount();
                }
                else
                {
                    // A gap longer than Timeout ends the streak, and this merge starts a new one
                    // at count 1.
                    PersistComboPerks();
                    Reset();
                    _comboCount = 1;
                    _lastMergeTime = now.Ticks;

                    AudioController.Inst.PlayEffect("buildingsMerged");
                }
            }
        }

        private void Reset()
        {
            _comboCount = 0;
            _lastMergeTime = -1;
        }

        private void PersistComboPerks()
        {
        }

        public MergeComboController()
        {
        }

        private void IncreaseComboCount()
        {
            _comboCount += 1;
            _lastMergeTime = DateTime.UtcNow.Ticks;

            // Counts 2 to 5 play mergeCombo2 to mergeCombo5, and any count of 6 or more keeps
            // playing mergeCombo5.
            if (_comboCount < 6)
            {
                AudioController.Inst.PlayEffect(MergeSoundTag + _comboCount);
            }
            else
            {
                AudioController.Inst.PlayEffect(MergeSoundTag + 5);
            }
        }
    }
}
