/*
 * A pooled zombie that moves down the screen each frame until it is killed, stopped by a barrel,
 * or reaches an Outside trigger, where it costs a life and deactivates. OnEnable rolls its
 * toughness and speed from the current wave. Becoming visible plays a sound and starts a random
 * immunity window. Taps routed through GameManager and Explosion triggers call Damage, which
 * either flashes the zombie red briefly or runs the death sequence. InitializeEnemy restores every
 * field before each deactivation.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(SpriteRenderer))]
public class EnemyAI : MonoBehaviour
{
    [SerializeField]
    private bool _bossLikeZombie;
    [SerializeField]
    private AudioClip _zombieAppear;
    [SerializeField]
    private AudioClip _zombieDie;

    private Animator _anim;
    private BoxCollider2D _collider;
    private SpriteRenderer _renderer;

    private float _speed;
    [SerializeField]
    private float _initialSpeed = 1.3f;
    private int _initialLayer;
    
    private Color _initialColor = Color.white;
    private int _hitsToKill = 1;
    private int _hitsSoFar = 0;
    private bool _immune;
    private bool _dead;

    [HideInInspector]
    public bool _hasToWalk;

    #region Main Functions for lifecycle

    void Awake()
    {
        _anim = GetComponent<Animator>();
        _collider = GetComponent<BoxCollider2D>();
        _renderer = GetComponent<SpriteRenderer>();
        if (_bossLikeZombie)
        {
            _initialColor = _renderer.color;
        }

        _initialLayer = _renderer.sortingOrder;

        InitializeEnemy();
    }

    void Update()
    {
        if (_hasToWalk)
        {
            transform.Translate(Vector3.down * _speed * Time.deltaTime);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Triggers are handled only while walking, so a zombie that is stopped at a barrel or
        // dying ignores meat, outside and explosion triggers.
        if (_hasToWalk)
        {
            if (other.CompareTag("Meat"))
            {
                other.GetComponent<Meat>().Eaten();
                _anim.speed = 0.7f;
                // Meat slows the walk to 40% of the base speed, so the default 1.3 becomes 0.52,
                // until the next enable recomputes it.
                _speed = 0.4f * _initialSpeed;
            }
            else if (other.CompareTag("Barrel"))
            {
                _hasToWalk = false;
            }
            else if (other.CompareTag("Outside"))
            {
                DamagePlayer();
                InitializeEnemy();
                gameObject.SetActive(false);
            }
            else if (other.CompareTag("Explosion"))
            {
                Damage(true);
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Barrel"))
        {
            // The _dead flag keeps a dying zombie in place when its barrel disappears.
            if (!_dead)
            {
                _hasToWalk = true;
            }
        }
    }

    void OnEnable()
    {
        // After game over, no stats are rolled and _hasToWalk stays false, so a zombie enabled
        // then does not move.
        if (!GameManager.Instance.isDead)
        {
            if (_bossLikeZombie)
            {
                _hitsToKill = 3;
                // Boss speed grows by 0.0015 for each wave after the first. With the default 1.3
                // at wave 11 this gives 1.3 + 10 × 0.0015 = 1.315.
                _speed = _initialSpeed + (GameManager.Instance.currentWave - 1) * 0.0015f;
            }
            else
            {
                // Each roll is 0 to 9. A regular zombie has a 1 in 10 chance of needing two hits
                // and, independently, a 1 in 10 chance of 0.1 extra speed. At wave 11 its speed is
                // 1.33 or 1.43.
                int possibility1 = Random.Range(0, 10);
                int possibility2 = Random.Range(0, 10);
                if (possibility1 == 6)
                {
                    _hitsToKill = 2;
                }
                else
                {
                    _hitsToKill = 1;
                }

                if (possibility2 == 2)
                {
                    _speed = _initialSpeed + (GameManager.Instance.currentWave - 1) * 0.003f + 0.1f;
                }
                else
                {
                    _speed = _initialSpeed + (GameManager.Instance.currentWave - 1) * 0.003f;
                }
            }

            _hasToWalk = true;
        }
    }

    void OnBecameVisible()
    {
        GameManager.Instance.audioManager.PlayAnyFx(_zombieAppear);

        _immune = true;
        _anim.SetBool("immune", _immune);
        // Immunity lasts a random 0.95 to 2.35 s and restarts each time the renderer becomes
        // visible again.
        Invoke("LoseImmunity", Random.Range(0.95f, 2.35f));
    }

    #endregion

    #region Other Functions

    void InitializeEnemy()
    {
        transform.localPosition = Vector3.zero;
        _renderer.sortingOrder = _initialLayer;
        _anim.speed = 1.0f;
        _anim.SetBool("dead", false);
        _anim.ResetTrigger("fade");
        _collider.enabled = true;
        _renderer.color = _initialColor;
        _speed = _initialSpeed;
        _hitsSoFar = 0;
        _immune = false;
        _hasToWalk = false;
        _dead = false;
    }

    void LoseImmunity()
    {
        _immune = false;
        _anim.SetBool("immune", _immune);
        _renderer.color = _initialColor;
    }

    void DamagePlayer()
    {
        GameManager.Instance.ReceiveDamage();
    }

    public void Damage(bool explotion)
    {
        if (!_immune)
        {
            if (explotion)
            {
                // An explosion counts as two hits. It kills any regular zombie at once but leaves
                // a boss, which needs 3, one hit short.
                _hitsSoFar += 2;
            }
            else
            {
                _hitsSoFar++;
            }
            if (_hitsSoFar >= _hitsToKill)
            {
                StartCoroutine(KillEnemy());
            }
            else
            {
                StartCoroutine(TemporalDamage());
            }
        }
    }

    IEnumerator TemporalDamage()
    {
        GameManager.Instance.audioManager.PlayAnyFx(_zombieAppear);
        // The collider is off for the 0.2 s flash, so further taps and triggers cannot land during
        // it.
        _collider.enabled = false;
        _renderer.color = Color.red;
        _hasToWalk = false;
        _anim.SetBool("damaged", true);

        yield return new WaitForSeconds(0.2f);

        _anim.SetBool("damaged", false);
        _hasToWalk = true;
        _renderer.color = _initialColor;
        _collider.enabled = true;
    }

    IEnumerator KillEnemy()
    {
        _dead = true;
        if (_bossLikeZombie)
        {
            GameManager.Instance.SetScore(20, true);
        }
        else
        {
            GameManager.Instance.SetScore(10, true);
        }
        _hasToWalk = false;
        _renderer.sortingOrder = 1;
        _anim.SetBool("dead", true);
        _collider.enabled = false;
        GameManager.Instance.audioManager.PlayAnyFx(_zombieDie);
        // The roll is 0 to 6, so pool element 10 is placed after the fade with a 1 in 7 chance.
        int possibility = Random.Range(0, 7);

        yield return new WaitForSeconds(2.0f);

        // Pool element 9 is moved to the body's position once the 2 s death animation ends.
        GameManager.Instance.poolControl.GetPoolElement(9).position = transform.position;
        _anim.SetTrigger("fade");

        yield return new WaitForSeconds(0.85f);

        if (possibility == 2)
        {
            GameManager.Instance.poolControl.GetPoolElement(10).position = transform.position;
        }

        yield return null;

        InitializeEnemy();
        gameObject.SetActive(false);
    }

    #endregion
}
