/*
 * Drives the Android boot screen: it validates or mounts game data and, until permission has been
 * recorded, steps the player through INFO, then STORAGE_PERMISSION, then SHOW_WIFI, tracked in
 * currentFlow. UpdatePermissionFlow advances that enum by one and shows the popup or runs the
 * action for the new step. OnPermissionResult, subscribed in Awake, feeds the storage-permission
 * answer back in. The PlayerPrefs key "WifiOk" marks a granted permission so later launches go
 * straight to mounting, and "denied_google_twice" marks a repeated refusal.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class BootScript : MonoBehaviour {
    public Canvas BootCanvas;
    public Transform FXContainer;
    public GameObject ContinueButton;

    public Image overallBarProgress;
    public Text overallDownloadText;
    public Image fileBarProgress;

    Text fileDownloadText;
    CanvasGroup canvasG;
    DownloadObbExample db;
    public GameObject popupPermissions;
    public GameObject popupNoConnection;
    public GameObject popupMediaRequired;
    public GameObject popupDialog;
    /// <summary>
    /// Read and cleared in Update, so StartDownload runs on the next frame.
    /// </summary>
    private bool retryRequired = false;

    /// <summary>
    /// Declaration order matters, because UpdatePermissionFlow advances by adding 1 to the enum
    /// value.
    /// </summary>
    private PermissionFlow currentFlow = PermissionFlow.INFO;

    /// <summary>
    /// Advancing past SHOW_WIFI gives a value that matches no case, so nothing is shown.
    /// </summary>
    public enum PermissionFlow {
        INFO,
        STORAGE_PERMISSION,
        SHOW_WIFI
    }

    private Action _onContinue;

    /// <summary>
    /// True until the first denial in a session, which allows one return to the info popup before a
    /// refusal is recorded.
    /// </summary>
    private bool _permissionAccepted = true;
    private static string DENIED_GOOGLE_TWICE = "denied_google_twice";

    void Awake() {
        PermissionGranter.PermissionRequestCallback += OnPermissionResult;

        if (ContinueButton != null) {
            ContinueButton.SetActive(false);
        }

        // The bars are located by child object names, so the names FileBar, OverallBar, BarTexture
        // and Text must exist under this object.
        GameObject gbFileBar = BELNEZA.Keystone.Utils.FindGameObject("FileBar",gameObject);
        fileBarProgress = BELNEZA.Keystone.Utils.FindGameObject("BarTexture",gbFileBar).GetComponent<UnityEngine.UI.Image>();
        fileBarProgress.fillAmount = 0f;
        
        GameObject gbOverallBar = BELNEZA.Keystone.Utils.FindGameObject("OverallBar",gameObject); 
        overallBarProgress = BELNEZA.Keystone.Utils.FindGameObject("BarTexture",gbOverallBar).GetComponent<UnityEngine.UI.Image>();
        overallBarProgress.fillAmount = 0f;
        overallDownloadText = BELNEZA.Keystone.Utils.FindGameObject("Text",gbOverallBar).GetComponent<UnityEngine.UI.Text>();
        overallDownloadText.text = String.Empty;
        
        canvasG = BootCanvas.GetComponent<CanvasGroup>();

        // On lollipop and lower, move to next state
        int sdk = AndroidHelper.getSDKInt();
        // Runtime permissions exist only from API 23, so older devices record WifiOk at once and
        // skip the info step.
        if(sdk < 23) {
            PlayerPrefs.SetInt("WifiOk", 1);
            currentFlow = PermissionFlow.STORAGE_PERMISSION;
        }

        if( BootCanvas != null && FXContainer != null ) {
            // For example, 1920 / 1080 is about 1.78, which is at least 1.7, so the effects
            // container is scaled to one.
            float aspect = BootCanvas.pixelRect.width / BootCanvas.pixelRect.height;
            // If we're running at 16:9 or wider then the particles look too small to make a visual impact
            if(aspect >= 1.7f) {
                FXContainer.localScale = Vector3.one;
            }
        }
    }

    public void OpenBootDownloaderOBB() {
        DownloadObbOriginal downloader = FindObjectOfType<DownloadObbOriginal>();
        int wifiResult = PlayerPrefs.GetInt("WifiOk", 0);

        // "WifiOk" is set once the permission is granted, so a returning player goes straight to
        // mounting without the fade-in and popups.
        if(wifiResult == 1) {
            downloader.BeginOBBMount();
        } else {
            StartCoroutine(FadeIn());
        }
    }

    public void OpenBootDownloader() {
        db = FindObjectOfType<DownloadObbExample>();
        // ValidateDLC hands its result to the lambda. A positive result launches main at once;
        // otherwise the permission and download screens fade in.
        StartCoroutine(db.ValidateDLC(true, result => {
            if(result) { // Already downloaded, launch main
                db.LaunchMain();
            } else {
                StartCoroutine(FadeIn());
            }
        }));
    }

    /// <summary>
    /// Alpha rises by 2 per second, so a fade from 0 takes about half a second. The fade is
    /// followed by the first permission step.
    /// </summary>
    IEnumerator FadeIn() {
        while (canvasG.alpha < 1.0f) {
            canvasG.alpha += Time.deltaTime * 2.0f;
            yield return null;
        }
        canvasG.alpha = 1.0f;

        int wifiResult = PlayerPrefs.GetInt("WifiOk", 0);

        if(wifiResult == 0) {
            // After two refusals the info popup is skipped: advancing from INFO lands on
            // STORAGE_PERMISSION, which requests the permission directly.
            if(DeniedGoogleTwice()) {
                UpdatePermissionFlow(true);
            } else {
                UpdatePermissionFlow(false);
            }
        } else {
            // Permission already granted, so the flow jumps to mounting.
            currentFlow = PermissionFlow.SHOW_WIFI;
            UpdatePermissionFlow(false);
        }
    }


    private bool DeniedGoogleTwice() {
        int result = PlayerPrefs.GetInt(DENIED_GOOGLE_TWICE, 0);
        return result == 1;
    }

    void ShowNoConnection() {
        popupDialog.SetActive(false);
        popupPermissions.SetActive(false);
        popupNoConnection.SetActive(true);
        popupMediaRequired.SetActive(false);
    }

    /// <summary>
    /// When the permission is granted, WifiOk is saved and the flow advances from
    /// STORAGE_PERMISSION to SHOW_WIFI, which mounts. The first denial returns to the info popup. A
    /// later denial, or any denial once the flag is saved, stores the flag and shows the
    /// media-required popup.
    /// </summary>
    void OnPermissionResult(bool result) {
        if(result) {
            PlayerPrefs.SetInt("WifiOk",1);
            UpdatePermissionFlow(true);
        } 
        else {
            if(_permissionAccepted && !DeniedGoogleTwice()) {
                _permissionAccepted = false;
                currentFlow = PermissionFlow.INFO;
                UpdatePermissionFlow(false);
            } else {
                PlayerPrefs.SetInt(DENIED_GOOGLE_TWICE, 1);
                popupMediaRequired.SetActive(true);
                _permissionAccepted = true;
            }
        }
    }

    /// <summary>
    /// With moveToNextState, leaving INFO hides its popup and the step becomes the next enum value.
    /// For example, INFO becomes STORAGE_PERMISSION, which requests WRITE_EXTERNAL_STORAGE. Without
    /// it, the current step is shown again.
    /// </summary>
    public void UpdatePermissionFlow(bool moveToNextState) {
        if(moveToNextState) {
            switch (currentFlow) {
                case PermissionFlow.INFO:
                    popupPermissions.SetActive(false);
                    break;
            }
            currentFlow = currentFlow + 1;
        }

        switch(currentFlow) {
            case PermissionFlow.INFO:
            popupPermissions.SetActive(true);
            popupMediaRequired.SetActive(false);
            break;
            case PermissionFlow.STORAGE_PERMISSION:
            // The flag is written by OnPermissionResult once the request is granted.
            PermissionGranter.GrantPermission(PermissionGranter.AndroidPermission.WRITE_EXTERNAL_STORAGE);
            break;
            case PermissionFlow.SHOW_WIFI:
            popupMediaRequired.SetActive(false);
            DownloadObbOriginal downloader = FindObjectOfType<DownloadObbOriginal>();
            downloader.BeginOBBMount();
            break;
        }
    }

    public void PermissionInfoClicked() {
        UpdatePermissionFlow(true);
    }

    /// <summary>
    /// Hides every popup and starts the particles before the download begins. db is assigned only
    /// in OpenBootDownloader, which must have run first.
    /// </summary>
    public void StartDownload() {
        popupPermissions.SetActive(false);
        popupDialog.SetActive(false);
        popupNoConnection.SetActive(false);
        popupMediaRequired.SetActive(false);

        if(FXContainer != null) {
            FXContainer.transform.gameObject.SetActive(true);
            ParticleSystem particles = FXContainer.GetComponentInChildren<ParticleSystem>();
            if(particles != null) {
                particles.Play(true);
            }
        }

        overallDownloadText.text = LocalizationManager.Instance.Localize("ID_BOOT_CHECKING_GAMEDATA");
        db.KickOffDownload();
    }

    /// <summary>
    /// The retry is deferred through retryRequired, so StartDownload runs in the next Update.
    /// </summary>
    public void RetryDownload() {
        popupPermissions.SetActive(false);
        popupDialog.SetActive(false);
        popupNoConnection.SetActive(false);
        popupMediaRequired.SetActive(false);
        retryRequired = true;
    }

    /// <summary>
    /// Sets the same flag as RetryDownload but leaves the popups as they are.
    /// </summary>
    void RetryRequired() {
        retryRequired = true;
    }

    void Update() {
        if(retryRequired) {
            retryRequired = false;
            StartDownload();
        }
    }

    public void UpdateFileDownloadStatus(float pct) {
        fileBarProgress.fillAmount = pct;
    }
    
    /// <summary>
    /// The fill is the fraction of files done. For example, 3 of 12 gives 0.25.
    /// </summary>
    public void UpdateOverallDownloadStatus(int currentFile, int totalFiles) {
        if(overallDownloadText == null) {
            return;
        }
        string strDownloaded = LocalizationManager.Instance.Localize("ID_BOOT_DOWNLOADED");
        overallDownloadText.text = String.Format(strDownloaded, currentFile, totalFiles);
        overallBarProgress.fillAmount = (float)currentFile / (float)totalFiles;
    }

    /// <summary>
    /// Opens the system settings and returns the flow to the info popup.
    /// </summary>
    public void GoToSettings() {
        PermissionGranter.OpenAppSettings();
        currentFlow = PermissionFlow.INFO;
        UpdatePermissionFlow(false);
    }

    /// <summary>
    /// Shows the Continue button. A later registration replaces the earlier action.
    /// </summary>
    public void RegisterContinueCallback(Action onContinue) {
        if(ContinueButton != null) {
            ContinueButton.SetActive(true);
        }
        _onContinue = onContinue;
    }

    public void OnClickContinue() {
        if(_onContinue != null) {
            _onContinue();
        }
    }

}
