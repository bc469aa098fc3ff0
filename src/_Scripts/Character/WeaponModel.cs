using UnityEngine;

/// <summary>
/// A sword or bow in a robot's hand. Dropped (its arm cut off, or its owner dead), it falls away as garbage.
/// </summary>
public class WeaponModel : MonoBehaviour
{
    public WeaponType WeaponType;

    private bool _isDropped;

    public bool IsWeaponDropped()
    {
        return _isDropped;
    }

    public void DropWeapon()
    {
        if (_isDropped)
        {
            return;
        }
        _isDropped = true;

        GameObject droppedWeapon = new GameObject();
        droppedWeapon.name = "DroppedWeapon";
        droppedWeapon.transform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, false);
        droppedWeapon.transform.position = transform.position;
        droppedWeapon.AddComponent<Rigidbody>();
        GarbageTarget garbageTarget = droppedWeapon.AddComponent<GarbageTarget>();
        garbageTarget.State = GarbageState.ReadyToCollect;
        garbageTarget.SortingWeaponType = WeaponType;

        transform.SetParent(droppedWeapon.transform, true);
        gameObject.SetActive(true);
    }
}
