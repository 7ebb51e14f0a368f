// Stand-in for the Steamworks stats wrapper (Steam is not here): stats kept in a static "server" store.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SteamworksWrapper : MonoBehaviour
{
    private static readonly Dictionary<string, int> ServerStats = new Dictionary<string, int>();

    public event Action StatsReceivedListener;

    private Dictionary<string, int> _stats;
    private readonly Dictionary<string, int> _unstored = new Dictionary<string, int>();
    private bool _isStatsReceived;
    private float _receiveTime;

    public int GetInt(string name, int defaultValue)
    {
        return null != _stats && _stats.TryGetValue(name, out int value) ? value : defaultValue;
    }

    public void SetInt(string name, int value, bool storeNow)
    {
        if (null == _stats)
        {
            _stats = new Dictionary<string, int>();
        }

        _stats[name] = value;
        _unstored[name] = value;
        if (storeNow)
        {
            foreach (KeyValuePair<string, int> stat in _unstored)
            {
                ServerStats[stat.Key] = stat.Value;
            }

            _unstored.Clear();
            Debug.Log("[Steam] stats stored: " + name + " = " + value);
        }
    }

    // Stub-only: the "Steam server" seen from outside (host and tests).
    public static void SetServerStat(string name, int value)
    {
        ServerStats[name] = value;
    }

    public static int GetServerStat(string name, int defaultValue = 0)
    {
        return ServerStats.TryGetValue(name, out int value) ? value : defaultValue;
    }

    public static void ClearServer()
    {
        ServerStats.Clear();
    }

    // The stats come back from the "server" one second (real time) after Start, once.
    private void Update()
    {
        _receiveTime += Time.unscaledDeltaTime;
        if (_isStatsReceived || 1f > _receiveTime)
        {
            return;
        }

        // Values set before the stats arrived stay as set.
        _isStatsReceived = true;
        var received = new Dictionary<string, int>(ServerStats);
        if (null != _stats)
        {
            foreach (KeyValuePair<string, int> stat in _stats)
            {
                received[stat.Key] = stat.Value;
            }
        }

        _stats = received;
        StatsReceivedListener?.Invoke();
    }
}
