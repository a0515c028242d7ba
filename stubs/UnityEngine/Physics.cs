// Stand-in for the game engine's 2D physics, not the engine: boxes that raise trigger messages when
// they start or stop overlapping, and rays against the boxes of the layers in a mask.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Vector2 size = new Vector2(1, 1);

        public Bounds bounds
        {
            get { return new Bounds(transform.position + (Vector3)offset, size); }
        }
    }

    public class BoxCollider2D : Collider2D
    {
    }

    public class Collision2D
    {
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public static class Physics2D
    {
        /// <summary>
        /// Hits the nearest box on a layer in the mask; a ray that starts inside a box hits it.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var nearest = new RaycastHit2D { distance = distance };
            foreach (Collider2D box in Host.Colliders())
            {
                if ((layerMask & (1 << box.go.layer)) == 0)
                {
                    continue;
                }
                Bounds b = box.bounds;
                float near = 0;
                float far = distance;
                if (Slab(origin.x, direction.x, b.min.x, b.max.x, ref near, ref far)
                    && Slab(origin.y, direction.y, b.min.y, b.max.y, ref near, ref far)
                    && (nearest.collider == null || near < nearest.distance))
                {
                    nearest = new RaycastHit2D { collider = box, distance = near };
                }
            }
            return nearest;
        }

        static bool Slab(float origin, float direction, float min, float max, ref float near, ref float far)
        {
            if (Math.Abs(direction) < 1e-9f)
            {
                return origin >= min && origin <= max;
            }
            float t1 = (min - origin) / direction;
            float t2 = (max - origin) / direction;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }
    }
}
