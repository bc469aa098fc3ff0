/*
 * A spike that rises from MinY to MaxY in UpTime seconds with blade cutting enabled, then sinks
 * back over DownTime seconds and deactivates itself. StabUp starts each cycle by resetting the
 * height and the velocity. Update moves the spike and turns it around once it passes MaxY.
 */
using UnityEngine;

public class FloorSpike : MonoBehaviour
{
    public float MinY;
    public float MaxY;
    public float UpTime;
    public float DownTime;

    private Vector3 _travelSpeed;
    private bool _goingUp;

    public void StabUp()
    {
        gameObject.SetActive(true);
        transform.localPosition = new Vector3(transform.localPosition.x, MinY, transform.localPosition.z);
        // Example: MinY -1, MaxY 0.5 and UpTime 0.25 give 1.5 / 0.25 = 6 units per second upward.
        _travelSpeed = new Vector3(0, (MaxY - MinY) / UpTime, 0);
        GetComponent<BladeCutArea>().SetSwordCuttingEnabled(true);
    }

    private void Update()
    {
        transform.localPosition += _travelSpeed * Time.deltaTime;
        if (_travelSpeed.y > 0)
        {
            if (transform.localPosition.y > MaxY)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, MaxY, transform.localPosition.z);
                // The spike clamps at the top and reverses to a negative speed, and it stops
                // cutting for the whole descent.
                _travelSpeed = new Vector3(0, (MinY - MaxY) / DownTime, 0);
                GetComponent<BladeCutArea>().SetSwordCuttingEnabled(false);
            }
        }
        else if (_travelSpeed.y < 0)
        {
            // Deactivating stops Update. The negative speed stays in place until the next StabUp
            // overwrites it.
            if (transform.localPosition.y < MinY)
            {
                gameObject.SetActive(false);
            }
        }
    }

}
