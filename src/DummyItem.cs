using UnityEngine;

/// <summary>
/// Placement preview that tells PlaceItem whether it overlaps an item or a zombie.
/// </summary>
public class DummyItem : MonoBehaviour
{
    [SerializeField]
    private PlaceItem _placeItemManager;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Barrel") ||
            other.CompareTag("Meat") ||
            other.CompareTag("Tnt") ||
            other.CompareTag("Enemy"))
        {
            _placeItemManager._overOtherItem = true;
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Barrel") ||
            other.CompareTag("Meat") ||
            other.CompareTag("Tnt") ||
            other.CompareTag("Enemy"))
        {
            // One flag, not a count, so leaving any one overlapping object clears it even if
            // another still overlaps.
            _placeItemManager._overOtherItem = false;
        }
    }
}
