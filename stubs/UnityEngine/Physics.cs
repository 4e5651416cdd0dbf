// Stand-in of the Unity engine, written for this project from what src/ calls; not Unity's code.
// A simple 2D physics of boxes: bodies fall, move and are pushed out of solid colliders,
// triggers send OnTriggerEnter2D, and rays and circles find solid colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

    public class Collider2D : Behaviour {
        public bool isTrigger;

        public virtual Bounds bounds => new Bounds(transform.position, new Vector3());

        // The body on its object or a parent.
        public Rigidbody2D attachedRigidbody {
            get {
                for (var t = transform; t; t = t.parent) {
                    var body = t.GetComponent<Rigidbody2D>();
                    if (body) {
                        return body;
                    }
                }
                return null;
            }
        }

        internal bool solid => enabled && !isTrigger;
    }

    // Its bounds follow the object's position and the absolute value of its scale.
    public class BoxCollider2D : Collider2D {
        public Vector2 size = new Vector2(1, 1);

        public override Bounds bounds {
            get {
                float sx = Math.Abs(transform.localScale.x), sy = Math.Abs(transform.localScale.y);
                return new Bounds(transform.position, new Vector3(size.x * sx, size.y * sy));
            }
        }
    }

    public class Rigidbody2D : Component {
        public Vector2 velocity;
        public float gravityScale = 1, drag;
        internal Vector2 force;

        // A force across the next physics step.
        public void AddForce(Vector2 force) => this.force += force;
    }

    public struct RaycastHit2D {
        public Collider2D collider;
        public float distance;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider is not null;
    }

    public static class Physics2D {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true) {
            if (ignore) {
                ignored.Add((collider1, collider2));
                ignored.Add((collider2, collider1));
            }
            else {
                ignored.Remove((collider1, collider2));
                ignored.Remove((collider2, collider1));
            }
        }

        // The nearest solid collider on the ray; a ray that starts inside a collider hits it.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) {
            var hit = new RaycastHit2D { distance = distance };
            var d = direction / direction.magnitude;
            foreach (var collider in solids()) {
                Bounds b = collider.bounds;
                float near = 0, far = hit.distance;
                if (slab(origin.x, d.x, b.min.x, b.max.x, ref near, ref far) && slab(origin.y, d.y, b.min.y, b.max.y, ref near, ref far)) {
                    hit = new RaycastHit2D { collider = collider, distance = near };
                }
            }
            return hit;
        }

        static bool slab(float origin, float d, float min, float max, ref float near, ref float far) {
            if (Math.Abs(d) < 1e-6f) {
                return origin >= min && origin <= max;
            }
            float t1 = (min - origin) / d, t2 = (max - origin) / d;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }

        // A solid collider that the circle touches, else null.
        public static Collider2D OverlapCircle(Vector2 point, float radius) =>
            solids().FirstOrDefault(c => {
                Bounds b = c.bounds;
                float dx = point.x - Math.Clamp(point.x, b.min.x, b.max.x), dy = point.y - Math.Clamp(point.y, b.min.y, b.max.y);
                return dx * dx + dy * dy <= radius * radius;
            });

        static IEnumerable<Collider2D> solids() => PlayerLoop.all<Collider2D>().Where(c => c.solid);

        internal static void clear() {
            ignored.Clear();
            touching.Clear();
        }

        static float overlap(float aMin, float aMax, float bMin, float bMax) => Math.Min(aMax - bMin, bMax - aMin);

        static bool overlaps(Bounds a, Bounds b) =>
            overlap(a.min.x, a.max.x, b.min.x, b.max.x) > 0 && overlap(a.min.y, a.max.y, b.min.y, b.max.y) > 0;

        // Each body moves by its velocity and is pushed out of each solid collider that its own
        // solid colliders overlap, along the axis of least overlap; then trigger messages.
        internal static void step() {
            float dt = Time.deltaTime;
            var colliders = PlayerLoop.all<Collider2D>().Where(c => c.enabled).ToList();
            foreach (var body in PlayerLoop.all<Rigidbody2D>()) {
                body.velocity += (gravity * body.gravityScale + body.force) * dt;
                body.velocity *= Math.Max(0, 1 - body.drag * dt);
                body.force = new Vector2();
                body.transform.position += (Vector3)(body.velocity * dt);
                foreach (var own in body.gameObject.components.OfType<Collider2D>().Where(c => c.solid)) {
                    foreach (var other in colliders.Where(c => c.solid && c.attachedRigidbody != body && !ignored.Contains((own, c)))) {
                        Bounds a = own.bounds, b = other.bounds;
                        float dx = overlap(a.min.x, a.max.x, b.min.x, b.max.x), dy = overlap(a.min.y, a.max.y, b.min.y, b.max.y);
                        if (dx <= 0 || dy <= 0) {
                            continue;
                        }
                        var push = dx < dy ? new Vector2(a.center.x < b.center.x ? -dx : dx, 0) : new Vector2(0, a.center.y < b.center.y ? -dy : dy);
                        body.transform.position += (Vector3)push;
                        body.velocity = dx < dy ? new Vector2(0, body.velocity.y) : new Vector2(body.velocity.x, 0);
                    }
                }
            }

            // A trigger that starts to overlap a collider, where one of the two has a body,
            // calls OnTriggerEnter2D on the scripts of both objects.
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++) {
                for (int j = i + 1; j < colliders.Count; j++) {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
                    if (!(a.isTrigger || b.isTrigger) || bodyA == bodyB || !overlaps(a.bounds, b.bounds)) {
                        continue;
                    }
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) {
                        PlayerLoop.sendAll(a.gameObject, "OnTriggerEnter2D", b);
                        PlayerLoop.sendAll(b.gameObject, "OnTriggerEnter2D", a);
                    }
                }
            }
            touching = now;
        }
    }
}
