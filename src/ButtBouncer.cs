/*
 * Makes an object bounce the player and squash its sprite whenever its Stepper fires step actions.
 * Update hooks PlayerBounce and BounceAnim into the Stepper delegate. BounceAnim starts a damped
 * spring in velocity and scale, and Update advances it through Bounce each frame until velocity
 * almost stops, then resets the sprite.
 */
using UnityEngine;

public class ButtBouncer : MonoBehaviour
{
    [SerializeField]
    Transform img;

    Stepper s;

    float acceleration;
    float velocity;
    float scale;
    bool isBouncing;

    float damping = 0.1f;
    [SerializeField]
    float bouncePower = 17;

    // Start is called before the first frame update
    void Start()
    {
        s = GetComponent<Stepper>();
    }

    // Update is called once per frame
    void Update()
    {
        // The handlers are added only while the delegate is empty, so they are subscribed once
        // rather than every frame.
        if (s.stepActions == null)
        {
            s.stepActions += PlayerBounce;
            s.stepActions += BounceAnim;
        }
        
        if (isBouncing)
        {
            if (Mathf.Abs(velocity) < 0.00001f)
            {
                isBouncing = false;
                img.localScale = Vector3.one;
            }
            else
                Bounce();
        }
    }

    void BounceAnim()
    {
        img.localScale = Vector3.one;
        velocity = 0.05f;
        isBouncing = true;
    }

    void PlayerBounce()
    {
        PlayerStats.p.GetComponent<NewPlayer>().ForceJump(bouncePower);
    }

    void Bounce()
    {
        float a = Time.deltaTime * scale + (velocity * damping);
        acceleration = -a;

        scale = Mathf.Max(-1, scale + velocity);
        velocity += acceleration;
        // Width grows by scale and height shrinks by its reciprocal, which keeps the area
        // constant; for example, scale 0.05 gives 1.05 by about 0.952.
        img.localScale = new Vector3(scale + 1, 1 / (scale + 1), 1);
    }
}
