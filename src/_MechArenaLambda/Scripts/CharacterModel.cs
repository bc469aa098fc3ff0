/*
 * Gathers a character's visual parts, such as the two animators, key transforms and weapon pieces,
 * and drives the animators through calls that skip a missing animator. SetOwner links the model
 * and its sword hit area to a FirstPersonMover. The sword swing callbacks forward to that owner,
 * so SetOwner must come first. The model can also recolour and change the colliders of the
 * PicaVoxel volumes beneath it.
 */
using UnityEngine;

public class CharacterModel : MonoBehaviour
{
	public Animator UpperAnimator;
	public Animator LegsAnimator;
	public Transform TorsoTransform;
	public Transform SpineTransform;
	public Transform LegsTransform;
	public Transform FloorCollider;
	public Color PatternColor;

	public Transform SwordTransform;
	public SwordHitArea SwordHitArea;
	public Transform BowTransform;
	public Transform ArrowHolder;

	public JetpackVFX JetpackVFX;

	public ConstructionProps ConstructionProps;

	private FirstPersonMover _owner;

	public void SetOwner(FirstPersonMover owner)
	{
		_owner = owner;
		SwordHitArea.Owner = owner;
	}

	public void OnSwordCutFinished()
	{
        _owner.OnSwordCutFinished();
    }

    public void OnSwordSwingStarted()
    {
        _owner.OnSwordSwingStarted();
    }

    /// <summary>
    /// Restarts the named state on layer 0 from its beginning, even if it is already playing.
    /// Without an upper animator the call does nothing.
    /// </summary>
    public void PlayUpper(string animationName)
    {
		if (UpperAnimator != null)
		{
			UpperAnimator.Play(animationName, 0, 0f);
		}
	}

	public void PlayLegs(string animationName)
	{
		if (LegsAnimator != null)
		{
			LegsAnimator.Play(animationName, 0, 0f);
		}
	}

	public void SetUpperBool(string property, bool value)
	{
		if (UpperAnimator != null)
		{
			UpperAnimator.SetBool(property, value);
		}
	}

	public void SetUpperFloat(string property, float value)
	{
		if (UpperAnimator != null)
		{
			UpperAnimator.SetFloat(property, value);
		}
	}

	public void SetLegsBool(string property, bool value)
	{
		if (LegsAnimator != null)
		{
			LegsAnimator.SetBool(property, value);
		}
	}

	public Vector3 GetCenterOfChestPosition()
	{
        Vector3 result = TorsoTransform.position;
        // The chest point sits 0.2 units above the torso transform.
        result.y += 0.2f;
        return result;
    }

    public void DestroyConstructionProps()
    {
        if (ConstructionProps != null)
        {
            Destroy(ConstructionProps.gameObject);
        }
    }

    /// <summary>
    /// Swaps PatternColor for newColor in each voxel volume under this model.
    /// GetComponentsInChildren without includeInactive finds volumes on active objects only.
    /// </summary>
    public void OverridePatternColor(Color newColor)
    {
        PicaVoxel.Volume[] volumes = transform.GetComponentsInChildren<PicaVoxel.Volume>();
        for (int i = 0; i < volumes.Length; i++)
        {
            ReplaceVoxelColor.ReplaceColors(volumes[i], PatternColor, newColor);
        }
    }

    /// <summary>
    /// Turns every found voxel volume's collider into a solid convex mesh collider.
    /// </summary>
    public void MakeAllCollidersNonTriggers()
    {
        PicaVoxel.Volume[] volumes = transform.GetComponentsInChildren<PicaVoxel.Volume>();
        for (int i = 0; i < volumes.Length; i++)
        {
            volumes[i].CollisionTrigger = false;
            volumes[i].ChangeCollisionMode(PicaVoxel.CollisionMode.MeshColliderConvex);
        }
    }
}
