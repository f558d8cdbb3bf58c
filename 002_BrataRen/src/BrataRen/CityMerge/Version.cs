/*
 * Keeps a JSON log, in "version.log" under persistentDataPath, of every app version seen on the
 * device and the UTC time each was first recorded. VersionManager.Init must run first: it loads or
 * creates the file, adds APP_VERSION when missing, saves, and prints every entry. HasVersion and
 * HasVersionLess then compare logged entries as System.Version values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using UnityEngine;

namespace BrataRen.CityMerge
{
public class Version
{
    public Version() { }

    public string version { get; set; }
    public DateTime dateInstalled { get; set; }
}

public class VersionLog
{
    public List<Version> appVersions = new List<Version>();
}

public class VersionManager
{
    public static string APP_VERSION = "2.7.2";

    private VersionLog versionLog;

    public VersionManager() { }

    public void Init()
    {
        LoadVersionLog();
        UpdateVersionLog();
        OutputVersionLog();
    }

    private void LoadVersionLog()
    {
        string filePath = Path.Combine(Application.persistentDataPath, "version.log");
        // When the file is missing, an empty log is written first. The read below then always
        // finds a file.
        if(!File.Exists(filePath))
        {
            versionLog = new VersionLog();
            SaveVersionLog();
        }

        using (StreamReader fileReader = new StreamReader(filePath, Encoding.UTF8))
        {
            string json = fileReader.ReadToEnd();
            versionLog = JsonConvert.DeserializeObject<VersionLog>(json);
        }
    }

    private void UpdateVersionLog()
    {
        // The log is saved on every Init, even when nothing was added.
        if(!HasVersion(APP_VERSION))
        {
            AddToVersionLog(APP_VERSION);
        }

        SaveVersionLog();
    }

    private void SaveVersionLog()
    {
        string filePath = Path.Combine(Application.persistentDataPath, "version.log");
        // Dates are written in ISO 8601 form so they read back as DateTime.
        string json = JsonConvert.SerializeObject(versionLog, new IsoDateTimeConverter());
        using (StreamWriter outputFile = new StreamWriter(filePath))
        {
            outputFile.Write(json);
        }
    }

    private void AddToVersionLog(string version)
    {
        versionLog.appVersions.Add(new Version() { version = version, dateInstalled = DateTime.UtcNow });
    }

    /// <summary>
    /// True when any logged version is lower. For example, a log holding 2.6.0 and 2.7.2 returns
    /// true for "2.7.2" because 2.6.0 &lt; 2.7.2. A string that System.Version cannot parse throws.
    /// </summary>
    public bool HasVersionLess(string version)
    {
        var currVersion = new System.Version(version);
        foreach(Version ver in versionLog.appVersions)
        {
            var currAppVersion = new System.Version(ver.version);
            if(currAppVersion.CompareTo(currVersion) < 0)
            {
                return true;
            }
        }

        return false;
    }

    public bool HasVersion(string currAppVersion)
    {
        // Matches by parsed value rather than by string.
        var currVersion = new System.Version(currAppVersion);
        foreach (Version ver in versionLog.appVersions)
        {
            var appVer = new System.Version(ver.version);
            if (currVersion.CompareTo(appVer) == 0)
            {
                return true;
            }
        }

        return false;
    }

    private void OutputVersionLog()
    {
        foreach (Version ver in versionLog.appVersions)
        {
            Debug.Log(string.Format("Has installed App version: {0} on date {1}", ver.version, ver.dateInstalled.ToString()));
        }
    }
}
}
