using UnityEngine;

/// <summary>
/// Placement preview that tells PlaceItem whether it overlaps an item or a zombie.
/// </summary>
public class DummyItem : MonoBehaviour
{
    [SerializeField]
    private PlaceItem _placeItemManager;
    // Items and zombies the preview overlaps now.
    private int _overlaps;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Barrel") ||
            other.CompareTag("Meat") ||
            other.CompareTag("Tnt") ||
            other.CompareTag("Enemy"))
        {
            _overlaps++;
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
            // Cleared only once the preview has left every overlapping object.
            _overlaps--;
            _placeItemManager._overOtherItem = _overlaps > 0;
        }
    }
}
