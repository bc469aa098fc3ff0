using UnityEngine;

/// <summary>
/// Moves ChildTransform opposite to LegsCollider's vertical motion from its OnEnable baseline. If
/// the legs rise 0.5, the child drops 0.5.
/// </summary>
public class EmperorHolder : MonoBehaviour
{
    public Transform LegsCollider;
    public Transform ChildTransform;

    private float _floorStartPositionY;
    private Vector3 _localPos;
    private float _localStartY;

    void OnEnable()
    {
        _floorStartPositionY = LegsCollider.localPosition.y;
        _localPos = ChildTransform.localPosition;
        _localStartY = _localPos.y;
    }

    void Update()
    {
        _localPos.y = _localStartY - (LegsCollider.localPosition.y - _floorStartPositionY);
        ChildTransform.localPosition = _localPos;
    }
}
