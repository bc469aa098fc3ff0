using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Singleton that only holds debug flags, animation names and bool name lists set in the inspector.
/// Its Update is empty.
/// </summary>
public class DebugManager : Singleton<DebugManager>
{
    public bool ShowBodyPartSeams;
    public bool HideUI;
    public bool AllowCinematicTimeFreeze;
    public string PlayCommentatorSequence;
    public string UpperZoomInAnimation;
    public string LegsZoomInAnimation;
    public string[] UpperBoolsToSet;
    public string[] LowerBoolsToSet;
    
    // Update is called once per frame
    void Update()
    {
        
    }
}
