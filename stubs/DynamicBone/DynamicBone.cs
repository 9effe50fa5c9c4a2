// Stand-in for the "Dynamic Bone" asset (Asset Store, global namespace): the hair/cloth bone physics
// component. The game only finds it and turns it off, so it has no members of its own.
using UnityEngine;

public class DynamicBone : MonoBehaviour
{
}
