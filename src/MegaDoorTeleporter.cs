using UnityEngine;

public class MegaDoorTeleporter : MonoBehaviour
{
    [SerializeField]
    Transform target;

    public void TeleportPlayer()
    {
        NewPlayer.p.disabled = false;
        target.position = NewPlayer.p.transform.position;
    }
}
