using UnityEngine;

// The arrows in the arena that show the way out to the garbage escape.
public class ArenaArrowManager : Singleton<ArenaArrowManager>
{
    public GameObject GarbageEscapeArrows;
}
