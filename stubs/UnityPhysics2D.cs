// Stand-in for Unity's 2D physics (UnityEngine), the plainest that lets a race run: a wheel joint whose motor has torque
// turns at the motor's speed and rolls its body (velocity.x = -jointSpeed * PI/180 * 0.35, the tyre radius), one without
// torque rolls with the body; a Rigidbody2D moves its transform by its velocity; an enabled trigger collider calls
// OnTriggerEnter2D(other) on its object's scripts when another collider's object crosses its x.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public Vector2 centerOfMass;
    }

    public class Collider2D : Behaviour { public bool isTrigger; }
    public class BoxCollider2D : Collider2D { }

    public struct JointMotor2D
    {
        public float motorSpeed;
        public float maxMotorTorque;
    }

    public class WheelJoint2D : Behaviour
    {
        public JointMotor2D motor;
        public float jointSpeed { get; internal set; }
        public float reactionTorque { get { return motor.maxMotorTorque > 0 ? motor.maxMotorTorque : 0; } }
    }

    static class Physics2DStep
    {
        const float tyreRadius = 0.35f;
        internal static Dictionary<Collider2D, float> lastX = new Dictionary<Collider2D, float>(ReferenceEqualityComparer.Instance);

        internal static void Step()
        {
            var live = PlayerLoop.components.Where(c => !c.destroyed && c.gameObject.activeInHierarchy && !PlayerLoop.IsPrefab(c.gameObject)).ToArray();
            var joints = live.OfType<WheelJoint2D>().Where(j => j.enabled).ToArray();
            foreach (var j in joints.Where(j => j.motor.maxMotorTorque > 0))
            {
                j.jointSpeed = j.motor.motorSpeed;
                var rb = j.GetComponent<Rigidbody2D>();
                if (rb != null) rb.velocity.x = -j.jointSpeed * Mathf.PI / 180f * tyreRadius;
            }
            foreach (var j in joints.Where(j => !(j.motor.maxMotorTorque > 0)))
            {
                var rb = j.GetComponent<Rigidbody2D>();
                j.jointSpeed = rb == null ? 0 : -rb.velocity.x / tyreRadius * 180f / Mathf.PI;
            }
            foreach (var rb in live.OfType<Rigidbody2D>())
                rb.transform.position = rb.transform.position + (Vector3)(rb.velocity * Time.fixedDeltaTime);

            var cols = live.OfType<Collider2D>().Where(c => c.enabled).ToArray();
            foreach (var t in cols.Where(c => c.isTrigger))
            {
                float tx = t.transform.position.x;
                foreach (var o in cols)
                {
                    float px;
                    if (o.gameObject == t.gameObject || o.destroyed || !lastX.TryGetValue(o, out px)) continue;
                    float x = o.transform.position.x;
                    if ((px < tx && x >= tx) || (px > tx && x <= tx))
                        foreach (var m in t.gameObject.GetComponents<MonoBehaviour>()) PlayerLoop.Call(m, "OnTriggerEnter2D", o);
                }
            }
            lastX.Clear();
            foreach (var c in cols) lastX[c] = c.transform.position.x;
        }
    }
}
