using UnityEngine;

public class RandomAnimatorSpeed : MonoBehaviour
{
    Animator animator;

    // Start is called before the first frame update
    void Start()
    {
        animator = GetComponent<Animator>();
        animator.speed = Random.Range(0.3f, 1.5f);
    }
}
