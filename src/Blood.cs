/*
 * A short-lived effect: 1.5 s after being enabled it plays its fade animation, then after 0.45 s
 * it resets and deactivates for reuse.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class Blood : MonoBehaviour
{
    private Animator _anim;

    #region Main Functions for lifecycle

    void Awake()
    {
        _anim = GetComponent<Animator>();
        Initialize();
    }
       
    void OnEnable()
    {
        Invoke("Timeout", 1.5f);
    }

    void OnDisable()
    {
        // Cancelling here stops a timeout from an earlier activation from firing after the object
        // is enabled again.
        CancelInvoke("Timeout");
    }

    #endregion

    #region Other Functions

    void Initialize()
    {
        transform.localPosition = Vector3.zero;

        _anim.ResetTrigger("fade");
    }

    void Timeout()
    {
        StartCoroutine(TimeoutRoutine());
    }

    IEnumerator TimeoutRoutine()
    {
        _anim.SetTrigger("fade");

        yield return new WaitForSeconds(0.45f);

        Initialize();
        gameObject.SetActive(false);
    }

    #endregion
}
