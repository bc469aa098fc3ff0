/*
 * Swaps a character's upper and legs animator controllers for construction ones, saves the
 * originals, and later restores each layer separately.
 */
using UnityEngine;

public class ConstructionProps : MonoBehaviour
{
    public RuntimeAnimatorController UpperConstructionController;
    public RuntimeAnimatorController LowerConstructionController;

    private RuntimeAnimatorController _originalUpperController;
    private RuntimeAnimatorController _originalLegsController;
    private CharacterModel _characterModel;

    /// <summary>
    /// Must run before either restore method, because both read the model and the controllers saved
    /// here. A second call without restoring in between would save the construction controllers as
    /// the originals.
    /// </summary>
    public void OverrideAnimationControllers(FirstPersonMover firstPersonMover)
    {
        _characterModel = firstPersonMover.GetCharacterModel();
        _originalUpperController = _characterModel.UpperAnimator.runtimeAnimatorController;
        _originalLegsController = _characterModel.LegsAnimator.runtimeAnimatorController;

        _characterModel.UpperAnimator.runtimeAnimatorController = UpperConstructionController;
        _characterModel.LegsAnimator.runtimeAnimatorController = LowerConstructionController;
    }

    /// <summary>
    /// Legs and upper body are restored separately so callers can return them at different moments.
    /// </summary>
    public void RestoreLegsAnimator()
    {
        _characterModel.LegsAnimator.runtimeAnimatorController = _originalLegsController;
    }

    public void RestoreUpperAnimator()
    {
        _characterModel.UpperAnimator.runtimeAnimatorController = _originalUpperController;
    }
}
