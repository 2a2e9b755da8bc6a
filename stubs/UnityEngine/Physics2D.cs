// Part of the engine stand-in: 2D physics (layer matrix, line and circle casts, contact messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>What a cast hit; collider is null when nothing was hit.</summary>
    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
        public float distance;
        public float fraction;
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    /// <summary>3D physics: only the layer matrix is kept (the game runs no 3D bodies).</summary>
    public static class Physics
    {
        static readonly bool[,] _ignore = new bool[32, 32];
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            _ignore[layer1, layer2] = _ignore[layer2, layer1] = ignore;
        }
    }

    /// <summary>
    /// Axis-aligned 2D physics: boxes and circles in world scale (rotation is ignored). Each step a
    /// dynamic body is pushed out of the solid colliders it sank into, then every touching pair whose
    /// layers collide and that has a Rigidbody2D on one side gets its enter/stay/exit messages.
    /// </summary>
    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        /// <summary>Colliders this close count as touching (the engine's default contact offset).</summary>
        const float ContactOffset = 0.01f;
        const float Eps = 1e-4f;

        static readonly bool[,] _ignore = new bool[32, 32];
        static Dictionary<(Collider2D, Collider2D), bool> _contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            _ignore[layer1, layer2] = _ignore[layer2, layer1] = ignore;
        }

        /// <summary>Called by the frame loop once a frame, after FixedUpdate.</summary>
        internal static void Step()
        {
            List<Collider2D> live = Collider2D.Live(-1);
            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    if (_ignore[a.gameObject.layer, b.gameObject.layer]) continue;
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || ra == rb) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    Vector2 n;
                    float depth = Penetration(a, b, out n);
                    if (depth < -ContactOffset) continue;
                    // A solid body sunk into a collider without a body is pushed back out along the
                    // shortest way, so it rests touching it.
                    if (!trigger && depth > 0 && (ra == null) != (rb == null))
                    {
                        Transform moved = (ra != null ? ra : rb).transform;
                        float s = ra != null ? depth : -depth;
                        moved.position = moved.position + new Vector3(n.x * s, n.y * s, 0);
                    }
                    now[(a, b)] = trigger;
                }
            }
            var old = _contacts;
            _contacts = now;
            foreach (var p in now)
                Send(p.Key.Item1, p.Key.Item2, p.Value, old.ContainsKey(p.Key) ? "Stay2D" : "Enter2D");
            foreach (var p in old)
                if (!now.ContainsKey(p.Key))
                    Send(p.Key.Item1, p.Key.Item2, p.Value, "Exit2D");
        }

        static void Send(Collider2D a, Collider2D b, bool trigger, string phase)
        {
            SendTo(a, b, trigger, phase);
            SendTo(b, a, trigger, phase);
        }

        /// <summary>Sends to the collider's object and, if elsewhere, its body's object.</summary>
        static void SendTo(Collider2D self, Collider2D other, bool trigger, string phase)
        {
            if (self == null) return;
            object arg = other;
            if (!trigger)
            {
                Rigidbody2D orb = other == null ? null : other.attachedRigidbody;
                GameObject ogo = orb != null ? orb.gameObject : (other == null ? null : other.gameObject);
                arg = new Collision2D { collider = other, rigidbody = orb, gameObject = ogo, transform = ogo == null ? null : ogo.transform };
            }
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            self.gameObject.SendToBehaviours(message, arg);
            Rigidbody2D rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject)
                rb.gameObject.SendToBehaviours(message, arg);
        }

        /// <summary>How deep a sinks into b (negative: the gap); n points from b towards a.</summary>
        static float Penetration(Collider2D a, Collider2D b, out Vector2 n)
        {
            Vector2 ca = a.worldCenter, cb = b.worldCenter;
            float dx = ca.x - cb.x, dy = ca.y - cb.y;
            var ba = a as BoxCollider2D; var bb = b as BoxCollider2D;
            if (ba == null && bb == null)
            {
                float d = MathF.Sqrt(dx * dx + dy * dy);
                n = d > 0 ? new Vector2(dx / d, dy / d) : new Vector2(0, 1);
                return ((CircleCollider2D)a).worldRadius + ((CircleCollider2D)b).worldRadius - d;
            }
            if (ba != null && bb != null)
            {
                Vector2 ha = ba.worldHalfSize, hb = bb.worldHalfSize;
                float ox = ha.x + hb.x - MathF.Abs(dx), oy = ha.y + hb.y - MathF.Abs(dy);
                if (ox < oy) { n = new Vector2(dx < 0 ? -1 : 1, 0); return ox; }
                n = new Vector2(0, dy < 0 ? -1 : 1);
                return oy;
            }
            // circle against box: measured from the box, then turned round if a is the box
            float sign = ba == null ? 1 : -1;
            CircleCollider2D c = (CircleCollider2D)(ba == null ? a : b);
            Vector2 h = (ba ?? bb).worldHalfSize;
            dx *= sign; dy *= sign;
            float depth;
            float qx = Math.Clamp(dx, -h.x, h.x), qy = Math.Clamp(dy, -h.y, h.y);
            if (qx != dx || qy != dy)
            {
                float ex = dx - qx, ey = dy - qy, d = MathF.Sqrt(ex * ex + ey * ey);
                n = new Vector2(ex / d, ey / d);
                depth = c.worldRadius - d;
            }
            else if (h.x - MathF.Abs(dx) < h.y - MathF.Abs(dy))
            {
                n = new Vector2(dx < 0 ? -1 : 1, 0);
                depth = c.worldRadius + h.x - MathF.Abs(dx);
            }
            else
            {
                n = new Vector2(0, dy < 0 ? -1 : 1);
                depth = c.worldRadius + h.y - MathF.Abs(dy);
            }
            n = new Vector2(n.x * sign, n.y * sign);
            return depth;
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            return Cast(start, 0, new Vector2(end.x - start.x, end.y - start.y), layerMask);
        }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask = DefaultRaycastLayers)
        {
            float len = MathF.Sqrt(direction.x * direction.x + direction.y * direction.y);
            if (len == 0) return new RaycastHit2D();
            if (float.IsInfinity(distance)) distance = 1e6f;
            // the distance is a maximum along the direction: a negative one casts no way at all
            distance = MathF.Max(distance, 0);
            return Cast(origin, radius, new Vector2(direction.x / len * distance, direction.y / len * distance), layerMask);
        }

        /// <summary>
        /// Sweeps a circle of radius r (0: a point) from o along d (fraction 0..1). A collider the
        /// swept shape already lies inside is hit at fraction 0; one it only touches, only if it moves in.
        /// </summary>
        static RaycastHit2D Cast(Vector2 o, float r, Vector2 d, int layerMask)
        {
            var best = new RaycastHit2D { fraction = float.MaxValue };
            float dl = MathF.Sqrt(d.x * d.x + d.y * d.y), epsT = dl > 0 ? Eps / dl : 0;
            foreach (Collider2D c in Collider2D.Live(layerMask))
            {
                Vector2 cc = c.worldCenter;
                float t = float.MaxValue; Vector2 n = new Vector2();
                var box = c as BoxCollider2D;
                if (box != null)
                {
                    // the rounded box the circle's centre must not enter: two widened boxes and four corner circles
                    Vector2 h = box.worldHalfSize;
                    RayBox(o, d, cc, h.x + r, h.y, epsT, ref t, ref n);
                    RayBox(o, d, cc, h.x, h.y + r, epsT, ref t, ref n);
                    if (r > 0)
                        for (int k = 0; k < 4; k++)
                            RayCircle(o, d, new Vector2(cc.x + (k < 2 ? h.x : -h.x), cc.y + (k % 2 == 0 ? h.y : -h.y)), r, ref t, ref n);
                }
                else
                    RayCircle(o, d, cc, ((CircleCollider2D)c).worldRadius + r, ref t, ref n);
                if (t > 1 || t >= best.fraction) continue;
                bool inside = t < 0;
                if (inside)
                {
                    // starting inside: the hit is the start and the normal faces back along the cast
                    t = 0;
                    n = dl > 0 ? new Vector2(-d.x / dl, -d.y / dl) : new Vector2();
                }
                best = new RaycastHit2D
                {
                    collider = c, fraction = t, normal = n, distance = t * dl,
                    point = inside ? o : new Vector2(o.x + d.x * t - n.x * r, o.y + d.y * t - n.y * r)
                };
            }
            if (best.collider == null) best.fraction = 0;
            return best;
        }

        /// <summary>Entry of the ray o + d*t into a box (centre c, half sizes hx, hy); t below 0 = starts inside.</summary>
        static void RayBox(Vector2 o, Vector2 d, Vector2 c, float hx, float hy, float epsT, ref float best, ref Vector2 bestN)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            Vector2 n = new Vector2();
            for (int axis = 0; axis < 2; axis++)
            {
                float p = axis == 0 ? o.x - c.x : o.y - c.y, dir = axis == 0 ? d.x : d.y, h = axis == 0 ? hx : hy;
                if (MathF.Abs(dir) < 1e-9f)
                {
                    if (p <= -h + Eps || p >= h - Eps) return;
                    continue;
                }
                float t1 = (-h - p) / dir, t2 = (h - p) / dir;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tmin)
                {
                    tmin = t1;
                    n = axis == 0 ? new Vector2(dir > 0 ? -1 : 1, 0) : new Vector2(0, dir > 0 ? -1 : 1);
                }
                tmax = MathF.Min(tmax, t2);
            }
            // a start on the surface counts as outside: moving in enters at 0, moving out misses
            if (tmax <= tmin || tmax <= epsT) return;
            if (tmin < 0 && tmin > -epsT) tmin = 0;
            if (tmin < best) { best = tmin; bestN = n; }
        }

        static void RayCircle(Vector2 o, Vector2 d, Vector2 c, float r, ref float best, ref Vector2 bestN)
        {
            float fx = o.x - c.x, fy = o.y - c.y;
            float a = d.x * d.x + d.y * d.y, b = fx * d.x + fy * d.y, cc = fx * fx + fy * fy - r * r;
            if (cc < -Eps * r)
            {
                // inside: hit at once unless the cast leaves at once
                if (-1 < best) { best = -1; bestN = new Vector2(); }
                return;
            }
            if (a == 0 || b >= 0) return;
            float disc = b * b - a * cc;
            if (disc <= Eps * Eps * a) return;
            float t = (-b - MathF.Sqrt(disc)) / a;
            if (t < best)
            {
                best = MathF.Max(t, 0);
                float px = fx + d.x * best, py = fy + d.y * best, l = MathF.Sqrt(px * px + py * py);
                bestN = new Vector2(px / l, py / l);
            }
        }
    }
}
