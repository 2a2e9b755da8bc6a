// Part of the engine stand-in: 2D colliders (axis-aligned boxes and circles) and the 3D Collider type.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        static readonly List<Collider2D> _all = new List<Collider2D>();

        public bool isTrigger;
        public Vector2 offset;

        public Collider2D() { _all.Add(this); }

        /// <summary>The Rigidbody2D on this object or the nearest parent.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal Vector2 worldCenter
        {
            get
            {
                Vector3 p = transform.position, s = transform.lossyScale;
                return new Vector2(p.x + offset.x * s.x, p.y + offset.y * s.y);
            }
        }

        /// <summary>Enabled colliders on active scene objects (not assets), with a layer in the mask (-1: all).</summary>
        internal static List<Collider2D> Live(int layerMask)
        {
            _all.RemoveAll(c => c == null);
            return _all.FindAll(c => c.enabled && !c.gameObject.isAsset && c.gameObject.activeInHierarchy
                && (layerMask & (1 << c.gameObject.layer)) != 0);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal Vector2 worldHalfSize
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector2(MathF.Abs(size.x * s.x) / 2, MathF.Abs(size.y * s.y) / 2);
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        /// <summary>The radius scaled by the larger of the x and y world scales.</summary>
        internal float worldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * MathF.Max(MathF.Abs(s.x), MathF.Abs(s.y));
            }
        }
    }

    /// <summary>3D collider: only named by the game (no 3D simulation).</summary>
    public class Collider : Component { }
}
