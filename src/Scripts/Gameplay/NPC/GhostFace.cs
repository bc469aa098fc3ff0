/*
 * Each frame, spins every face and hair point at a fixed rate and moves it by a random speed on
 * each axis, drawn fresh from the matching range. Positions are never pulled back, so a range not
 * centred on zero makes the points drift steadily.
 */
using UnityEngine;

public class GhostFace : MonoBehaviour
{
    public Transform[] FacePoints;
    public Transform[] HairPoints;

    public Vector3 FaceRotationSpeed;
    public Vector3 HairRotationSpeed;

    public MinMaxRange FaceMoveRange;
    public MinMaxRange HairMoveRange;


    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < FacePoints.Length; i++)
        {
            FacePoints[i].Rotate(FaceRotationSpeed * Time.deltaTime);
            FacePoints[i].position += new Vector3(FaceMoveRange.GetRandomValue(), FaceMoveRange.GetRandomValue(), FaceMoveRange.GetRandomValue()) * Time.deltaTime;
        }
        for (int i = 0; i < HairPoints.Length; i++)
        {
            HairPoints[i].Rotate(HairRotationSpeed * Time.deltaTime);
            HairPoints[i].position += new Vector3(HairMoveRange.GetRandomValue(), HairMoveRange.GetRandomValue(), HairMoveRange.GetRandomValue()) * Time.deltaTime;
        }
    }
}
