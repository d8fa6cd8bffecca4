// Stand-in for the Everyplay SDK (video recording and sharing). This device has no recorder and
// no face camera: recording and session state are plain fields that only a supported device
// could turn on, and nothing is ever uploaded.
using UnityEngine;

public static class Everyplay
{
    public delegate void ReadyForRecordingDelegate(bool enabled);
    public delegate void RecordingStartedDelegate();
    public delegate void RecordingStoppedDelegate();
    public delegate void UploadDidStartDelegate(int videoId);
    public delegate void UploadDidProgressDelegate(int videoId, float progress);
    public delegate void UploadDidCompleteDelegate(int videoId);
    public delegate void FaceCamRecordingPermissionDelegate(bool granted);

    public static event ReadyForRecordingDelegate ReadyForRecording;
    public static event RecordingStartedDelegate RecordingStarted;
    public static event RecordingStoppedDelegate RecordingStopped;
    public static event UploadDidStartDelegate UploadDidStart;
    public static event UploadDidProgressDelegate UploadDidProgress;
    public static event UploadDidCompleteDelegate UploadDidComplete;
    public static event FaceCamRecordingPermissionDelegate FaceCamRecordingPermission;

    static bool recording;
    static bool paused;
    static bool faceCamSessionRunning;

    public static bool IsSupported()
    {
        return false;
    }

    public static bool IsRecordingSupported()
    {
        return false;
    }

    public static bool IsReadyForRecording()
    {
        return IsRecordingSupported();
    }

    public static bool IsRecording()
    {
        return recording;
    }

    public static bool IsPaused()
    {
        return paused;
    }

    public static void StartRecording()
    {
        if (!IsRecordingSupported() || recording)
        {
            return;
        }
        recording = true;
        paused = false;
        if (RecordingStarted != null)
        {
            RecordingStarted();
        }
    }

    public static void StopRecording()
    {
        if (!recording)
        {
            return;
        }
        recording = false;
        paused = false;
        if (RecordingStopped != null)
        {
            RecordingStopped();
        }
    }

    public static void PauseRecording()
    {
        if (recording)
        {
            paused = true;
        }
    }

    public static void ResumeRecording()
    {
        paused = false;
    }

    public static void PlayLastRecording()
    {
    }

    public static void TakeThumbnail()
    {
    }

    public static void Show()
    {
    }

    public static void ShowSharingModal()
    {
    }

    public static void SetMetadata(string key, object val)
    {
    }

    public static void SetMaxRecordingMinutesLength(int minutes)
    {
    }

    public static void SetDisableSingleCoreDevices(bool state)
    {
    }

    public static void SetLowMemoryDevice(bool state)
    {
    }

    public static bool FaceCamIsVideoRecordingSupported()
    {
        return false;
    }

    public static bool FaceCamIsSessionRunning()
    {
        return faceCamSessionRunning;
    }

    public static void FaceCamStartSession()
    {
        if (IsRecordingSupported())
        {
            faceCamSessionRunning = true;
        }
    }

    public static void FaceCamStopSession()
    {
        faceCamSessionRunning = false;
    }

    public static float FaceCamAudioPeakLevel()
    {
        return 0f;
    }

    public static void FaceCamSetAudioOnly(bool audioOnly)
    {
    }

    public static void FaceCamRequestRecordingPermission()
    {
    }
}

public class EveryplayFaceCamSettings : MonoBehaviour
{
}
