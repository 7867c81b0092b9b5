using UnityEngine;

public class PianoHandler : MonoBehaviour
{
    public static bool pianoActive;
}
