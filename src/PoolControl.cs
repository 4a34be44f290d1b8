using UnityEngine;

/// <summary>
/// Pools of reusable objects, each a parent whose children are switched on instead of
/// instantiated. Indices: 0 zombie, 1 boss zombie, 2 barrel, 3 meat, 4 tnt, 9 blood, 10 brain.
/// </summary>
public class PoolControl : MonoBehaviour
{
    [SerializeField] private Transform[] _pools;

    /// <summary>
    /// Activates the first inactive element of the pool; when all are in use the first one is
    /// taken again.
    /// </summary>
    public Transform GetPoolElement(int poolIndex)
    {
        foreach (Transform element in _pools[poolIndex])
        {
            if (!element.gameObject.activeSelf)
            {
                element.gameObject.SetActive(true);
                return element;
            }
        }

        return _pools[poolIndex].GetChild(0);
    }
}
