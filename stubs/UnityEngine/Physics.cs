// Plain stand-in for the engine.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Physics
    {
        static HashSet<(BoxCollider a, BoxCollider b)> touching = new();
        static readonly Dictionary<Type, bool> listens = new();
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => Raycast(origin, direction, out _, maxDistance, layerMask);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            direction = direction.normalized;
            foreach (var c in Colliders(layerMask))
                if (Hit(c.Box(), origin, direction, out float d, out Vector3 n) && d <= maxDistance && (hitInfo.collider == null || d < hitInfo.distance))
                    hitInfo = new RaycastHit { collider = c, distance = d, normal = n, point = origin + direction * d };
            return hitInfo.collider != null;
        }

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layermask)
        {
            var b = new[] { center, orientation * new Vector3(halfExtents.x, 0, 0), orientation * new Vector3(0, halfExtents.y, 0), orientation * new Vector3(0, 0, halfExtents.z) };
            foreach (var c in Colliders(layermask)) if (Overlap(c.Box(), b)) return true;
            return false;
        }

        /// <summary>
        /// Only box colliders are gathered, so raycasts, box checks and trigger messages never see
        /// wheel colliders or any other shape, unlike Unity, which tests every collider type.
        /// </summary>
        static List<BoxCollider> Colliders(int mask)
        {
            var l = new List<BoxCollider>();
            foreach (var c in Object.FindObjectsOfType<BoxCollider>())
                if (c.enabled && (1 << c.gameObject.layer & mask) != 0) l.Add(c);
            return l;
        }

        static bool Hit(Vector3[] b, Vector3 o, Vector3 d, out float t0, out Vector3 n)
        {
            float t1 = float.MaxValue;
            t0 = 0;
            n = default;
            for (int i = 1; i < 4; i++)
            {
                float e = b[i].magnitude;
                if (e == 0) return false;
                var u = b[i] * (1 / e);
                float p = Vector3.Dot(b[0] - o, u), q = Vector3.Dot(d, u);
                if (Math.Abs(q) < 1e-9f)
                {
                    if (Math.Abs(p) > e) return false;
                    continue;
                }
                float s0 = (p - e) / q, s1 = (p + e) / q;
                if (s0 > s1) (s0, s1) = (s1, s0);
                if (s0 > t0) { t0 = s0; n = u * -Math.Sign(q); }
                t1 = Math.Min(t1, s1);
                if (t0 > t1) return false;
            }
            return t0 > 0;
        }

        static bool Overlap(Vector3[] a, Vector3[] b)
        {
            var axes = new List<Vector3>();
            for (int i = 1; i < 4; i++)
            {
                axes.Add(a[i]);
                axes.Add(b[i]);
                for (int j = 1; j < 4; j++) axes.Add(Vector3.Cross(a[i], b[j]));
            }
            foreach (var l in axes) if (Math.Abs(Vector3.Dot(b[0] - a[0], l)) > R(a, l) + R(b, l)) return false;
            return true;
        }

        static float R(Vector3[] a, Vector3 l) => Math.Abs(Vector3.Dot(a[1], l)) + Math.Abs(Vector3.Dot(a[2], l)) + Math.Abs(Vector3.Dot(a[3], l));

        internal static GameObject Body(Collider c) => (c.GetComponentInParent<Rigidbody>() ?? (Component)c).gameObject;

        static bool Listens(GameObject g)
        {
            foreach (var m in g.GetComponents<MonoBehaviour>())
            {
                var t = m.GetType();
                if (!listens.TryGetValue(t, out bool r))
                {
                    for (var x = t; x != null && !r; x = x.BaseType)
                        foreach (var mi in x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            r |= mi.Name is "OnTriggerEnter" or "OnTriggerExit";
                    listens[t] = r;
                }
                if (r) return true;
            }
            return false;
        }

        static (Vector3 min, Vector3 max) Aabb(Vector3[] b)
        {
            var e = new Vector3(Math.Abs(b[1].x) + Math.Abs(b[2].x) + Math.Abs(b[3].x), Math.Abs(b[1].y) + Math.Abs(b[2].y) + Math.Abs(b[3].y), Math.Abs(b[1].z) + Math.Abs(b[2].z) + Math.Abs(b[3].z));
            return (b[0] - e, b[0] + e);
        }

        // Moves each body by its velocity under gravity and drag; a falling body comes to rest on the top of a collider without a body,
        // where friction slows it unless wheels carry it.
        static void Move(List<BoxCollider> all)
        {
            float dt = Time.fixedDeltaTime;
            var ground = all.FindAll(c => c.GetComponentInParent<Rigidbody>() == null).ConvertAll(c => Aabb(c.Box()));
            foreach (var rb in Object.FindObjectsOfType<Rigidbody>())
            {
                rb.still = rb.velocity.sqrMagnitude + rb.angularVelocity.sqrMagnitude < 0.01f ? rb.still + dt : 0;
                if (rb.isKinematic) continue;
                var t = rb.transform;
                bool grounded = false;
                Vector3 v = (rb.velocity + gravity * dt) * (1 / (1 + rb.drag * dt)), step = v * dt, min = t.position, max = min;
                var wheels = rb.GetComponentsInChildren<WheelCollider>();
                if (wheels.Length > 0) step = (v = Roll(rb, wheels, v, dt)) * dt;
                foreach (var c in rb.GetComponentsInChildren<BoxCollider>())
                    if (c.enabled && c.GetComponentInParent<Rigidbody>() == rb)
                    {
                        var a = Aabb(c.Box());
                        min = new Vector3(Math.Min(min.x, a.min.x), Math.Min(min.y, a.min.y), Math.Min(min.z, a.min.z));
                        max = new Vector3(Math.Max(max.x, a.max.x), Math.Max(max.y, a.max.y), Math.Max(max.z, a.max.z));
                    }
                foreach (var g in ground)
                    if (v.y <= 0 && g.max.y <= min.y + 0.05f && g.max.y > min.y + step.y && g.min.x < max.x && g.max.x > min.x && g.min.z < max.z && g.max.z > min.z)
                    {
                        step.y = g.max.y - min.y;
                        v.y = 0;
                        grounded = true;
                    }
                t.position += step;
                float speed = new Vector3(v.x, 0, v.z).magnitude;
                if (grounded && speed > 0 && wheels.Length == 0)
                    v = new Vector3(v.x, 0, v.z) * (Math.Max(0, speed - 6 * dt) / speed);
                rb.velocity = v;
                float w = rb.angularVelocity.magnitude;
                if (w > 0)
                {
                    t.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, rb.angularVelocity * (1 / w)) * t.rotation;
                    rb.angularVelocity *= 1 / (1 + rb.angularDrag * dt);
                }
            }
        }

        // A body on wheels rolls along its forward axis: the torques over the wheel radius push or brake it, the first wheel's steer angle turns it.
        static Vector3 Roll(Rigidbody rb, WheelCollider[] wheels, Vector3 v, float dt)
        {
            var t = rb.transform;
            float speed = Vector3.Dot(v, t.forward), force = 0, brake = 0, wheelbase = Math.Max(1, Vector3.Dot(wheels[0].transform.position - wheels[wheels.Length - 1].transform.position, t.forward));
            foreach (var w in wheels)
            {
                force += w.motorTorque / w.radius;
                brake += w.brakeTorque / w.radius;
                // The rpm comes from the body's forward speed as if the wheel never slips, whereas
                // Unity simulates each wheel's own spin.
                w.rpm = speed * 60 / (2 * Mathf.PI * w.radius);
            }
            speed += force / rb.mass * dt;
            speed -= Math.Sign(speed) * Math.Min(Math.Abs(speed), brake / rb.mass * dt);
            t.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg * (float)Math.Tan(wheels[0].steerAngle * Mathf.Deg2Rad) / wheelbase, t.up) * t.rotation;
            return t.forward * speed + new Vector3(0, v.y, 0);
        }

        /// <summary>
        /// Every overlap of two box colliders on different bodies counts as a trigger contact, as
        /// Collider here has no isTrigger flag; Unity sends OnTriggerEnter and OnTriggerExit only
        /// when one of the pair is a trigger, and also sends OnTriggerStay, which this stub never
        /// does.
        /// </summary>
        internal static void Step()
        {
            var all = Colliders(-1);
            Move(all);
            var box = all.ConvertAll(c => c.Box());
            var body = all.ConvertAll(Body);
            var now = new HashSet<(BoxCollider a, BoxCollider b)>();
            for (int i = 0; i < all.Count; i++)
                if (Listens(all[i].gameObject) || Listens(body[i]))
                    for (int j = 0; j < all.Count; j++)
                        if (body[i] != body[j] && !now.Contains((all[j], all[i])) && Overlap(box[i], box[j])) now.Add((all[i], all[j]));
            foreach (var p in now) if (!touching.Contains(p) && !touching.Contains((p.b, p.a))) Tell(p, "OnTriggerEnter");
            foreach (var p in touching)
                if (!now.Contains(p) && !now.Contains((p.b, p.a)) && all.Contains(p.a) && all.Contains(p.b)) Tell(p, "OnTriggerExit");
            touching = now;
        }

        static void Tell((BoxCollider a, BoxCollider b) p, string msg)
        {
            Tell(p.a, p.b, msg);
            Tell(p.b, p.a, msg);
        }

        static void Tell(Collider c, Collider other, string msg)
        {
            var g = c.gameObject;
            foreach (var m in g.GetComponents<MonoBehaviour>()) PlayerLoop.Send(m, msg, other);
            if (Body(c) != g) foreach (var m in Body(c).GetComponents<MonoBehaviour>()) PlayerLoop.Send(m, msg, other);
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider ? Physics.Body(collider).transform : null;
        public Vector3 normal { get; set; }
        public Vector3 point { get; set; }
        public float distance { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal Vector3[] Box()
        {
            var t = transform;
            return new[] { t.TransformPoint(center), t.TransformVector(size.x / 2, 0, 0), t.TransformVector(0, size.y / 2, 0), t.TransformVector(0, 0, size.z / 2) };
        }
    }

    public class WheelCollider : Collider
    {
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }
        public float radius { get; set; } = 0.5f;
        public float rpm { get; internal set; }

        public bool GetGroundHit(out WheelHit hit)
        {
            // Always reports no ground contact with an empty hit, while Unity returns true with
            // contact data whenever the wheel touches something.
            hit = default;
            return false;
        }

        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            // Gives the wheel transform's own pose, without the suspension travel and wheel spin
            // that Unity adds.
            pos = transform.position;
            quat = transform.rotation;
        }
    }

    public struct WheelHit
    {
        public float force { get; set; }
        public float forwardSlip { get; set; }
        public float sidewaysSlip { get; set; }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        /// <summary>
        /// Only stored; nothing in this stub reads it, while Unity uses it to smooth the drawn pose
        /// between physics steps.
        /// </summary>
        public RigidbodyInterpolation interpolation { get; set; }

        internal float still;
        // As in the engine, a body falls asleep once it has been nearly still for 0.4 s.
        public bool IsSleeping() => still >= 0.4f;

        /// <summary>
        /// Torque in impulse mode is divided by mass here, where Unity divides by the inertia
        /// tensor.
        /// </summary>
        Vector3 Change(Vector3 f, ForceMode m) => isKinematic ? Vector3.zero : m switch
        {
            ForceMode.Acceleration => f * Time.fixedDeltaTime,
            ForceMode.Impulse => f * (1 / mass),
            _ => f
        };

        /// <summary>
        /// Velocity changes at once rather than at the next physics step as in Unity, so a read
        /// right after this call already sees the new value.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) => velocity += Change(force, mode);
        public void AddRelativeForce(Vector3 force, ForceMode mode) => AddForce(transform.TransformDirection(force), mode);
        public void AddTorque(Vector3 torque, ForceMode mode) => angularVelocity += Change(torque, mode);
        public void AddRelativeTorque(Vector3 torque, ForceMode mode) => AddTorque(transform.TransformDirection(torque), mode);

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        /// <summary>
        /// The transform moves at once, while Unity moves the body during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;
    }

    public enum RigidbodyInterpolation { Interpolate = 1 }

    public enum ForceMode { Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
    }

    public struct ContactPoint
    {
        public Collider thisCollider { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Vector3 point { get; internal set; }
    }
}
