// Stand-in support for the store-service plug-ins (not available here): delivers their answers on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

// Stub-only: Reset() forgets every service's state, pending answers and event subscribers (for the host and tests).
public static class StoreServicesHost
{
    private static readonly List<KeyValuePair<int, Action>> Pending = new List<KeyValuePair<int, Action>>();
    private static StoreServicesRunner _runner;

    public static void Reset()
    {
        Pending.Clear();
        GooglePlayConnection.ResetStub();
        GooglePlayManager.ResetStub();
        GooglePlaySavedGamesManager.ResetStub();
        GameCenterManager.ResetStub();
        iCloudManager.ResetStub();
        IOSSocialManager.ResetStub();
    }

    internal static void Later(Action action)
    {
        // A destroyed runner means the world was torn down: answers due to it are dropped.
        if (null == _runner)
        {
            Pending.Clear();
            var host = new GameObject("[StoreServices]");
            _runner = host.AddComponent<StoreServicesRunner>();
            UnityEngine.Object.DontDestroyOnLoad(host);
        }

        Pending.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
    }

    internal static void RunDue()
    {
        List<KeyValuePair<int, Action>> due = Pending.FindAll(p => p.Key < Time.frameCount);
        Pending.RemoveAll(p => p.Key < Time.frameCount);
        foreach (KeyValuePair<int, Action> answer in due)
        {
            answer.Value();
        }
    }
}

internal class StoreServicesRunner : MonoBehaviour
{
    private void Update()
    {
        StoreServicesHost.RunDue();
    }
}
