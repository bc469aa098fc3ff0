/*
 * Animator state behaviour that only declares an owner mover and a layer hash.
 */
using UnityEngine;

public class IdleAnimationThing : StateMachineBehaviour
{
    private FirstPersonMover _owner;

    private int _idleLayerHash;
}
