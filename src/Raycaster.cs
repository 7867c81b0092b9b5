using UnityEngine;

public class Raycaster
{
    public Vector2 mainOrigin;
    public Vector2 mainDirection;
    public float distance;
    public bool isGroundCast;
    public Transform parent;
    private LayerMask mask;

    public void Init(LayerMask mask, Vector2 origin, Vector2 direction, Vector2 box, Transform parent)
    {
        this.mask = mask;
        this.parent = parent;
        mainOrigin = origin;
        mainDirection = direction.normalized;
        distance = Mathf.Min(box.x / 2 / Mathf.Abs(mainDirection.x), box.y / 2 / Mathf.Abs(mainDirection.y));
    }

    public void SetAsGround(bool isGround)
    {
        isGroundCast = isGround;
    }

    public RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
    {
        return Raycast(origin, direction, 0);
    }

    public RaycastHit2D Raycast(Vector2 origin, Vector2 direction, LayerMask ignore)
    {
        return Physics2D.Raycast(origin, direction, distance, mask & ~ignore);
    }

    public void AddToMask(string layer)
    {
        mask = mask | 1 << LayerMask.NameToLayer(layer);
    }

    public void RemoveFromMask(string layer)
    {
        mask = mask & ~(1 << LayerMask.NameToLayer(layer));
    }
}
