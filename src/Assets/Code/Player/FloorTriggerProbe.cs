/*
 * Sits at the bottom centre of the owner's floor collider and tells the owner whenever it overlaps
 * an Environment-tagged collider. It destroys itself once the owner dies.
 */
using UnityEngine;

public class FloorTriggerProbe : MonoBehaviour
{
	FirstPersonMover _owner;
	Collider _floorCollider;

	public void Initialize(FirstPersonMover owner, Collider floorCollider)
	{
		_owner = owner;
		_floorCollider = floorCollider;
	}

	// Support both OnTriggerStay and OnTriggerEnter
	void OnTriggerStay(Collider collider)
	{
		OnTriggerEnter(collider);
	}

	void OnTriggerEnter(Collider collider)
	{
		if (collider.tag == Tags.Environment && _owner != null && _owner.IsAlive())
		{
			_owner.OnTouchedFloor();
		}
	}

	void Update()
	{
		if (_owner != null && !_owner.IsAlive())
		{
			Destroy(gameObject);
		}
		if (_floorCollider != null)
		{
			// X and Z follow the collider's transform, while Y uses the lowest point of its
			// bounds.
			transform.position = new Vector3(_floorCollider.transform.position.x, _floorCollider.bounds.min.y, _floorCollider.transform.position.z);
		}
	}
}
