// Stand-in for the iTween tweening library (Bob Berkebile / Pixelplacement). Not iTween: only the calls the game makes,
// and a tween lands on its final value at once (ScaleTo sets the scale now); ShakePosition leaves the position as is.
using UnityEngine;

public class iTween : MonoBehaviour
{
    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        if (target != null) target.transform.localScale = scale;
    }

    public static void ShakePosition(GameObject target, Vector3 amount, float time) { }
}
