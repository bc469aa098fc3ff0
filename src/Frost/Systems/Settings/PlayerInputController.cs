/*
 * Copies keyboard and mouse state into the Character on the same object every frame. It also lets
 * the 1 and 2 keys switch a FirstPersonMover's weapon when one is present. Input is ignored for
 * half a second after Start and after each CursorDisabled event, and for as long as InputManager
 * reports the cursor enabled. OnDestroy unregisters the CursorDisabled listener added in Start.
 */
using UnityEngine;

public class PlayerInputController : MonoBehaviour
{
    private Character _character;

    private FirstPersonMover _firstPersonMover;

    private float _timeToActivate;

    private void Start()
    {
        _character = GetComponent<Character>();
        _firstPersonMover = GetComponent<FirstPersonMover>();
        if (_firstPersonMover != null)
        {
            _firstPersonMover.SetEquippedWeaponType(WeaponType.Sword);
        }
        // The half-second gate, measured against Time.time, is restarted by each CursorDisabled
        // event.
        _timeToActivate = Time.time + 0.5f;
        Singleton<GlobalEventManager>.Instance.AddEventListener("CursorDisabled", onCursorDisabled);
    }

    private void OnDestroy()
    {
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("CursorDisabled", onCursorDisabled);
    }

    private void onCursorDisabled()
    {
        _timeToActivate = Time.time + 0.5f;
    }

    private void Update()
    {
        // While gated, no setter is called at all, so the Character keeps whatever values were
        // last set.
        if (Time.time < _timeToActivate || Singleton<InputManager>.Instance.IsCursorEnabled())
        {
            return;
        }
        float sensitivity = Singleton<SettingsManager>.Instance.GetMouseSensitivity();
        // Invert affects only the vertical axis. With sensitivity 2 and a mouse Y of 0.5, the
        // value sent is 1 normally and -1 inverted.
        int invertMouseFactor = Singleton<SettingsManager>.Instance.GetInvertMouse() ? -1 : 1;
        // Movement keys report held state, while jump reports only the frame the key went down.
        _character.SetUpKeyDown(Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow));
        _character.SetDownKeyDown(Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow));
        _character.SetRightKeyDown(Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow));
        _character.SetLeftKeyDown(Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow));
        _character.SetJumpKeyDown(Input.GetKeyDown(KeyCode.Space));
        _character.SetVerticalCursorMovement(Input.GetAxis("Mouse Y") * sensitivity * invertMouseFactor);
        _character.SetHorizontalCursorMovement(Input.GetAxis("Mouse X") * sensitivity);
        _character.SetAttackKeyDown(Input.GetMouseButtonDown(0));
        _character.SetAttackKeyUp(Input.GetMouseButtonUp(0));
        _character.SetAttackKeyHeld(Input.GetMouseButton(0));
        _character.SetSecondAttackKeyDown(Input.GetMouseButtonDown(1));
        _character.SetSecondAttackKeyUp(Input.GetMouseButtonUp(1));
        _character.SetSecondAttackKeyHeld(Input.GetMouseButton(1));
        _character.SetJetPackKeyDown(Input.GetKey(KeyCode.LeftShift));
        if (_firstPersonMover != null)
        {
            // If both keys are pressed in the same frame, the bow wins because it is checked
            // second.
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                _firstPersonMover.SetEquippedWeaponType(WeaponType.Sword);
            }
            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                _firstPersonMover.SetEquippedWeaponType(WeaponType.Bow);
            }
        }
    }
}
