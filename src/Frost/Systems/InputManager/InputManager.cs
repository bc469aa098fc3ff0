/*
 * Tracks whether the mouse cursor is free. Enabling it unlocks and shows the cursor. Disabling it
 * locks and hides the cursor and dispatches CursorDisabled, which lets listeners react to the
 * cursor being captured.
 */
using UnityEngine;

public class InputManager : Singleton<InputManager>
{
    private bool _cursorEnabled;

    public bool IsCursorEnabled()
    {
        return _cursorEnabled;
    }

    public void SetCursorEnabled(bool value)
    {
        _cursorEnabled = value;
        if (_cursorEnabled)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
        else
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            Singleton<GlobalEventManager>.Instance.Dispatch("CursorDisabled");
        }
    }
}
