/*
 * A singleton with no members of its own. The sorter and the manager use it as the parent for
 * garbage they release.
 */
using UnityEngine;

public class GarbageWorldRoot : Singleton<GarbageWorldRoot>
{

}
