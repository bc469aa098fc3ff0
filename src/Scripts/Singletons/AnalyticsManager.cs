using UnityEngine;

// Stand-in for the analytics service the game reported to: no service is rebuilt, exits are only logged.
public class AnalyticsManager : Singleton<AnalyticsManager>
{
    public void OnExitGame()
    {
        Debug.Log("Analytics: game exited");
    }
}
