using UnityEngine;

/// <summary>
/// A sword or bow in a robot's hand. Dropped (its arm cut off, or its owner dead), what is seen of it falls away as
/// garbage; a weapon the robot did not show is lost with it.
/// </summary>
public class WeaponModel : MonoBehaviour
{
    public WeaponType WeaponType;
    public Transform Model;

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
        if (!gameObject.activeSelf)
        {
            return;
        }

        GameObject droppedWeapon = new GameObject();
        droppedWeapon.name = "DroppedWeapon";
        droppedWeapon.transform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, false);
        droppedWeapon.transform.position = Model.position;
        droppedWeapon.AddComponent<Rigidbody>();
        droppedWeapon.AddComponent<BoxCollider>();
        droppedWeapon.AddComponent<PlaySoundOnHitGround>().SetClip(Singleton<AudioLibrary>.Instance.SwordHitGround);
        GarbageTarget garbageTarget = droppedWeapon.AddComponent<GarbageTarget>();
        garbageTarget.State = GarbageState.ReadyToCollect;
        garbageTarget.SortingWeaponType = WeaponType;

        Model.SetParent(droppedWeapon.transform, true);
    }
}
