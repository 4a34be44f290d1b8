/*
 * A placed barrel that plays a sound when it becomes visible and blocks zombies while its collider
 * is on. Five seconds after each activation it fades out, resets its position, collider and
 * trigger, and deactivates so it can be enabled again in the same state.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(BoxCollider2D))]
public class Barrel : MonoBehaviour
{
    [SerializeField]
    private AudioClip _barrelPlaced;

    private Animator _anim;
    private BoxCollider2D _collider;

    #region Main Functions for lifecycle

    void Awake()
    {
        _anim = GetComponent<Animator>();
        _collider = GetComponent<BoxCollider2D>();
        Initialize();
    }

    void OnBecameVisible()
    {
        GameManager.Instance.audioManager.PlayAnyFx(_barrelPlaced);
    }

    void OnEnable()
    {
        // Each activation schedules its own timeout. OnDisable cancels it so a pending call cannot
        // fire during a later activation.
        Invoke("Timeout", 5);
    }

    void OnDisable()
    {
        CancelInvoke("Timeout");
    }

    #endregion

    #region Other Functions

    void Initialize()
    {
        transform.localPosition = Vector3.zero;
        _collider.enabled = true;
        _anim.ResetTrigger("fade");
    }

    void Timeout()
    {
        StartCoroutine(TimeoutRoutine());
    }

    IEnumerator TimeoutRoutine()
    {
        // The collider goes off before the 0.45 s fade, so nothing keeps colliding with a barrel
        // that is disappearing.
        _collider.enabled = false;
        _anim.SetTrigger("fade");

        yield return new WaitForSeconds(0.45f);

        Initialize();
        gameObject.SetActive(false);
    }
        
    #endregion
}
