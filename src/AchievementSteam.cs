/*
 * Unlocks Steam achievements and resets Steam stats through the Steamworks.NET SteamUserStats API.
 * Each public method does one fixed job. It checks SteamManager.Initialized, then either marks one
 * achievement by its literal API name or wipes all stats and achievements, and in both cases calls
 * StoreStats to send the change. The component keeps no state of its own, so the methods can be
 * called in any order and any number of times. When Steam is not initialized, a call returns
 * without doing anything, and nothing is queued for later.
 */
using UnityEngine;
using Steamworks;

/// <summary>
/// Every method is public, void and takes no parameters, so other scripts can call it directly and
/// Unity events can target it from the inspector.
/// </summary>
public class AchievementSteam : MonoBehaviour
{
    /// <summary>
    /// Sets the achievement whose API name is the literal below. The string is passed to Steam
    /// unchanged, so it must match an achievement name defined for the app on Steam before the
    /// unlock has any effect.
    /// </summary>
    public void AchieveCommon()
    {
        // SteamUserStats calls need the Steam API to be running. This guard turns the method into
        // a silent no-op otherwise, so an unlock requested while Steam is down is dropped, not
        // retried.
        if (SteamManager.Initialized)
        {
            // SetAchievement changes only the locally cached stats, and its bool result is not
            // read here.
            SteamUserStats.SetAchievement("XXX");
            // StoreStats sends the cached change to the Steam servers. It stays after
            // SetAchievement in the same guarded block so the unlock does not sit local until some
            // later store.
            SteamUserStats.StoreStats();
        }
    }
    /// <summary>
    /// Clears stats for the current user. Passing true also clears every achievement, so afterwards
    /// each Achieve method can unlock its achievement again.
    /// </summary>
    public void ResetAllAchievements()
    {
        if (SteamManager.Initialized)
        {
            // The true argument is what pulls achievements into the reset; with false only stats
            // would be cleared.
            SteamUserStats.ResetAllStats(true);
            // Uploads the reset so the servers match the cleared local state, in the same way the
            // unlocks are stored.
            SteamUserStats.StoreStats();
        }
    }
    /// <summary>
    /// Each remaining method repeats the AchieveCommon pattern for one achievement. The number in
    /// the method name equals the number in its API string, so Achieve001 sends "Achieve001".
    /// </summary>
    public void Achieve001()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve001");
            SteamUserStats.StoreStats();
        }
    }
    /// <summary>
    /// Achieve101 through Achieve107 make up the 100-series. Nothing here tracks what is already
    /// unlocked, so calling one again sends the same request to Steam.
    /// </summary>
    public void Achieve101()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve101");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve102()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve102");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve103()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve103");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve104()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve104");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve105()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve105");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve106()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve106");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve107()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve107");
            SteamUserStats.StoreStats();
        }
    }
    /// <summary>
    /// Achieve201 through Achieve208 make up the 200-series. Achieve209 is declared further down,
    /// after the 400-series.
    /// </summary>
    public void Achieve201()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve201");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve202()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve202");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve203()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve203");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve204()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve204");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve205()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve205");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve206()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve206");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve207()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve207");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve208()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve208");
            SteamUserStats.StoreStats();
        }
    }
    /// <summary>
    /// Achieve301 through Achieve308 make up the 300-series. Achieve309 and Achieve310 are declared
    /// at the end of the class.
    /// </summary>
    public void Achieve301()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve301");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve302()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve302");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve303()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve303");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve304()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve304");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve305()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve305");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve306()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve306");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve307()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve307");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve308()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve308");
            SteamUserStats.StoreStats();
        }
    }
    /// <summary>
    /// Achieve401 through Achieve412 make up the 400-series, the longest run, declared in order.
    /// </summary>
    public void Achieve401()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve401");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve402()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve402");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve403()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve403");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve404()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve404");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve405()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve405");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve406()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve406");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve407()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve407");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve408()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve408");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve409()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve409");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve410()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve410");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve411()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve411");
            SteamUserStats.StoreStats();
        }
    }
    public void Achieve412()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve412");
            SteamUserStats.StoreStats();
        }
    }
    /// <summary>
    /// Sits out of numeric order but works like the other 200-series methods, sending "Achieve209".
    /// </summary>
    public void Achieve209()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve209");
            SteamUserStats.StoreStats();
        }
    }
    /// <summary>
    /// Sends "Achieve309" and joins Achieve301 through Achieve308 in the 300-series.
    /// </summary>
    public void Achieve309()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve309");
            SteamUserStats.StoreStats();
        }
    }
    /// <summary>
    /// Sends "Achieve310", the last method in the class. Like the others, it does nothing unless
    /// SteamManager.Initialized is true.
    /// </summary>
    public void Achieve310()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("Achieve310");
            SteamUserStats.StoreStats();
        }
    }
}
