using UnityEngine;

/// <summary>
/// Places the items of the inventory: an item button arms the placement, a touch shows the dummy
/// where the item would go and the release drops the item from its pool there, unless the dummy
/// is over another item or a zombie.
/// </summary>
public class PlaceItem : MonoBehaviour
{
    [SerializeField] private GameObject _dummy;

    [HideInInspector]
    public bool _waitingForPlace;
    [HideInInspector]
    public bool _overOtherItem;

    // 0 barrel, 1 meat, 2 tnt, the order of GameManager's item texts; their pools are 2, 3 and 4.
    private int _selectedItem;

    #region Main Functions for lifecycle

    void Start()
    {
        _dummy.SetActive(false);
    }

    void Update()
    {
        if (_waitingForPlace)
        {
            if (Input.GetMouseButtonDown(0))
            {
                _dummy.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                _dummy.SetActive(true);
            }
            else if (Input.GetMouseButtonUp(0) && _dummy.activeSelf)
            {
                // A refused spot keeps the placement armed so another spot can be tried.
                if (!_overOtherItem)
                {
                    Place();
                }
                _dummy.SetActive(false);
            }
        }
    }

    #endregion

    #region Other Functions

    /// <summary>
    /// Wired to the barrel, meat and tnt buttons with 0, 1 and 2. Pressing one while placing
    /// cancels the placement.
    /// </summary>
    public void SelectItem(int item)
    {
        if (_waitingForPlace)
        {
            _waitingForPlace = false;
            _dummy.SetActive(false);
        }
        else if (ItemCount(item) > 0 && !GameManager.Instance.isPaused && !GameManager.Instance.isDead)
        {
            _selectedItem = item;
            _waitingForPlace = true;
        }
    }

    int ItemCount(int item)
    {
        if (item == 0)
        {
            return DataManager.Instance.barrels;
        }
        else if (item == 1)
        {
            return DataManager.Instance.meat;
        }
        return DataManager.Instance.tnt;
    }

    void Place()
    {
        GameManager.Instance.poolControl.GetPoolElement(_selectedItem + 2).position = _dummy.transform.position;

        if (_selectedItem == 0)
        {
            DataManager.Instance.barrels--;
        }
        else if (_selectedItem == 1)
        {
            DataManager.Instance.meat--;
        }
        else
        {
            DataManager.Instance.tnt--;
        }
        DataManager.Instance.SaveData();
        GameManager.Instance.SetItemVariables();

        _waitingForPlace = false;
    }

    #endregion
}
