// Stand-in for Prime31's Google Play Game Services plugin: the events the game subscribes to and
// the snapshot it reads. There is no sign-in or cloud here, so nothing raises the events.
using System;
using UnityEngine;

public static class GPGManager
{
    public static event Action<string> authenticationSucceededEvent;
    public static event Action<GPGSnapshot> loadSnapshotSucceededEvent;
    public static event Action saveSnapshotSucceededEvent;
    public static event Action<string> saveSnapshotFailedEvent;
}

public class GPGSnapshot
{
    public byte[] snapshotData;
}

namespace Prime31
{
    public static class Utils
    {
        public static void logObject(object obj)
        {
            Debug.Log(obj);
        }
    }
}
