/// <summary>
/// How an ITweenMover moves: the time the whole tween takes, in game seconds.
/// </summary>
[System.Serializable]
public class ITweenHash
{
    public float TimeToTravel;
}
