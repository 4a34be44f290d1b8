using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends the zombies in waves. Each wave raises GameManager's wave, brings one zombie more than the
/// last from pool 0 just above the view at a random x, and a boss from pool 1 every fifth wave; the
/// next wave starts once they are all gone. Waits use scaled time, so pause and game over hold the
/// waves.
/// </summary>
public class WaveControl : MonoBehaviour
{
    [SerializeField]
    private int _firstWaveZombies = 3;
    [SerializeField]
    private float _timeBetweenZombies = 1.2f;
    [SerializeField]
    private float _timeBetweenWaves = 2;
    [SerializeField]
    private float _spawnHeight = 5.6f;
    [SerializeField]
    private float _spawnHalfWidth = 2.5f;

    private List<GameObject> _waveZombies = new List<GameObject>();

    #region Main Functions for lifecycle

    void Start()
    {
        StartCoroutine(WavesRoutine());
    }

    #endregion

    #region Other Functions

    IEnumerator WavesRoutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(_timeBetweenWaves);

            GameManager.Instance.currentWave++;
            GameManager.Instance.SetWave();

            int zombies = _firstWaveZombies + GameManager.Instance.currentWave - 1;
            for (int a = 0; a < zombies; a++)
            {
                Spawn(0);
                yield return new WaitForSeconds(_timeBetweenZombies);
            }

            if (GameManager.Instance.currentWave % 5 == 0)
            {
                Spawn(1);
            }

            // Killed or walked out, a zombie deactivates itself back into its pool.
            while (_waveZombies.Exists(z => z.activeSelf))
            {
                yield return null;
            }
            _waveZombies.Clear();
        }
    }

    void Spawn(int pool)
    {
        Transform zombie = GameManager.Instance.poolControl.GetPoolElement(pool);
        zombie.position = new Vector3(Random.Range(-_spawnHalfWidth, _spawnHalfWidth), _spawnHeight, 0);
        _waveZombies.Add(zombie.gameObject);
    }

    #endregion
}
