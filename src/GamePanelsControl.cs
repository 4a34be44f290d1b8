/*
 * Runs the in-game pause and game-over panels. It shows and hides them through their animators and
 * locks their buttons, and the main screen buttons, while they animate. It counts up the
 * end-of-run score, best score and brains, and fades out before loading another scene. Every wait
 * uses unscaled real time, so the timings hold even when Time.timeScale is lowered. Restart and
 * return-to-menu check which panel is active to decide whose buttons to lock.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GamePanelsControl : MonoBehaviour
{
    [Header("Panel Pausa")]
    [SerializeField] private Animator _pausePanel;
    [SerializeField] private Button[] _pauseButtons;

    [Header("Panel Game Over")]
    [SerializeField] private Animator _gameOverPanel;
    [SerializeField] private Button[] _gameOverButtons;
    [SerializeField] private AudioClip _count;
    /// <summary>
    /// Set once this run's score beats the stored best; the count-up later uses it to turn the
    /// best-score text green.
    /// </summary>
    bool _newHighScore;

    [Header("Main Screen")]
    public Button[] _mainScreenButtons;

    [Header("FadeOut Panel")]
    [SerializeField] private AudioManager _audioManager;
    [SerializeField] private FadeScreenControl _fadeScreenControl;

    [Header("Game Over Stats")]
    [SerializeField] private Text[] _statsTexts = new Text[3];

    private void Awake()
    {
        // These are the opposite calls to the ones made just before a scene load, so the scene
        // opens by fading in picture and music.
        _fadeScreenControl.ScreenFade(true);
        _audioManager.FadeTheMusic(false);
    }

    private void Start()
    {
        // Both panels start hidden and are only activated by the show methods below.
        _pausePanel.gameObject.SetActive(false);
        _gameOverPanel.gameObject.SetActive(false);
    }

    public void ControlPausePanel(bool getIn)
    {
        if (getIn)
        {
            // Opening the pause panel is ignored while an item is waiting to be placed, so pausing
            // cannot interrupt placement.
            if (!GameManager.Instance.placeItem._waitingForPlace)
            {
                _pausePanel.gameObject.SetActive(true);
                StartCoroutine(ButtonControl(_pauseButtons, getIn));
            }
                
        }
        else
        {
            // Closing path: buttons stay locked for 0.9 s while the "out" animation plays, then
            // the object is switched off after 1 s.
            StartCoroutine(ButtonControl(_pauseButtons, getIn));
            _pausePanel.SetTrigger("out");
            StartCoroutine(DeactivatePanel(_pausePanel.gameObject));
        }
    }

    public void InstantPausePanel()
    {
        _pausePanel.gameObject.SetActive(true);
        // Hash 0 with normalized time 1 moves the animator's current layer-0 state to its end, so
        // the panel appears already in place without its entry animation. Unlike the animated
        // path, the pause buttons are not locked here.
        _pausePanel.Play(0, 0, 1);
        MainScreenButtons(false);
    }

    public void ControlGameOverPanel(bool getIn)
    {
        if (getIn)
        {
            _gameOverPanel.gameObject.SetActive(true);
            // The game-over buttons are hidden and revealed by the count-up itself rather than by
            // ButtonControl.
            StartCoroutine(ShowStatsOnGameOver());
        }
        else
        {
            StartCoroutine(ButtonControl(_gameOverButtons, getIn));
            _gameOverPanel.SetTrigger("out");
            StartCoroutine(DeactivatePanel(_gameOverPanel.gameObject));
        }
    }

    IEnumerator ShowStatsOnGameOver()
    {
        foreach(Text statsText in _statsTexts)
        {
            statsText.text = "0";
        }

        foreach (Button button in _gameOverButtons)
        {
            button.gameObject.SetActive(false);
        }

        // The colour is reset to black each time, because a previous new-best result may have left
        // it green.
        _statsTexts[1].color = Color.black;

        // The best score is raised and saved before counting starts, so the best-score count below
        // already shows the new value.
        if (DataManager.Instance.highScore < GameManager.Instance.currentScore)
        {
            DataManager.Instance.highScore = GameManager.Instance.currentScore;
            DataManager.Instance.SaveData();
            _newHighScore = true;
        }

        yield return new WaitForSecondsRealtime(1.25f);

        if(GameManager.Instance.currentScore > 0)
        {
            // Integer division makes this count in steps of 10. A score of 57 runs 5 ticks showing
            // 10 to 50, so the last digit is never displayed. A score under 10 leaves the text at
            // 0.
            for (int a = 0; a < (GameManager.Instance.currentScore / 10); a++)
            {
                _statsTexts[0].text = ((a + 1) * 10).ToString();
                GameManager.Instance.audioManager.PlayAnyFx(_count);
                yield return new WaitForSecondsRealtime(0.015f);
            }
        }
            
        yield return new WaitForSecondsRealtime(0.5f);

        if (DataManager.Instance.highScore > 0)
        {
            for (int b = 0; b < (DataManager.Instance.highScore / 10); b++)
            {
                _statsTexts[1].text = ((b + 1) * 10).ToString();
                GameManager.Instance.audioManager.PlayAnyFx(_count);
                yield return new WaitForSecondsRealtime(0.015f);
            }

            if (_newHighScore)
            {
                _statsTexts[1].color = new Color32(0, 192, 62, 255);
            }
        }

        yield return new WaitForSecondsRealtime(0.5f);

        if (GameManager.Instance.brainsCollected > 0)
        {
            // Brains count up one at a time with a slightly longer tick (0.035 s) than the score
            // counters.
            for (int c = 0; c < GameManager.Instance.brainsCollected; c++)
            {
                _statsTexts[2].text = (c + 1).ToString();
                GameManager.Instance.audioManager.PlayAnyFx(_count);
                yield return new WaitForSecondsRealtime(0.035f);
            }
        }

        yield return new WaitForSecondsRealtime(0.5f);

        // The buttons reappear one by one, 0.35 s apart, only after all three counters have
        // finished.
        foreach (Button button in _gameOverButtons)
        {
            button.gameObject.SetActive(true);
            yield return new WaitForSecondsRealtime(0.35f);
        }
    }

    void MainScreenButtons(bool activate)
    {
        foreach (Button item in _mainScreenButtons)
        {
            item.interactable = activate;
        }
    }

    IEnumerator ButtonControl(Button[] buttons, bool gettinIn)
    {
        // Panel buttons are locked at first in both directions and re-enabled after 0.9 s. On
        // entry the main screen buttons are locked immediately; on exit they are unlocked only
        // after the wait.
        foreach (Button item in buttons) { item.interactable = false; }

        if (gettinIn) { MainScreenButtons(false); }

        yield return new WaitForSecondsRealtime(0.9f);

        foreach (Button item in buttons) { item.interactable = true; }

        if (!gettinIn) { MainScreenButtons(true); }
    }

    IEnumerator DeactivatePanel(GameObject panel)
    {
        // One second, just past the 0.9 s button lock, so the "out" animation can finish before
        // the object is switched off.
        yield return new WaitForSecondsRealtime(1);
        panel.SetActive(false);
    }

    public void RestartGame(bool ask)
    {
        if (ask)
        {
            // With ask set, the restart only runs from the callback handed to the popup. The
            // active panel is checked when that callback fires, not when the question is asked.
            MessagePopup.Instance.ShowMessage("Are you sure you want to restart the game?", 2, new MessagePopup.ButtonType[2] { MessagePopup.ButtonType.Yes, MessagePopup.ButtonType.No }, () =>
            {
                if (_pausePanel.gameObject.activeSelf)
                {
                    StartCoroutine(RestartGameRoutine(_pauseButtons));
                }
                else if (_gameOverPanel.gameObject.activeSelf)
                {
                    StartCoroutine(RestartGameRoutine(_gameOverButtons));
                }
            });
        }
        else
        {
            // The pause panel takes priority. If neither panel is active, nothing happens.
            if (_pausePanel.gameObject.activeSelf)
            {
                StartCoroutine(RestartGameRoutine(_pauseButtons));
            }
            else if (_gameOverPanel.gameObject.activeSelf)
            {
                StartCoroutine(RestartGameRoutine(_gameOverButtons));
            }
        }
    }

    IEnumerator RestartGameRoutine(Button[] panelButtons)
    {
        // Fades picture and music out and locks the given buttons. It waits 1.7 s so the fade can
        // play, then loads build index 1, the same index the main menu loads to start a game.
        _fadeScreenControl.ScreenFade(false);
        _audioManager.FadeTheMusic(true);

        foreach (Button item in panelButtons) { item.interactable = false; }
        yield return new WaitForSecondsRealtime(1.7f);
        SceneManager.LoadSceneAsync(1);
    }

    public void ReturnToMainMenu()
    {
        if (_pausePanel.gameObject.activeSelf)
        {
            StartCoroutine(ReturnMainMenuRoutine(_pauseButtons));
        }
        else if (_gameOverPanel.gameObject.activeSelf)
        {
            StartCoroutine(ReturnMainMenuRoutine(_gameOverButtons));
        }
    }

    IEnumerator ReturnMainMenuRoutine(Button[] panelButtons)
    {
        _fadeScreenControl.ScreenFade(false);
        _audioManager.FadeTheMusic(true);

        foreach (Button item in panelButtons) { item.interactable = false; }
        yield return new WaitForSecondsRealtime(1.7f);
        // Build index 0 is the destination for returning to the menu.
        SceneManager.LoadSceneAsync(0);
    }
}
