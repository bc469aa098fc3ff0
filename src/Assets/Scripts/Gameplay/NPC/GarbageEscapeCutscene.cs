/*
 * Drives an escape cutscene timed by an animator. StartCutscene counts an escaped human and plays
 * the Escape state. The other public methods run at points in that animation: they hand the player
 * to the cutscene, animate its legs and upper body, move it onto the barge and finally show the
 * ghost win scene. StartSynchingPlayerCamera caches the player transform and character model that
 * the later steps use, so it must run before them.
 */
using UnityEngine;

public class GarbageEscapeCutscene : MonoBehaviour
{
    public Camera CutSceneCamera;
    public Transform PlayerFollowTarget;
    public float InitialMoveTime;
    public Transform EscapeBargeTransform;
    public GhostWin1Cutscene GhostWinScene;

    private bool _isPlaying;
    private CharacterModel _playerCharacterModel;
    private Transform _playerTransform;

    // Use this for initialization
    void Start()
    {
        CleanUpCutscene();
    }

    public void CleanUpCutscene()
    {
        // Destroys whatever was parented under the follow target and the cutscene camera. This is
        // also the only place that resets the playing flag, so StartCutscene can run again only
        // after it.
        TransformUtils.DestroyAllChildren(PlayerFollowTarget);
        TransformUtils.DestroyAllChildren(CutSceneCamera.transform);
        _isPlaying = false;
    }

    public void StartCutscene()
    {
        if (_isPlaying)
        {
            return;
        }

        _isPlaying = true;

        Singleton<MetagameProgressManager>.Instance.IncreaseNumHumansEscaped();

        // Layer 0 at normalized time 0 restarts the Escape state from its first frame.
        GetComponent<Animator>().Play("Escape", 0, 0);
    }

    public void StartSynchingPlayerCamera() //called manually from animation frame
    {
        FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();

        // The camera move and the player's slide to the follow target both use InitialMoveTime, so
        // they finish together.
        player.ReparentCamera(CutSceneCamera.transform, InitialMoveTime, null);
        player.GetComponent<PlayerInputController>().enabled = false;
        
        player.GetComponent<Rigidbody>().isKinematic = true;
        // Made kinematic and fully frozen so physics cannot pull the player away from the animated
        // follow target.
        player.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;

        // Keeps the player's world pose when reparenting. MoveLocalToZero then slides it onto the
        // target's origin.
        player.transform.SetParent(PlayerFollowTarget, true);
        MoveLocalToZero moveToZero = player.gameObject.AddComponent<MoveLocalToZero>();
        moveToZero.StartMoving(InitialMoveTime);

        player.enabled = false;

        _playerTransform = player.transform;
        _playerCharacterModel = player.GetCharacterModel();
        // Clears jump states left over from gameplay before StartRunning and StartJumping set
        // their own.
        _playerCharacterModel.SetUpperBool("IsJumping", false);
        _playerCharacterModel.SetUpperBool("StrikeAirCleave", false);
        _playerCharacterModel.SetLegsBool("IsJumping", false);

        Singleton<GameUIRoot>.Instance.EnergyUI.Hide();
        Singleton<GameUIRoot>.Instance.CloneUI.Hide();
    }

    public void StartRunning() //called manually from animation frame
    {
        _playerCharacterModel.SetUpperBool("IsMoving", true);
        _playerCharacterModel.SetLegsBool("IsMoving", true);
    }

    public void StopRunning() //called manually from animation frame
    {
        _playerCharacterModel.SetUpperBool("IsMoving", false);
        _playerCharacterModel.SetLegsBool("IsMoving", false);
    }

    public void StartJumping() //called manually from animation frame
    {
        _playerCharacterModel.SetLegsBool("IsJumping", true);
        _playerCharacterModel.PlayLegs("Jump");
    }

    public void StopJumping() //called manually from animation frame
    {
        _playerCharacterModel.SetLegsBool("IsJumping", false);
    }

    public void ReparentPlayerToBarge() //called manually from animation frame
    {
        _playerTransform.SetParent(EscapeBargeTransform, true);
    }

    public void ShowGhostWinScene()
    {
        // Turns off the main camera's object and enables the cutscene camera before the win scene
        // starts.
        Camera.main.gameObject.SetActive(false);
        CutSceneCamera.enabled = true;
        GhostWinScene.StartCutscene();
    }
}
