using System.Collections;
using UnityEngine;

/// <summary>
/// Pooled item: a while after it is placed it explodes, switching on its "Explosion" child for a
/// moment so the zombies it reaches take an explosion hit, then resets and deactivates for reuse.
/// </summary>
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(BoxCollider2D))]
public class Tnt : MonoBehaviour
{
    [SerializeField]
    private AudioClip _tntPlaced;
    [SerializeField]
    private AudioClip _tntExplosion;
    [SerializeField]
    private GameObject _explosion;
    [SerializeField]
    private float _timeToExplode = 2;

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
        GameManager.Instance.audioManager.PlayAnyFx(_tntPlaced);
    }

    void OnEnable()
    {
        Invoke("Explode", _timeToExplode);
    }

    /// <summary>
    /// Cancels the pending explosion so a tnt deactivated early does not explode on its next use.
    /// </summary>
    void OnDisable()
    {
        CancelInvoke("Explode");
    }

    #endregion

    #region Other Functions

    void Initialize()
    {
        transform.localPosition = Vector3.zero;
        _collider.enabled = true;
        _explosion.SetActive(false);
        _anim.ResetTrigger("explode");
    }

    void Explode()
    {
        StartCoroutine(ExplodeRoutine());
    }

    IEnumerator ExplodeRoutine()
    {
        GameManager.Instance.audioManager.PlayAnyFx(_tntExplosion);
        _collider.enabled = false;
        _anim.SetTrigger("explode");
        // The larger collider tagged "Explosion" hits the walking zombies it overlaps.
        _explosion.SetActive(true);

        // 0.45 s matches the explosion animation before the object is hidden.
        yield return new WaitForSeconds(0.45f);

        Initialize();
        gameObject.SetActive(false);
    }

    #endregion
}
