// Stand-in for the Everyplay SDK, a video recording and sharing service that is not rebuilt. It is
// a plain recorder: it becomes ready at the end of the first frame, records while started (pausing
// and resuming), keeps the last recording, a video with its own id, for the player and the sharing
// modal, and starts uploading it when the sharing modal opens. There is no server, so a test or
// the host ("upload") calls FinishUpload to complete the upload. The face camera session is a flag;
// the player on this device always gives it the microphone, which hears nothing. Events are raised
// as the state changes.
using System;
using System.Collections.Generic;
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

    // Stand-in only: what the SDK last put over the game ("video", "hub" or "sharing"), the
    // metadata and thumbnail of the current recording, and the video being uploaded (0 when none).
    public static string shown;
    public static Dictionary<string, object> metadata = new Dictionary<string, object>();
    public static bool hasThumbnail;
    public static int uploading;

    static bool ready;
    static bool recording;
    static bool paused;
    static int lastVideoId;
    static bool faceCamSessionRunning;

    static Everyplay()
    {
        Engine.ResetState += Reset;
        Reset();
    }

    static void Reset()
    {
        ready = recording = paused = faceCamSessionRunning = hasThumbnail = false;
        shown = null;
        uploading = lastVideoId = 0;
        metadata.Clear();
        ReadyForRecording = null;
        RecordingStarted = null;
        RecordingStopped = null;
        UploadDidStart = null;
        UploadDidProgress = null;
        UploadDidComplete = null;
        FaceCamRecordingPermission = null;
        Engine.Later(() =>
        {
            ready = true;
            ReadyForRecording?.Invoke(true);
        });
    }

    public static bool IsSupported()
    {
        return true;
    }

    public static bool IsRecordingSupported()
    {
        return true;
    }

    public static bool IsReadyForRecording()
    {
        return ready;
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
        if (!ready || recording)
        {
            return;
        }
        recording = true;
        paused = false;
        hasThumbnail = false;
        metadata.Clear();
        RecordingStarted?.Invoke();
    }

    // The finished recording is a new video; its id is the time in seconds, so that it differs
    // from the videos of earlier runs.
    public static void StopRecording()
    {
        if (!recording)
        {
            return;
        }
        recording = false;
        paused = false;
        lastVideoId = Math.Max(lastVideoId + 1, (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        RecordingStopped?.Invoke();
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
        if (lastVideoId != 0)
        {
            shown = "video";
        }
    }

    public static void TakeThumbnail()
    {
        if (recording)
        {
            hasThumbnail = true;
        }
    }

    public static void Show()
    {
        shown = "hub";
    }

    public static void ShowSharingModal()
    {
        if (lastVideoId == 0)
        {
            return;
        }
        shown = "sharing";
        uploading = lastVideoId;
        UploadDidStart?.Invoke(uploading);
    }

    // Stand-in only: the upload in progress reaches the server.
    public static void FinishUpload()
    {
        int videoId = uploading;
        if (videoId == 0)
        {
            return;
        }
        uploading = 0;
        UploadDidProgress?.Invoke(videoId, 1f);
        UploadDidComplete?.Invoke(videoId);
    }

    public static void SetMetadata(string key, object val)
    {
        metadata[key] = val;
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
        return true;
    }

    public static bool FaceCamIsSessionRunning()
    {
        return faceCamSessionRunning;
    }

    public static void FaceCamStartSession()
    {
        faceCamSessionRunning = true;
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
        FaceCamRecordingPermission?.Invoke(true);
    }
}

public class EveryplayFaceCamSettings : MonoBehaviour
{
}
