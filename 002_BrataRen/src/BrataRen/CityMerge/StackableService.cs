using System;
using System.Collections;
using System.Collections.Generic;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using UnityEngine;
using WorldType = BrataRen.CityMerge.WorldArea.WorldType;

namespace BrataRen.CityMerge
{
/// <summary>
/// Services that updates the value of stackable off time and time that by stored to when ever the app is closed 
/// </summary>
public class StackableService : IProvider, IHasOPDependency<IDataStore>
{
    /// <summary>
    /// remainingTime is passed truncated to whole seconds.
    /// </summary>
    public delegate void StackableServiceHandler(int remainingTime, WorldType worldType);

    public event StackableServiceHandler OnTimeUpdate;

    /// <summary>
    /// Offline-production seconds per world, indexed by (int)WorldType. Only slots 0 and 2 are
    /// loaded from and saved to the store.
    /// </summary>
    public readonly float[] RemainingTime = new float[3];
    private Coroutine _timeCoroutine;
    private Coroutine _thirdWorldTimeCoroutine;
    private Action _showCallback;

    private IDataStore _database;

    public readonly bool[] EnableGoldProduction = new bool[3];

    public StackableService()
    {
        StartTimeTracking();
    }

    public void HandleTimeUpdate()
    {
        if (OnTimeUpdate != null)
        {            OnTimeUpdate((int)RemainingTime[(int)WorldType.First], WorldType.First);        }

        if (OnTimeUpdate != null)
        {            OnTimeUpdate((int)RemainingTime[(int)WorldType.Third], WorldType.Third);        }
    }

    private void StartTimeTracking()
    {
        //Handles the off time tracking
        int everySecond = 1;
        _timeCoroutine = SceneAttachment.AttachCoroutine(UnscaledUpdateLoop(HandleTimeUpdate, everySecond, WorldType.First));
        _thirdWorldTimeCoroutine = SceneAttachment.AttachCoroutine(UnscaledUpdateLoop(HandleTimeUpdate, everySecond, WorldType.Third));
    }

    /// <summary>
    /// Runs each frame on unscaled time, so a changed Time.timeScale does not slow the countdown.
    /// Once more than everySecond has accumulated, the whole accumulated span is subtracted, so
    /// time from long frames is not lost.
    /// </summary>
    private IEnumerator UnscaledUpdateLoop(Action update, int everySecond, WorldType worldType)
    {
        float timeElapsed = 0;

        //Handles the off time tracking with extra windows power saving mode
        while (true)
        {
            if (timeElapsed > everySecond)
            {
                if (RemainingTime[(int)worldType] > 0)
                {
                    EnableGoldProduction[(int)worldType] = true;
                    // The value can fall slightly below zero; the > 0 test on the next tick then
                    // treats it as used up.
                    RemainingTime[(int)worldType] -= timeElapsed;
                }
                else
                    EnableGoldProduction[(int)worldType] = false;
                timeElapsed = 0;

                // Fires the update for both worlds, so with two loops running, listeners hear each
                // world about twice per tick.
                update();
            }

            timeElapsed += Time.unscaledDeltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Add the stackable time to the normal time of gold production
    /// </summary>
    /// <param name="value"> The value of off time to be ADDED in seconds</param>
    public void AddStackableTime(float value, WorldType worldType)
    {
        // Capped at 28800 seconds (8 hours). For example, 28000 + 1200 gives 28800.
        RemainingTime[(int)worldType] = value + RemainingTime[(int)worldType];
        if (RemainingTime[(int)worldType] > 28800)
            RemainingTime[(int)worldType] = 28800;

        // Saves both worlds, not only the one that changed.
        SaveRemainingTime();
    }

    /// <summary>
    /// Save the time remaining for offline production to the data store
    /// </summary>
    public void SaveRemainingTime()
    {
        _database.SetFloat("remainingTime", RemainingTime[(int)WorldType.First], false);
        _database.SetFloat("remainingTimeWinter", RemainingTime[(int)WorldType.Third], false);
    }

    /// <summary>
    /// Store the data when we leave the app
    /// </summary>
    public void DecreaseOfflineRemainingTime(float time, WorldType worldType)
    {
        //We don't store the valye each frame! Only when windows close event is called.                    
        string remainingTimeKey = WorldType.First == worldType ? "remainingTime": "remainingTimeWinter";
        // Reads the stored value, not the in-memory one, so the elapsed offline time is taken from
        // the last saved amount. The result is clamped at zero. Any world other than First uses
        // the winter key.
        float currentRemainingTime = _database.GetFloat(remainingTimeKey, 0);

        float value = currentRemainingTime - time;
        if (value < 0) value = 0;

        RemainingTime[(int)worldType] = value;
        _database.SetFloat(remainingTimeKey, value, false);
    }

    public void KillCoroutine()
    {
        if (_timeCoroutine != null)
        {
            SceneAttachment.KillCoroutine(_timeCoroutine);
            _timeCoroutine = null;
        }
        if (_thirdWorldTimeCoroutine != null)
        {
            SceneAttachment.KillCoroutine(_thirdWorldTimeCoroutine);
            _thirdWorldTimeCoroutine = null;
        }
    }

    public void Awake()
    {
    }

    public void Destroy()
    {
    }

    public void Start()
    {
    }

    /// <summary>
    /// Must run before any save, add or decrease call, because _database stays null until then.
    /// Production starts enabled only for a world that has time left.
    /// </summary>
    public void RegisterProvider(IDataStore provider)
    {
        _database = provider;

        RemainingTime[(int)WorldType.First] = _database.GetFloat("remainingTime", 0);
        RemainingTime[(int)WorldType.Third] = _database.GetFloat("remainingTimeWinter", 0);
        EnableGoldProduction[(int)WorldType.First] = RemainingTime[(int)WorldType.First] > 0;
        EnableGoldProduction[(int)WorldType.Third] = RemainingTime[(int)WorldType.Third] > 0;
    }
}
}
