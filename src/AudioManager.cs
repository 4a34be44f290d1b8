/*
 * Keeps two on/off switches, one for music and one for effects. Each is stored as a mixer level of
 * 0 or -80 in PlayerPrefs, applied to an exposed AudioMixer parameter and shown by swapping an
 * Image sprite. Start restores each saved level or, when none is saved, sets 0 and saves it. The
 * two level fields are the state that the toggle, icon and fade methods all read. Separately, it
 * fades, starts and stops the background AudioSource and plays one-shot effect clips for other
 * components.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using System.Collections;

public class AudioManager : MonoBehaviour
{
    [Header("Audio Mixers")]
    [SerializeField]
    private AudioMixerGroup _musicMixer;
    [SerializeField]
    private AudioMixerGroup _fxMixer;

    [Header("Audio Images")]
    public Image _musicImage;
    public Image _fxImage;

    [Header("Audio Sprites")]
    [SerializeField]
    private Sprite[] _musicSprites = new Sprite[2];
    [SerializeField]
    private Sprite[] _fxSprites = new Sprite[2];

    [Header("In Scene Audio Sources")]
    [SerializeField]
    private AudioSource _backgroundMusic;
    [SerializeField]
    private AudioSource _fxAudioSource;

    [Header("Menu Button Sound Fx")]
    [SerializeField]
    private AudioClip _menuButFx;

    /// <summary>
    /// Mixer level in decibels, where 0 means on and -80 means off. Any other stored value is
    /// folded to one of these on load.
    /// </summary>
    [HideInInspector]
    public float _musicVol;
    [HideInInspector]
    public float _fxVol;

    #region Main Functions for lifecycle

    void Start()
    {
        if (PlayerPrefs.HasKey("Unity_gmv"))
        {
            GetMusicVol();
        }
        else
        {
            ChangeMusicVol(0);
        }

        if (PlayerPrefs.HasKey("Unity_gfv"))
        {
            GetFxVol();
        }
        else
        {
            ChangeFxVol(0);
        }
    }

    #endregion

    #region Music Volume Functions

    void GetMusicVol()
    {
        _musicVol = PlayerPrefs.GetFloat("Unity_gmv");
        // Folds the stored value to the two states: 0 or above stays on, and any negative value,
        // for example -20, becomes -80.
        if (Mathf.Approximately(_musicVol, 0) || _musicVol > 0)
        {
            _musicVol = 0;
        }
        else if (_musicVol < 0)
        {
            _musicVol = -80;
        }

        // The parameter name must match one exposed on the mixer asset, or the level is not
        // applied.
        _musicMixer.audioMixer.SetFloat("MusicVol", _musicVol);

        ChangeMusicIcon();
    }

    public void ToggleMusic()
    {
        // Mathf.Approximately lets a tiny float error around 0 still count as on, so the toggle
        // always lands on one of the two states.
        if (Mathf.Approximately(_musicVol, 0) || _musicVol > 0)
        {
            ChangeMusicVol(-80);
        }
        else if (_musicVol < 0)
        {
            ChangeMusicVol(0);
        }
    }

    void ChangeMusicVol(float vol)
    {
        _musicVol = vol;

        _musicMixer.audioMixer.SetFloat("MusicVol", _musicVol);

        ChangeMusicIcon();

        // Saved after every change, so the next Start restores the same state.
        PlayerPrefs.SetFloat("Unity_gmv", _musicVol);
    }

    void ChangeMusicIcon()
    {
        // Sprite 0 is the on icon and sprite 1 the off icon.
        if (Mathf.Approximately(_musicVol, 0) || _musicVol > 0)
        {
            _musicImage.sprite = _musicSprites[0];
        }
        else if (_musicVol < 0)
        {
            _musicImage.sprite = _musicSprites[1];
        }
    }

    #endregion

    #region Fx Volume Functions

    void GetFxVol()
    {
        _fxVol = PlayerPrefs.GetFloat("Unity_gfv");
        if (Mathf.Approximately(_fxVol, 0) || _fxVol > 0)
        {
            _fxVol = 0;
        }
        else if (_fxVol < 0)
        {
            _fxVol = -80;
        }

        _fxMixer.audioMixer.SetFloat("FxVol", _fxVol);

        ChangeFxIcon();
    }

    public void ToggleFx()
    {
        if (Mathf.Approximately(_fxVol, 0) || _fxVol > 0)
        {
            ChangeFxVol(-80);
        }
        else if (_fxVol < 0)
        {
            ChangeFxVol(0);
        }
    }

    void ChangeFxVol(float vol)
    {
        _fxVol = vol;

        _fxMixer.audioMixer.SetFloat("FxVol", _fxVol);

        ChangeFxIcon();

        PlayerPrefs.SetFloat("Unity_gfv", _fxVol);
    }

    void ChangeFxIcon()
    {
        if (Mathf.Approximately(_fxVol, 0) || _fxVol > 0)
        {
            _fxImage.sprite = _fxSprites[0];
        }
        else if (_fxVol < 0)
        {
            _fxImage.sprite = _fxSprites[1];
        }
    }

    #endregion

    #region Other Functions

    public void FadeTheMusic(bool fadeOut)
    {
        // Fades only while music is on. At -80 the AudioSource volume is left as it is.
        if (_musicVol >= 0)
        {
            if (fadeOut)
            {
                StartCoroutine(FadeOutMusic());
            }
            else
            {
                StartCoroutine(FadeInMusic());
            }
        }
    }

    /// <summary>
    /// Ramps the AudioSource volume, not the mixer level, by 0.02 every 0.02 s of real time. That
    /// is about 50 steps, roughly one second, and it keeps running while Time.timeScale is 0.
    /// </summary>
    IEnumerator FadeOutMusic()
    {
        float fader = 1;
        while (fader > 0)
        {
            _backgroundMusic.volume = fader;
            yield return new WaitForSecondsRealtime(0.02f);
            fader -= 0.02f;
        }
    }

    IEnumerator FadeInMusic()
    {
        float fader = 0;
        while (fader < 1)
        {
            _backgroundMusic.volume = fader;
            yield return new WaitForSecondsRealtime(0.02f);
            fader += 0.02f;
        }
    }

    public void StartStopMusic(bool start)
    {
        if (start)
        {
            _backgroundMusic.Play();
        }
        else
        {
            _backgroundMusic.Stop();
        }
    }

    public void PlayAnyFx(AudioClip clipFx)
    {
        // PlayOneShot lets several effect clips overlap on one source instead of cutting each
        // other off.
        _fxAudioSource.PlayOneShot(clipFx);
    }

    public void PlayButtonFx()
    {
        _fxAudioSource.PlayOneShot(_menuButFx);
    }

    #endregion
}
