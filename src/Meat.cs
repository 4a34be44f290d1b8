/*
 * Handles a placed meat item that disappears after 3 seconds or as soon as it is eaten. Each exit
 * path disables the collider, plays an animation trigger and waits 0.45 s. It then resets the
 * object and deactivates it, so it can be enabled again from a clean state.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(BoxCollider2D))]
public class Meat : MonoBehaviour
{
    [SerializeField] private AudioClip _meatPlaced;
    [SerializeField] private AudioClip _meatEaten;
    private Animator _anim;
    private BoxCollider2D _collider;

    private void Awake()
    {
        _anim = GetComponent<Animator>();
        _collider = GetComponent<BoxCollider2D>();
        Initialize();
    }

    private void OnBecameVisible()
    {
        GameManager.Instance.audioManager.PlayAnyFx(_meatPlaced);
    }

    private void OnEnable()
    {
        // The 3 s timeout is scheduled on every activation and cancelled on deactivation, so a
        // reused object never carries a stale timer.
        Invoke("Timeout", 3);
    }

    private void OnDisable()
    {
        CancelInvoke("Timeout");
    }

    void Initialize()
    {
        // The item snaps back to its parent's origin and its pending triggers are cleared, so the
        // next activation starts without a queued "eaten" or "fade".
        transform.localPosition = Vector3.zero;
        _collider.enabled = true;
        _anim.ResetTrigger("eaten");
        _anim.ResetTrigger("fade");
    }

    public void Eaten()
    {
        StartCoroutine(EatenRoutine());
    }

    IEnumerator EatenRoutine()
    {
        // The timeout is cancelled first, so the fade path cannot also start while the eaten
        // animation runs.
        CancelInvoke("Timeout");
        GameManager.Instance.audioManager.PlayAnyFx(_meatEaten);
        _collider.enabled = false;
        _anim.SetTrigger("eaten");
        yield return new WaitForSeconds(0.45f);
        Initialize();
        gameObject.SetActive(false);
    }

    void Timeout()
    {
        StartCoroutine(TimeoutRoutine());
    }

    IEnumerator TimeoutRoutine()
    {
        _collider.enabled = false;
        _anim.SetTrigger("fade");
        yield return new WaitForSeconds(0.45f);
        Initialize();
        gameObject.SetActive(false);
    }
}
