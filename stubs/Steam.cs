// Stand-in for Steamworks.NET (SteamUserStats, SteamFriends, SteamUtils and the SteamManager script
// it ships). Steam is a service and is not rebuilt: achievements live in memory, calls are logged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint id) { m_AppId = id; }
        public override string ToString() => m_AppId.ToString();
    }

    public enum EOverlayToStoreFlag { k_EOverlayToStoreFlag_AddToCartAndShow = 2 }

    public static class SteamUserStats
    {
        static readonly HashSet<string> local = new HashSet<string>(), stored = new HashSet<string>();

        /// <summary>
        /// Always returns true for any name; Steam returns false for a name the app does not define
        /// or before its stats are received.
        /// </summary>
        public static bool SetAchievement(string name)
        {
            local.Add(name);
            Debug.Log($"SteamUserStats.SetAchievement: {name}");
            return true;
        }

        public static bool StoreStats()
        {
            stored.Clear();
            stored.UnionWith(local);
            Debug.Log($"SteamUserStats.StoreStats: stored [{string.Join(", ", stored.OrderBy(a => a))}]");
            return true;
        }

        public static bool ResetAllStats(bool achievementsToo)
        {
            if (achievementsToo) local.Clear();
            Debug.Log($"SteamUserStats.ResetAllStats: achievements too {achievementsToo}");
            return true;
        }
    }

    public static class SteamFriends
    {
        public static void ActivateGameOverlayToStore(AppId_t app, EOverlayToStoreFlag flag) =>
            Debug.Log($"SteamFriends.ActivateGameOverlayToStore: app {app} {flag}");
    }

    public static class SteamUtils
    {
        /// <summary>Reads steam_appid.txt beside the program; 0 without one.</summary>
        public static AppId_t GetAppID()
        {
            string file = Path.Combine(AppContext.BaseDirectory, "steam_appid.txt");
            uint id = File.Exists(file) && uint.TryParse(File.ReadAllText(file).Trim(), out var v) ? v : 0;
            return new AppId_t(id);
        }
    }
}

/// <summary>The SteamManager script: Initialized while one is awake in the scene.</summary>
public class SteamManager : MonoBehaviour
{
    static SteamManager instance;
    public static bool Initialized => instance != null;

    void Awake()
    {
        instance = this;
        Debug.Log("SteamManager: Steam API initialized");
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }
}
