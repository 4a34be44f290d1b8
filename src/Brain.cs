/*
 * A collectable that disappears after 3 s unless it is tapped. A tap plays a sound, credits the
 * brain through GameManager and plays the pick animation. Both paths disable the collider, wait
 * 0.45 s for the animation, then reset and deactivate.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(BoxCollider2D))]
public class Brain : MonoBehaviour
{
    [SerializeField]
    private AudioClip _pickBrainSound;

    private Animator _anim;
    private BoxCollider2D _collider;

    #region Main Functions for lifecycle

    void Awake()
    {
        _anim = GetComponent<Animator>();
        _collider = GetComponent<BoxCollider2D>();
        Initialize();
    }

    void OnEnable()
    {
        Invoke("BrainUnpicked", 3);
    }

    void OnDisable()
    {
        CancelInvoke("BrainUnpicked");
    }

    #endregion

    #region Other Functions

    void Initialize()
    {
        transform.localPosition = Vector3.zero;
        _collider.enabled = true;

        _anim.ResetTrigger("pick");
        _anim.ResetTrigger("unpick");
    }

    void BrainUnpicked()
    {
        StartCoroutine(BrainUnpickedRoutine());
    }

    IEnumerator BrainUnpickedRoutine()
    {
        _collider.enabled = false;
        _anim.SetTrigger("unpick");

        yield return new WaitForSeconds(0.45f);

        Initialize();
        gameObject.SetActive(false);
    }

    public void PickBrain()
    {
        StartCoroutine(PickBrainRoutine());
    }

    IEnumerator PickBrainRoutine()
    {
        // Cancels the pending timeout so the unpick routine cannot also run on a brain that is
        // being picked.
        CancelInvoke("BrainUnpicked");
        GameManager.Instance.audioManager.PlayAnyFx(_pickBrainSound);
        // With the collider off, the OverlapPoint lookup in GameManager no longer finds this
        // brain, so it cannot be credited twice during the animation.
        _collider.enabled = false;
        _anim.SetTrigger("pick");
        GameManager.Instance.AddBrain();

        yield return new WaitForSeconds(0.45f);

        Initialize();
        gameObject.SetActive(false);
    }

    #endregion
}
