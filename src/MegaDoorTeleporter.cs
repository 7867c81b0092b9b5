/*
 * Re-enables the player that OpenMegaDoor disabled and moves them to the target position.
 */
using UnityEngine;

public class MegaDoorTeleporter : MonoBehaviour
{
    [SerializeField]
    Transform target;

    public void TeleportPlayer()
    {
        NewPlayer.p.disabled = false;
        NewPlayer.p.Teleport(target.position);
    }
}
