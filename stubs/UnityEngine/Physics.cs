// Stand-in for Unity: plain physics on world-space boxes (AABBs), no blocking.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal bool Active => !destroyed && enabled && go != null && go.live && go.activeInHierarchy;
        internal virtual (Vector3 center, Vector3 size) Local => (Vector3.zero, Vector3.one);

        // World box: the eight corners of the local box through the transform.
        public Bounds bounds
        {
            get
            {
                var (c, s) = Local;
                Transform t = transform;
                Vector3 pos = t.position, scale = t.lossyScale;
                Quaternion rot = t.rotation;
                if (rot == Quaternion.identity)
                    return new Bounds(pos + Vector3.Scale(scale, c), new Vector3(Math.Abs(scale.x * s.x), Math.Abs(scale.y * s.y), Math.Abs(scale.z * s.z)));
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 p = pos + rot * Vector3.Scale(scale, c + Vector3.Scale(s, new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2 & 1) - 0.5f)));
                    min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                    max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
                }
                return new Bounds((min + max) / 2, max - min);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override (Vector3, Vector3) Local => (center, size);
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents => size / 2;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public bool Intersects(Bounds o) =>
            min.x <= o.max.x && max.x >= o.min.x && min.y <= o.max.y && max.y >= o.min.y && min.z <= o.max.z && max.z >= o.min.z;
        public bool Contains(Vector3 p) =>
            p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
    }

    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class ControllerColliderHit
    {
        public Collider collider;
    }

    // Move translates without blocking and keeps y >= 0; grounded when y <= 0. Each Move that
    // overlaps an enabled collider sends OnControllerColliderHit to the mover's behaviours; a
    // trigger it starts to overlap sends OnTriggerEnter(Collider) to the mover's behaviours (with
    // the trigger) and to the trigger's behaviours (with this controller).
    public class CharacterController : Collider
    {
        public Vector3 center;
        public float height = 2, radius = 0.5f;
        public bool isGrounded => transform.position.y <= 0;
        readonly HashSet<Collider> inside = new HashSet<Collider>();
        /// <summary>
        /// The controller is treated as an upright box, twice the radius wide and at least twice
        /// the radius tall, where Unity uses a capsule.
        /// </summary>
        internal override (Vector3, Vector3) Local => (center, new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2));

        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 p = transform.position + motion;
            if (p.y < 0) p.y = 0;
            transform.position = p;
            if (Active) Touch();
            return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
        }

        void Touch()
        {
            Bounds me = bounds;
            foreach (Collider c in Scene.colliders.ToArray())
            {
                if (c == this || !c.Active || c.transform.IsChildOf(transform)) continue;
                if (!me.Intersects(c.bounds)) { inside.Remove(c); continue; }
                if (c.isTrigger)
                {
                    if (!inside.Add(c)) continue;
                    Scene.Send(gameObject, "OnTriggerEnter", c);
                    if (c.Active) Scene.Send(c.gameObject, "OnTriggerEnter", this);
                }
                else
                {
                    if (!Active) return;
                    var hit = new ControllerColliderHit { collider = c };
                    Scene.Send(gameObject, "OnControllerColliderHit", hit);
                }
                if (!Active) return;
                me = bounds;
            }
            inside.RemoveWhere(c => !c.Active);
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        // The nearest enabled collider (triggers too) the ray enters within maxDistance; rays that
        // start inside a box do not hit it.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            hit = default;
            Vector3 d = direction.normalized;
            float best = maxDistance;
            foreach (Collider c in Scene.colliders)
            {
                // With the default mask of -1, every layer is tested, including the Ignore Raycast
                // layer that Unity's default mask leaves out.
                if (!c.Active || (layerMask & 1 << c.gameObject.layer) == 0) continue;
                Bounds b = c.bounds;
                float tmin = 0, tmax = float.PositiveInfinity;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    float o = origin[i], v = d[i], lo = b.min[i], hi = b.max[i];
                    if (Math.Abs(v) < 1e-9f) { if (o < lo || o > hi) miss = true; continue; }
                    float t1 = (lo - o) / v, t2 = (hi - o) / v;
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                    if (tmin > tmax) miss = true;
                }
                if (miss || b.Contains(origin) || tmin > best) continue;
                best = tmin;
                hit = new RaycastHit { collider = c };
            }
            return hit.collider != null;
        }

        public static bool Linecast(Vector3 start, Vector3 end) => Linecast(start, end, out RaycastHit _);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit) =>
            Raycast(start, end - start, out hit, (end - start).magnitude);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
        {
            var l = new List<Collider>();
            foreach (Collider c in Scene.colliders)
            {
                if (!c.Active || (layerMask & 1 << c.gameObject.layer) == 0) continue;
                // The sphere is tested against the axis-aligned world box, so a rotated box
                // matches on its larger enclosing box rather than on its own shape as in Unity.
                Bounds b = c.bounds;
                Vector3 q = new Vector3(Math.Clamp(position.x, b.min.x, b.max.x), Math.Clamp(position.y, b.min.y, b.max.y), Math.Clamp(position.z, b.min.z, b.max.z));
                if ((q - position).sqrMagnitude <= radius * radius) l.Add(c);
            }
            return l.ToArray();
        }
    }
}
