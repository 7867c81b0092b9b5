/*
 * Shows a bird sprite that bobs in place while caged and, once freed, trails the player at a
 * floating offset mirrored by the player's facing direction. Start registers the first instance in
 * the static b, caches the player, stores the starting position as rootOffset and starts a
 * repeating frame cycle. Update eases flip toward the player's facing, then runs either the caged
 * bob or the flutter-and-follow pair. FreeBird switches modes and makes rootOffset
 * player-relative. SetHook attaches an object named "Insulin Graphic" to the bird, and SwingHook
 * tilts it by the horizontal speed dir that FollowPlayer computes.
 */
using UnityEngine;

public class Bird : MonoBehaviour {
    [SerializeField]
    Sprite[] frames;
    [SerializeField]
    float animSpeed;
    [SerializeField]
    AudioClip gateUnlock;
    int animFrame;

    [SerializeField] Vector2 rootOffset;
    Vector2 offset;

    Transform player;
    [SerializeField] bool free;
    /// <summary>
    /// Holds the first Bird to run Start; any later instance destroys its own GameObject there.
    /// </summary>
    public static Bird b;
    float dist;
    float speed;
    float flip;
    float dir;
    /// <summary>
    /// minDist is compared with a squared distance, so 0.5 here means about 0.71 world units.
    /// </summary>
    float minSpeed = 0.5f, maxSpeed = 2f, minDist = 0.5f;

    Transform hook;
    // Start is called before the first frame update
    void Start() {
        if (b == null) {
            b = this;
        } else {
            Destroy(gameObject);
        }
        player = GameObject.Find("Player").transform;
        // While caged, rootOffset is an absolute world position; FreeBird later replaces it with
        // an offset from the player.
        rootOffset = transform.position;
        offset = rootOffset;
        InvokeRepeating("Animate", 0, animSpeed);
    }

    // Update is called once per frame
    void Update() {
        // Easing at rate 5 per second slides the follow offset to the other side of the player
        // instead of snapping it across.
        flip = Mathf.Lerp(flip, player.GetComponent<NewPlayer>().faceDir, Time.deltaTime * 5);
        if (free) {
            Flutter();
            FollowPlayer();
        } else {
            CagedFlutter();
        }
        if (hook != null) {
            SwingHook();
        }
    }

    void Flutter() {
        offset.y = rootOffset.y + Mathf.Sin(Time.time * 3f) / 1.5f;
        // For example, after FreeBird sets rootOffset (-0.75, 0.75) with flip at 1, x swings
        // between -1.25 and -0.25 and y between about 0.08 and 1.42.
        offset.x = flip * rootOffset.x + Mathf.Cos(Time.time * 1.15f) / 2;
    }

    void Animate() {
        // Wraps back to 0 after the last sprite, so four frames play 0, 1, 2, 3, 0.
        animFrame = (animFrame + 1) % frames.Length;
        GetComponent<SpriteRenderer>().sprite = frames[animFrame];
    }

    void CagedFlutter() {
        offset.y = rootOffset.y + Mathf.Sin(Time.time * 3f) / 6f;
        // x stays at rootOffset.x, so the caged bird only bobs vertically by up to 1/6 unit.
        transform.position = offset;
    }

    public void FreeBird() {
        free = true;
        AudioPool.PlayOneShot(gateUnlock);
        b.transform.SetParent(null);
        if (this == b) DontDestroyOnLoad(this);
        GetComponent<SpriteRenderer>().sortingLayerName = "Player";
        GetComponent<SpriteRenderer>().sortingOrder = 0;
        GetComponent<DialogueParser>().enabled = false;
        GetComponent<DialogueTrigger>().enabled = false;
        // From here on, the offset is 0.75 left of and 0.75 above the player before flip is
        // applied.
        rootOffset = new Vector2(-0.75f, 0.75f);
    }

    public void SetHook(bool enable) {
        if (enable) {
            hook = GameObject.Find("Insulin Graphic").transform;
            hook.GetComponent<Spine.Unity.BoneFollower>().enabled = false;
            hook.localScale *= 0.75f;
            hook.SetParent(b.transform);
			// Zeroing the local position after parenting puts the hook at the bird's pivot.
			hook.localPosition = Vector3.zero;
            hook.GetComponentInChildren<SpriteRenderer>().sortingLayerName =  GetComponent<SpriteRenderer>().sortingLayerName;
            hook.GetComponentInChildren<SpriteRenderer>().sortingOrder =  GetComponent<SpriteRenderer>().sortingOrder;

        } else {
            Destroy(hook.gameObject);
            hook = null;
        }
    }

    void FollowPlayer() {
        Vector2 playerPos = (Vector2)player.position + offset;
        dist = ((Vector2)transform.position - playerPos).sqrMagnitude;
        // speed eases toward maxSpeed while the bird is far from its target and toward minSpeed
        // once it is close.
        if (dist > minDist) speed = Mathf.Lerp(speed, maxSpeed, Time.deltaTime);
        else speed = Mathf.Lerp(speed, minSpeed, Time.deltaTime);
        // Moves a fraction deltaTime*speed of the remaining gap each frame; at 60 fps with speed
        // 2, that is about 3.3%.
        Vector3 newPos = Vector2.Lerp(transform.position, player.position + (Vector3)offset, Time.deltaTime*speed);
        // Positive when the bird moves left; SwingHook multiplies this by 5 to get the tilt angle,
        // so 2 units/s gives 10 degrees.
        dir = (transform.position.x - newPos.x) / Time.deltaTime;
        transform.position = newPos;
    }

    void SwingHook() {
        hook.localRotation = Quaternion.Lerp(hook.localRotation, Quaternion.Euler(new Vector3(0, 0, dir*5)), Time.deltaTime);
    }
}
