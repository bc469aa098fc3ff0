using UnityEngine;

/// <summary>
/// An unhandled error stops the game: time stands still and GameUIRoot's ErrorWindow shows the error.
/// </summary>
public class ErrorManager : Singleton<ErrorManager>
{
    private bool _hasCrashed;

    public override void Awake()
    {
        base.Awake();
        Application.logMessageReceived += onLogMessageReceived;
    }

    void OnDestroy()
    {
        Application.logMessageReceived -= onLogMessageReceived;
    }

    public bool HasCrashed()
    {
        return _hasCrashed;
    }

    private void onLogMessageReceived(string condition, string stackTrace, LogType type)
    {
        if (_hasCrashed || type != LogType.Exception)
        {
            return;
        }
        _hasCrashed = true;
        Time.timeScale = 0f;
        Singleton<GameUIRoot>.Instance.ErrorWindow.Show(condition + "\n" + stackTrace);
        Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
    }
}
