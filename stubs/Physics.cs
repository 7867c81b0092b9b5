// Stand-in for the Unity engine: 2D physics queries (LayerMask, Physics2D.Raycast against
// BoxCollider2D, RaycastHit2D). Boxes are axis-aligned; a ray that starts inside a box hits it at
// once (fraction 0, normal against the ray), as Unity's default queries do.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Ground", "Platform", "Player", "Enemy", "Swing" };

        /// <summary>
        /// In this stub the mask can only be read or written through the int conversions, while
        /// Unity's LayerMask also has a public value property.
        /// </summary>
        int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
        }
    }

    /// <summary>
    /// This stub holds only these four fields, while Unity's RaycastHit2D also reports the hit
    /// point, centroid, transform and rigidbody.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 normal;
        public float distance;
        public float fraction;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    public static class Physics2D
    {
        public const int AllLayers = -1;

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 d = direction.normalized;
            RaycastHit2D best = new RaycastHit2D();
            float bestDistance = float.PositiveInfinity;
            foreach (GameObject go in Engine.objects)
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (c is BoxCollider2D box && box.enabled && !box.destroyed && Cast(box, origin, d, distance, out RaycastHit2D hit) && hit.distance < bestDistance)
                    {
                        bestDistance = hit.distance;
                        best = hit;
                    }
                }
            }
            return best;
        }

        static bool Cast(BoxCollider2D box, Vector2 origin, Vector2 d, float maxDistance, out RaycastHit2D hit)
        {
            hit = new RaycastHit2D();
            Vector3 scale = box.transform.lossyScale;
            Vector2 center = (Vector2)box.transform.position + Vector2.Scale(box.offset, scale);
            Vector2 half = new Vector2(Math.Abs(box.size.x * scale.x), Math.Abs(box.size.y * scale.y)) / 2;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            Vector2 normal = -d;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? origin.x - center.x : origin.y - center.y;
                float dir = axis == 0 ? d.x : d.y;
                float h = axis == 0 ? half.x : half.y;
                if (Math.Abs(dir) < 1e-9f)
                {
                    if (o < -h || o > h)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-h - o) / dir, t2 = (h - o) / dir;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                if (t1 > near)
                {
                    near = t1;
                    normal = axis == 0 ? new Vector2(-Math.Sign(dir), 0) : new Vector2(0, -Math.Sign(dir));
                }
                far = Math.Min(far, t2);
            }
            if (near > far || far < 0 || near > maxDistance)
            {
                return false;
            }
            if (near <= 0)
            {
                near = 0;
                normal = -d;
            }
            hit.collider = box;
            hit.distance = near;
            hit.normal = normal;
            hit.fraction = float.IsInfinity(maxDistance) || maxDistance <= 0 ? 0 : near / maxDistance;
            return true;
        }
    }
}
