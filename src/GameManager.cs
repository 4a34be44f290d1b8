/*
 * Runs one gameplay scene. It sets the frame rate and sleep settings, mirrors item counts, score,
 * wave and lives into the HUD, and each frame turns taps into hits on zombies or brain pickups and
 * the back key into unpausing. ReceiveDamage lowers lives; at zero it sets isDead, freezes time
 * and shows the game over panel, from which RestoreLives trades 10 brains for three lives. Pausing
 * and game over both set Time.timeScale to 0, so the waits that resume play use real time. Sharing
 * captures a screenshot and sends it through an Android share intent.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    #region Public and private variables

    public static GameManager Instance;

    public AudioManager audioManager;
    public PoolControl poolControl;
    public PlaceItem placeItem;
    public GamePanelsControl _gamePanelsControl;

    [SerializeField]
    private Text[] _items = new Text[3];
    [SerializeField]
    private Text _score;
    [SerializeField]
    private Text _wave;
    [SerializeField]
    private Image[] _lives = new Image[3];
    [SerializeField]
    private Sprite[] _lifeSprites = new Sprite[2];
    [SerializeField]
    private Animator _damageScreen;
    [SerializeField]
    private AudioClip _gameOverSound;

    private bool isProcessing = false;

    [SerializeField]
    private GameObject _reviveButton;
    [SerializeField]
    private GameObject _gameTitle;

    [HideInInspector]
    public int currentScore;
    [HideInInspector]
    public int currentWave;
    [HideInInspector]
    public int brainsCollected;

    [HideInInspector]
    public int currentLives = 3;
    [HideInInspector]
    public bool isDead;

    [HideInInspector]
    public bool isPaused;
    private bool unpausing;

    private string shareText = "This is the Highscore I obtained playing Horror City Zombie Smasher, can you beat this?... Just download the game and share your highscore: \n";
    private string gameLink = "https://play.google.com/store/apps/details?id=com.example.horrorcity";
    private string subject = "My Highscore on Horror City Zombie Smasher";

    #endregion

    #region Main Functions for lifecycle

    void Awake()
    {
        // Assigned without a duplicate check or DontDestroyOnLoad, so each loaded scene's manager
        // replaces the static reference.
        Instance = this;
    }

    void Start()
    {
        AnalyticsEvent.GameStart();
        Time.timeScale = 1;
        QualitySettings.vSyncCount = 0;
        // vSync is turned off first because targetFrameRate is ignored while vSyncCount is
        // non-zero.
        Application.targetFrameRate = 30;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        _gameTitle.SetActive(false);
        SetItemVariables();
        SetScore(0, false);
        SetWave();
        SetLives();
        isDead = false;
    }

    void Update()
    {
        OnBackButtonPressed();
        OnTouch();
    }

    #endregion

    #region Property setters

    public void SetItemVariables()
    {
        _items[0].text = DataManager.Instance.barrels.ToString();
        _items[1].text = DataManager.Instance.meat.ToString();
        _items[2].text = DataManager.Instance.tnt.ToString();
    }

    public void SetScore(int points, bool add)
    {
        if (add)
        {
            currentScore += points;
        }
        else
        {
            currentScore = points;
        }
        
        _score.text = "SCORE " + currentScore;
    }
    public void SetWave()
    {
        _wave.text = "WAVE " + currentWave.ToString();
    }

    public void SetLives()
    {
        foreach (Image img in _lives)
        {
            // All icons are first set to the lost sprite, then the first currentLives are filled.
            // For example, 2 lives fills icons 0 and 1 and leaves icon 2 empty, and 0 or fewer
            // leaves all three empty.
            img.sprite = _lifeSprites[1];
        }

        for (int i = 0; i < currentLives; i++)
        {
            _lives[i].sprite = _lifeSprites[0];
        }
    }

    #endregion

    #region Actions functions for player

    public void AddBrain()
    {
        brainsCollected++;
        DataManager.Instance.brains++;
        // Saved on every pickup, so a collected brain is kept even if the run ends right after.
        DataManager.Instance.SaveData();
        AnalyticsEvent.ItemAcquired(AcquisitionType.Soft, "Gameplay", 1, "Brains", "Consumable", "Wave " + currentWave);
    }

    #endregion

    #region Other Functions

    void OnBackButtonPressed()
    {
        // The back key only resumes play. It is ignored during the 0.9 s unpause delay, so a
        // second press cannot start another unpause.
        if (isPaused && !unpausing)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                PauseUnpause();
                _gamePanelsControl.ControlPausePanel(false);
            }
        }
    }

    /// <summary>
    /// A touch in play smashes the zombie or picks the brain under it; it is ignored while paused,
    /// after game over and while an item is being placed.
    /// </summary>
    void OnTouch()
    {
        if (Input.GetMouseButtonDown(0) && !isPaused && !isDead && !placeItem._waitingForPlace)
        {
            Collider2D touched = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
            if (touched != null && touched.CompareTag("Enemy"))
            {
                touched.GetComponent<EnemyAI>().Damage(false);
            }
            else if (touched != null && touched.CompareTag("Brain"))
            {
                touched.GetComponent<Brain>().PickBrain();
            }
        }
    }

    public void PauseUnpause()
    {
        if (isPaused)
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            StartCoroutine(UnpauseGame());
        }
        else
        {
            // Pausing is refused during item placement and after game over, when timeScale is
            // already held at 0.
            if (!placeItem._waitingForPlace && !isDead)
            {
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
                Time.timeScale = 0;
                isPaused = true;
                AnalyticsEvent.ScreenVisit(ScreenName.Pause);
            }
        }
    }

    IEnumerator UnpauseGame()
    {
        unpausing = true;
        // This is a real-time wait because timeScale is still 0; play resumes 0.9 s after the
        // request.
        yield return new WaitForSecondsRealtime(0.9f);
        Time.timeScale = 1;
        isPaused = false;
        unpausing = false;
    }

    void OnApplicationFocus(bool focus)
    {
        if (!focus)
        {
            // Losing focus shows the pause panel and pauses, unless the game is already paused or
            // over.
            if (!isPaused && !isDead)
            {
                _gamePanelsControl.InstantPausePanel();
                PauseUnpause();
            }
        }
    }

    #endregion

    #region Player Damage functions

    public void ReceiveDamage()
    {
        // SetLives runs before CheckLives, so the HUD shows the last life as lost before the game
        // over panel opens.
        Handheld.Vibrate();
        _damageScreen.Play("DamageAnim");
        currentLives--;
        SetLives();
        CheckLives();
    }

    void CheckLives()
    {
        if (currentLives <= 0)
        {
            isDead = true;
            PlayerIsDead();
        }
    }

    void PlayerIsDead()
    {
        AnalyticsEvent.GameOver("Wave " + currentWave);
        audioManager.PlayAnyFx(_gameOverSound);
        // timeScale 0 stops zombie movement and scaled waits. Audio is not affected by timeScale,
        // so the music is stopped separately.
        Time.timeScale = 0;
        audioManager.StartStopMusic(false);
        _gamePanelsControl.ControlGameOverPanel(true);
    }

    public void RestoreLives()
    {
        // Needs at least 10 brains. With 9 or fewer, a popup with one OK button is shown and
        // nothing is spent.
        if (DataManager.Instance.brains >= 10)
        {
            StartCoroutine(RestoreLiveRoutine());
        }
        else
        {
            MessagePopup.ButtonType[] types = { MessagePopup.ButtonType.Ok };
            MessagePopup.Instance.ShowMessage("You need at least 10 Brains to get an extra live", 1, types, null);
        }
    }

    IEnumerator RestoreLiveRoutine()
    {
        // Brains are deducted and saved before play resumes, so the cost is stored even if the app
        // closes during the wait.
        DataManager.Instance.brains -= 10;
        DataManager.Instance.SaveData();
        AnalyticsEvent.ItemSpent(AcquisitionType.Soft, "Get Extra Live", 10, "Brains", "Consumable");
        _gamePanelsControl.ControlGameOverPanel(false);
        currentLives = 3;
        isDead = false;
        SetLives();

        // A real-time wait, since time is still frozen from game over. Music and time resume one
        // second after the panel closes.
        yield return new WaitForSecondsRealtime(1);

        audioManager.StartStopMusic(true);
        Time.timeScale = 1;
    }

    public void shareImage()
    {
        // isProcessing stops a second share from starting while a capture is still running.
        if (!isProcessing)
        {
            StartCoroutine(ShareScreenshot());
        }
    }

    IEnumerator ShareScreenshot()
    {
        // The revive button is hidden and the title shown so the capture shows the title instead.
        // The end-of-frame wait lets this change render first.
        _reviveButton.SetActive(false);
        _gameTitle.SetActive(true);
        isProcessing = true;

        yield return new WaitForEndOfFrame();

        string imgPath = Path.Combine(Application.persistentDataPath, "lastScore.png");

        // CaptureScreenshot writes asynchronously to persistentDataPath, so this polls until the
        // file exists. It retries every frame and loops forever if the file never appears. An
        // earlier share's file is deleted first, so the poll waits for this capture.
        File.Delete(imgPath);
        do 
        {
            ScreenCapture.CaptureScreenshot("lastScore.png");
            yield return null;
        }  while (!File.Exists(imgPath));

        yield return null;

        // The share intent is built only outside the Editor. In the Editor the capture is made and
        // the UI is restored.
        if (!Application.isEditor)
        {
            // create the Intent object
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");

            // call setAction setting the Intent action to ACTION_SEND
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

            // create the URI object
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + imgPath);

            // call putExtra with the uri object of the file
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);

            // call putExtra with the string message data
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText + gameLink);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);

            // set the type of file
            intentObject.Call<AndroidJavaObject>("setType", "image/png");

            // start the activity with the intent
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("startActivity", intentObject);
        }

        isProcessing = false;
        _gameTitle.SetActive(false);
        _reviveButton.SetActive(true);
    }

    #endregion
}
