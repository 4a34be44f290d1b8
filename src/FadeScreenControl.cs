/*
 * Plays a screen fade together with one walker animation. DataManager.walkerInLastScene keeps the
 * walker choice across a scene load: 0 means none is recorded, and k means index k-1. A fade uses
 * a random walker when none is recorded and the recorded one otherwise. Fade in records its choice
 * and fade out clears it. The walkers are hidden again 1.7 s of real time after each fade.
 */
using UnityEngine;
using System.Collections;

public class FadeScreenControl : MonoBehaviour
{

    private Animator _screen;
    [SerializeField]
    private Animator[] _walkers;

    void Awake()
    {
        _screen = GetComponent<Animator>();

        foreach (Animator anim in _walkers)
        {
            anim.gameObject.SetActive(false);
        }
    }

    IEnumerator DeactivateWalkers(float timeToWait)
    {
        yield return new WaitForSecondsRealtime(timeToWait);

        foreach (Animator anim in _walkers)
        {
            anim.gameObject.SetActive(false);
        }
    }

    public void ScreenFade(bool fadeOut)
    {
        int wIndex = 0;
        if (DataManager.Instance.walkerInLastScene == 0)
        {
            wIndex = Random.Range(0, _walkers.Length);
        }
        else if (DataManager.Instance.walkerInLastScene > 0)
        {
            wIndex = DataManager.Instance.walkerInLastScene - 1;
        }
        _walkers[wIndex].gameObject.SetActive(true);

        if (fadeOut)
        {
            _screen.SetTrigger("out");
            _walkers[wIndex].SetTrigger("out");
            DataManager.Instance.walkerInLastScene = 0;
        }
        else
        {
            _screen.SetTrigger("in");
            _walkers[wIndex].SetTrigger("in");
            // For example, index 2 is stored as 3, so the next fade uses index 2 again.
            DataManager.Instance.walkerInLastScene = wIndex + 1;
        }

        StartCoroutine(DeactivateWalkers(1.7f));
    }

}
