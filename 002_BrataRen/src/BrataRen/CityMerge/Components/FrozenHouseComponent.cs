/*
 * Tracks a building's freeze cycle as three DateTime tick values and derives its progress and
 * phase from the current local time on every read. No phase is stored, and a zero CoolDownTime
 * means there is no cycle.
 */
using Entitas;
using System;
using BrataRen.CityMerge.Controllers;
using BrataRen.Framework.Services;
using UnityEngine;

namespace BrataRen.CityMerge.Components
{
    public enum FrozenHouseState
    {
        None,
        CoolDown,
        Freezing,
        Frozen
    }

    [Game]
    public class FrozenHouseComponent : IComponent
    {
        /// <summary>
        /// This is the fraction of the begin-to-end span that has elapsed, clamped to 0..1. For
        /// example, begin T, end T+100 s and now T+25 s give 0.25. The result is 0 if either time
        /// is unset.
        /// </summary>
        public float Process { 
            get { 
                if (BeginTime != 0 && EndTime != 0)
                {
                    DateTime beginTime = new DateTime(BeginTime);
                    DateTime endTime = new DateTime(EndTime);
                    double timeDiff = DateTime.Now.Subtract(beginTime).TotalSeconds;
                    double totalTime = endTime.Subtract(beginTime).TotalSeconds;

                    return Mathf.Clamp((float)timeDiff / (float)totalTime, 0f, 1f);
                }
                return 0;
            } 
        }

        /// <summary>
        /// The checks run in order: no cooldown time gives None, and the time between the cooldown
        /// time and BeginTime gives CoolDown. After that, progress between 0 and 1 gives Freezing
        /// and progress of 1 gives Frozen. Anything else, such as the time before the cooldown,
        /// gives None.
        /// </summary>
        public FrozenHouseState State { 
            get {
                float process = Process;
                TimeSpan coolDownDateDiff = DateTime.Now - new DateTime(CoolDownTime);
                if (CoolDownTime == 0)
                {
                    return FrozenHouseState.None;
                }
                
                if (coolDownDateDiff.TotalMilliseconds >= 0 && DateTime.Now < new DateTime(BeginTime))
                {
                    return FrozenHouseState.CoolDown;
                }
                
                if(process > 0f && process < 1f)
                {
                    return FrozenHouseState.Freezing;
                }

                if (process >= 1f)
                {
                    return FrozenHouseState.Frozen;
                }
                return FrozenHouseState.None;
            } }

        public long CoolDownTime;
        public long BeginTime;
        public long EndTime;
    }
}
