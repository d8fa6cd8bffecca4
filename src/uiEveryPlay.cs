/*
 * Controls in-game video recording through the Everyplay plugin from a single persistent UI panel.
 * It reads the saved mode preference, and every frame it shows or hides the record, pause,
 * screenshot, FaceCam and microphone buttons to match the recording state. The start button begins
 * a countdown in FixedUpdate that ends in Everyplay.StartRecording. Plugin callbacks then set the
 * recording flags, and metadata is set when recording starts. When an upload completes with a new
 * video id and the share cooldown has passed, the player gets one extra continue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Guarantees that the GetComponent call in Start finds the FaceCam settings.
/// </summary>
[RequireComponent(typeof(EveryplayFaceCamSettings))]
public class uiEveryPlay : MonoBehaviour
{
    private EveryplayFaceCamSettings everyplayFaceCamSettings;
    /// <summary>
    /// Static, so it keeps its value across scenes. It is flipped only by btnToggleMic.
    /// </summary>
    public static bool isAudioOnly;
    public static bool shoudAutoRecord = true;
    public static bool isEveryplayEnabled = true;
    private bool isRecording;
    private bool isPaused;
    /// <summary>
    /// Set true when recording stops, and cleared on start and when an upload of a new video
    /// completes.
    /// </summary>
    public static bool isRecordingFinished;

    private Text uploadStatusLabel;
    public bool showUploadStatus = true;
    private Text debugMessageGuiText;
    private Button BtnStop;
    private Button BtnStart;
    private Button BtnPaused;
    private Button BtnResume;
    private Button BtnTakeScreenShots;
    private Button BtnStartCam;
    private Button BtnStopCam;
    private Button BtnStartMic;
    private Button BtnStopMic;
    public GameObject ghostPic;
    public GameObject audioOnly;
    public GameObject closeArea;
    public GameObject RecordingControls;
    public GameObject everyplayIcon;
    public GameObject audioLevel;
    private Text CountDowntxt;
    private int debugMessageFrame;
    public GameObject freeContinuePopup;
    private RectTransform audioLevelRt;
    private Vector2 audioLevelsizeDelta;
    /// <summary>
    /// -1 means no countdown is running. btnStartRecording sets it to 0, and FixedUpdate then
    /// counts it up.
    /// </summary>
    private int recordFrame = -1;
    private Vector2 facecamPos = Vector2.zero;
    public static uiEveryPlay instance;
    private bool recordingPermissionGranted;
    public static uiEveryPlay GetInstance(){
        return instance;
    }

    public static void SetUpRecording()
    {
        Debug.Log("SetUpRecording");
        Everyplay.SetDisableSingleCoreDevices(true);
        Everyplay.SetLowMemoryDevice(true);
        int noValue = 0;
        // A saved 2 means auto-record and a saved 1 means manual controls. Any other value,
        // including the default 0, turns both modes off.
        int recordEveryPlay = ZPlayerPrefs.GetInt("EVERYPLAY", noValue, true);
        shoudAutoRecord = recordEveryPlay == 2 ;
        if(shoudAutoRecord && !Everyplay.IsSupported() && Everyplay.IsRecordingSupported()){
            shoudAutoRecord = false;
        }
        isEveryplayEnabled = recordEveryPlay == 1;
    }
        
    void Awake(){
        Debug.Log("EVERYPLAY init");
        // The last instance to wake becomes the static instance, and it survives scene loads.
        instance = this;
        DontDestroyOnLoad(gameObject);
        audioLevelsizeDelta.x = 4;
        // Each path must exist under this object, or the chained GetComponent call throws.
        uploadStatusLabel = gameObject.transform.Find("uploadStatusLabel").GetComponent<Text>();
        debugMessageGuiText = gameObject.transform.Find("debugMessageGuiText").GetComponent<Text>();
        BtnStop = gameObject.transform.Find("ghostPic/RecordingControls/btnStop").GetComponent<Button>();
        BtnStart = gameObject.transform.Find("ghostPic/RecordingControls/btnStart").GetComponent<Button>();
        BtnPaused = gameObject.transform.Find("TestBtns/btnPaused").GetComponent<Button>();
        BtnResume = gameObject.transform.Find("TestBtns/btnResume").GetComponent<Button>();
        BtnTakeScreenShots = gameObject.transform.Find("TestBtns/btnTakeScreenShot").GetComponent<Button>();
        BtnStartCam = gameObject.transform.Find("ghostPic/RecordingControls/btnStartCam").GetComponent<Button>();
        BtnStopCam = gameObject.transform.Find("ghostPic/RecordingControls/btnStopCam").GetComponent<Button>();
        BtnStartMic = gameObject.transform.Find("ghostPic/RecordingControls/btnStartMic").GetComponent<Button>();
        BtnStopMic = gameObject.transform.Find("ghostPic/RecordingControls/btnStopMic").GetComponent<Button>();
        CountDowntxt = gameObject.transform.Find("CountDown").GetComponent<Text>();
        audioLevelRt = audioLevel.GetComponent<RectTransform>();
        closeArea.SetActive(false);
        audioOnly.SetActive(false);
    }

    void Start ()
    {
        everyplayFaceCamSettings = GetComponent<EveryplayFaceCamSettings>();
        Everyplay.UploadDidStart += new Everyplay.UploadDidStartDelegate (UploadDidStart);
        Everyplay.UploadDidProgress += new Everyplay.UploadDidProgressDelegate (UploadDidProgress);
        Everyplay.UploadDidComplete += new Everyplay.UploadDidCompleteDelegate (UploadDidComplete);
        Everyplay.RecordingStarted += new Everyplay.RecordingStartedDelegate(onRecordingStarted);
        Everyplay.RecordingStopped += new Everyplay.RecordingStoppedDelegate(onRecordingStopped);
        Everyplay.FaceCamRecordingPermission  += new Everyplay.FaceCamRecordingPermissionDelegate(CheckFaceCamRecordingPermission);
        // Limits each recording to 10 minutes.
        Everyplay.SetMaxRecordingMinutesLength(10);
    }

    void FixedUpdate() {

        // Countdown in steps: at 1 the controls hide and "3" shows, "2" shows at 60, and "1" at
        // 120. At 240 the text clears, recording starts and the counter returns to -1. This means
        // "1" stays up twice as long as the other digits.
        if(recordFrame != -1){
            recordFrame ++;
            if (recordFrame == 1) {
                RecordingControls.gameObject.SetActive(false);
                CountDowntxt.enabled = true;
                CountDowntxt.text = "3";
            }
            if (recordFrame == 60) {
                CountDowntxt.text = "2";
            }
            if (recordFrame == 60 * 2) {
                CountDowntxt.text = "1";
            }
            if (recordFrame == 60 * 4) {
                recordFrame = -1;
                CountDowntxt.enabled = false;
                CountDowntxt.text = string.Empty;
                Everyplay.StartRecording();
                TakeThumbnail();
                 
            }
        }        

        // The counter advances only while a message is shown, and clears the message after 600
        // steps.
        if (debugMessageGuiText.text != string.Empty){
            debugMessageFrame ++;
            if(debugMessageFrame == 60 * 10){
                debugMessageGuiText.text = string.Empty;
                debugMessageFrame = 0;
            }
        }

    }

    void OnDestroy ()
    {
        // Removing a newly created delegate still unsubscribes, because delegates compare equal by
        // target and method.
        Everyplay.UploadDidStart -= UploadDidStart;
        Everyplay.UploadDidProgress -= UploadDidProgress;
        Everyplay.UploadDidComplete -= UploadDidComplete;
        Everyplay.RecordingStarted -= new Everyplay.RecordingStartedDelegate(onRecordingStarted);
        Everyplay.RecordingStopped -= new Everyplay.RecordingStoppedDelegate(onRecordingStopped);
        Everyplay.FaceCamRecordingPermission  -= new Everyplay.FaceCamRecordingPermissionDelegate(CheckFaceCamRecordingPermission);
    }

    void Update () {
        // Update does not run while the object is inactive, so this line can only hide the panel.
        // The button methods are what reactivate it.
        SetActive(gameObject, isEveryplayEnabled || shoudAutoRecord);
        // The manual controls and icon appear only when manual mode is on and auto-record is off.
        SetActive(ghostPic.gameObject, isEveryplayEnabled && !shoudAutoRecord);

        SetActive(everyplayIcon.gameObject, isEveryplayEnabled && !shoudAutoRecord);

        // Active state is checked before it is set, so nothing is toggled on frames where it
        // already matches.
        if (BtnStop.gameObject.GetActive() != isRecording) {
            BtnStop.gameObject.SetActive(isRecording);
        }

        if (IsRecordingSupported()) {
            // Start is shown only while not recording. When its active state equals isRecording,
            // it is flipped.
            if (BtnStart.gameObject.GetActive() == isRecording) {  
                BtnStart.gameObject.SetActive(!isRecording);
            }
        }
        else
        {
            if (BtnStart.gameObject.GetActive()) {  
                BtnStart.gameObject.SetActive(false);
            }
        }


        if (isRecording) {
            if (BtnPaused.gameObject.GetActive() == isPaused) {  
                BtnPaused.gameObject.SetActive(!isPaused);
            }
            
            if (BtnResume.gameObject.GetActive() != isPaused) {  
                BtnResume.gameObject.SetActive(isPaused);
            }
        }
        else
        {
            if (BtnPaused.gameObject.GetActive()) {  
                BtnPaused.gameObject.SetActive(false);
            }
            
            if (BtnResume.gameObject.GetActive()) {  
                BtnResume.gameObject.SetActive(false);
            }
        }

        if (BtnTakeScreenShots.gameObject.GetActive() != isRecording) {
            BtnTakeScreenShots.gameObject.SetActive(isRecording);
        }
        
        
        // Without FaceCam video support, both camera buttons are forced off each frame.
        if(isFaceCamIsVideoRecordingSupported()){
            if (BtnStartCam.gameObject.GetActive() != !Everyplay.FaceCamIsSessionRunning()) { 
                BtnStartCam.gameObject.SetActive(!Everyplay.FaceCamIsSessionRunning() );
            }
            
            if (BtnStopCam.gameObject.GetActive() != Everyplay.FaceCamIsSessionRunning()) {
                BtnStopCam.gameObject.SetActive( Everyplay.FaceCamIsSessionRunning());
            }
        }
        else {
            BtnStartCam.gameObject.SetActive(false);
            BtnStopCam.gameObject.SetActive(false);
        }
        
        if (BtnStartMic.gameObject.GetActive() == isAudioOnly) {
            BtnStartMic.gameObject.SetActive(!isAudioOnly);
        }
        
        if (BtnStopMic.gameObject.GetActive() != isAudioOnly) {
            BtnStopMic.gameObject.SetActive(isAudioOnly);
        }
            
        if (audioOnly.GetActive() != isAudioOnly) {
            audioOnly.SetActive(isAudioOnly);
        }
            
        if(isAudioOnly){
            // Bar height is 50 times the peak level, so a 0.5 peak gives 25. Width stays at the 4
            // set in Awake.
            audioLevelsizeDelta.y = 50*Everyplay.FaceCamAudioPeakLevel();
            audioLevelRt.sizeDelta = audioLevelsizeDelta;
        }
            
        // This runs last, so while a session is running it overrides the camera and mic button
        // states set above. Audio-only shows only stop-mic; otherwise only stop-cam shows.
        if (Everyplay.FaceCamIsSessionRunning()) {
            if(isAudioOnly){
                SetActive(BtnStartCam.gameObject, false);
                SetActive(BtnStopCam.gameObject, false);
                SetActive(BtnStartMic.gameObject, false);
                SetActive(BtnStopMic.gameObject, true);
            }
            else
            {
                SetActive(BtnStartCam.gameObject, false);
                SetActive(BtnStopCam.gameObject, true);
                SetActive(BtnStartMic.gameObject, false);
                SetActive(BtnStopMic.gameObject, false);
            }
            
        }  
    }
        
    private void SetActive(GameObject obj, bool state)
    {
        if(obj.GetActive() != state){
            obj.SetActive(state);
        }
    }


    void UploadDidStart (int videoId)
    {
        uploadStatusLabel.text = "Upload started.";
    }
    
    void UploadDidProgress (int videoId, float progress)
    {
        uploadStatusLabel.text = "Upload is " + Mathf.RoundToInt(progress*100) + "% completed.";
    }
    
    void UploadDidComplete (int videoId)
    {
        uploadStatusLabel.text = "Upload completed.";

        // The last saved id is compared so the same video cannot reward twice. Adding string.Empty
        // turns the int into text, so 42 becomes "42".
        if (ZPlayerPrefs.GetString("videoId") != videoId + string.Empty)
        {
            ZPlayerPrefs.SetString("videoId", videoId + string.Empty);  
            if(hasContinueForShare()){
                // The reward increments the continue count, stores the current time as the
                // cooldown start, and spawns the popup.
                GameSave.instance.myContinue ++; 
                 ZPlayerPrefs.SetDouble("cooldown_share",Common.getTimeSec());
                Instantiate(freeContinuePopup);
            }
            isRecordingFinished = false;
        }

        // Clears the upload label 5 seconds after completion.
        StartCoroutine(ResetUploadStatusAfterDelay(5.0f));
    }


    IEnumerator ResetUploadStatusAfterDelay(float time){
        yield return new WaitForSeconds(time);
        uploadStatusLabel.text = string.Empty;
    }

    void RequestCamPermission() {
        Everyplay.FaceCamRequestRecordingPermission();
    }

    void onRecordingStarted()
    {
        Debug.Log("RecordingStarted");
        isRecording = true;
        isPaused = false;
        isRecordingFinished = false;

        // Stage and character metadata are attached every time a recording starts.
        setMetaDate(); 

    }
    void onRecordingStopped()
    {
        Debug.Log("RecordingStopped");
        isRecording = false;
        isRecordingFinished = true;
    }

    //button method
    public void btnEveryPlayAuto(){
        // Auto mode: Update then shows the panel but hides the manual controls and icon.
        shoudAutoRecord = true;
        isEveryplayEnabled = false;
        gameObject.SetActive(true);
    }
    
    public void btnEveryPlayOn(){
        RequestCamPermission();
        shoudAutoRecord = false;
        isEveryplayEnabled = true;
        gameObject.SetActive(true);
        gameObject.transform.Find("ghostPic").gameObject.SetActive(true);

    }
    
    public void btnEveryPlayOff(){
        // Deactivating triggers OnDisable, which stops any running FaceCam session.
        gameObject.SetActive(false);
        shoudAutoRecord = false;
        isEveryplayEnabled = false;
    }
    
    public void btnShow(){
        Everyplay.Show();
    }
    
    public void btnStopRecording(){
        // dragCamera.stateFrame is reset before the early return, so every press resets it.
        dragCamera.stateFrame = 0;
        if(!isRecording)
        {
            return;
        }
        Everyplay.StopRecording();
        // Playback of the recording opens right after stopping.
        Everyplay.PlayLastRecording();

    }
    
    public void btnStartRecording(){
        dragCamera.stateFrame = 0;
        if(isRecording)
        {
            return;
        }

        // If the plugin is not ready, no countdown starts and the press is ignored.
        if(!Everyplay.IsReadyForRecording())
        {
            return;
        }

        // Request permission for FaceCam
        RequestCamPermission();
        // The next FixedUpdate raises this to 1 and begins the countdown.
        recordFrame = 0;
    }
    
    public void btnPauseRecording(){
        Everyplay.PauseRecording();
        // isPaused drives which of the pause and resume buttons Update shows.
        isPaused = true;
    }
    
    public void btnResumeRecording(){
        Everyplay.ResumeRecording();
        isPaused = false;
    }
    
    public void btnPlayLastRecording(){
        Everyplay.PlayLastRecording();
    }
    
    public void btnShare(){
        Everyplay.ShowSharingModal();
    }

   
    public void btnToggleMic(){
        Debug.Log("btnToggleMic");
        dragCamera.stateFrame = 0;

        Everyplay.FaceCamStopSession();
        // The session is stopped before the mode flips. It is restarted only when entering
        // audio-only mode, so leaving that mode leaves FaceCam off.
        isAudioOnly = !isAudioOnly;
        if (Everyplay.FaceCamIsSessionRunning())
        {
            btnToggleFacecam();
        }

        setFaceCamSetAudioOnly(isAudioOnly);
        if(isAudioOnly){
            Everyplay.FaceCamStartSession();
        }
    }

    public void btnToggleFacecam(){
        Debug.Log("btnToggleFacecam");
        dragCamera.stateFrame = 0;

        // The icon is hidden while a FaceCam session runs and shown again when it stops.
        if (Everyplay.FaceCamIsSessionRunning())
        { 
            Everyplay.FaceCamStopSession();  
            everyplayIcon.gameObject.SetActive(true);
        }
        else {
            Everyplay.FaceCamStartSession();

            everyplayIcon.gameObject.SetActive(false);

        }
    }
    
    void CheckFaceCamRecordingPermission(bool granted){
        recordingPermissionGranted = granted;
        
        if(!granted)
        {
            // FixedUpdate clears this message after 600 steps.
            debugMessageGuiText.text = "Microphone access denied. FaceCam requires access to the microphone.\nPlease enable Microphone access from Settings / Privacy / Microphone.";
        }
    }
    
    public bool isFaceCamIsVideoRecordingSupported(){
        return Everyplay.FaceCamIsVideoRecordingSupported();
    }
    
    public bool IsSupported(){
        return Everyplay.IsSupported();
    }
    
    public bool IsRecordingSupported(){
        return Everyplay.IsRecordingSupported();
    }
    
    
    public void StartRecording(){
        if(IsRecordingSupported()){
            Everyplay.StartRecording();
        }
    }
    
    public void StopRecording(){
        Everyplay.FaceCamStopSession();
        Everyplay.StopRecording();
        // The flags are set here directly rather than waiting for the RecordingStopped callback.
        isRecording = false;
        isRecordingFinished = true;
    }
    
    public void PauseRecording(){
        Everyplay.PauseRecording();
    }
    
    public void ResumeRecording(){
        Everyplay.ResumeRecording();
    }
    
    public void TakeThumbnail(){
      Everyplay.TakeThumbnail();
    }
    
    public bool IsRecording(){
        return Everyplay.IsRecording();
    }
    
    public bool IsPaused(){
        return Everyplay.IsPaused();
    }


    public static void setFaceCamSetAudioOnly(bool enable){
        Debug.Log("setFaceCamSetAudioOnly" + enable);
        Everyplay.FaceCamSetAudioOnly(enable);

        
    }

    public static void setMetaDate(){
        int stageId = GameUI.stageID;
        // On stage 1, checkpoints 2 to 5 are reported as the stage id. For example, stage 1 at
        // checkpoint 3 gives 3; any other case keeps GameUI.stageID.
        if(GameUI.stageID == 1 && CameraBound.checkPointID == 2){
            stageId = 2;
        }
        if(GameUI.stageID == 1 && CameraBound.checkPointID == 3){
            stageId = 3;
        }
        if(GameUI.stageID == 1 && CameraBound.checkPointID == 4){
            stageId = 4;
        }
        if(GameUI.stageID == 1 && CameraBound.checkPointID == 5){
            stageId = 5;
        }

        // Active characters are joined with spaces, "char" is stripped and the result uppercased,
        // so "charbuffy charangelica" becomes "BUFFY ANGELICA".
        Everyplay.SetMetadata("chars", string.Join(" ",GameUI.getCharListActive()).Replace("char", string.Empty).ToUpper());
        Everyplay.SetMetadata("stageId", stageId  );

    }
    
    
    void OnDisable(){
        Debug.Log("uiEveryPlay OnDisable");
        // Stops FaceCam whenever the panel is hidden, including through btnEveryPlayOff.
        if (Everyplay.FaceCamIsSessionRunning())
        {
            Everyplay.FaceCamStopSession();
        }
    }

    public static bool hasContinueForShare(){
        double lastDate = ZPlayerPrefs.GetDouble("cooldown_share");
        double wasted = Common.getTimeSec() - lastDate;
        // True only once more than 1800 units of Common.getTimeSec have passed since the last
        // share reward was stored.
        return wasted > 60 * 30;
    }


}
