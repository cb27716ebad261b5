// Stand-in for Unity's 2D physics, just enough for the reels: Rigidbody2D moving by its velocity, box triggers with enter/exit messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        bool awake = true;

        public Vector2 velocity { get; set; }

        // Stops moving until WakeUp; the velocity is kept.
        public void Sleep()
        {
            awake = false;
        }

        public void WakeUp()
        {
            awake = true;
        }

        public bool IsAwake()
        {
            return awake;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
    }

    // A box of that size centred on transform.position (world).
    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    internal static class Physics2DWorld
    {
        static List<(Collider2D trigger, Collider2D other)> touching = new List<(Collider2D, Collider2D)>();

        internal static void Clear()
        {
            touching.Clear();
        }

        internal static void Simulate(float deltaTime)
        {
            Component[] all = Host.components.ToArray();
            List<Collider2D> colliders = new List<Collider2D>();
            foreach (Component c in all)
            {
                if (c.destroyed || !c.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (c is Rigidbody2D body && body.IsAwake())
                {
                    // Only velocity moves the body here, while in Unity a default Rigidbody2D also
                    // falls under gravity and solid colliders stop it.
                    body.transform.localPosition += (Vector3)(body.velocity * deltaTime);
                }
                else if (c is Collider2D collider && collider.enabled)
                {
                    colliders.Add(collider);
                }
            }

            List<(Collider2D, Collider2D)> now = new List<(Collider2D, Collider2D)>();
            foreach (Collider2D trigger in colliders)
            {
                if (!trigger.isTrigger)
                {
                    continue;
                }
                foreach (Collider2D other in colliders)
                {
                    // Unity sends trigger messages only when one of the pair has a Rigidbody2D,
                    // while here any two overlapping enabled boxes count.
                    if (!ReferenceEquals(trigger, other) && Overlap(trigger, other))
                    {
                        now.Add((trigger, other));
                    }
                }
            }

            List<(Collider2D trigger, Collider2D other)> before = touching;
            touching = now;
            foreach (var pair in before)
            {
                if (!now.Contains(pair))
                {
                    Notify(pair.trigger, "OnTriggerExit2D", pair.other);
                }
            }
            foreach (var pair in now)
            {
                if (!before.Contains(pair))
                {
                    Notify(pair.Item1, "OnTriggerEnter2D", pair.Item2);
                }
            }
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (!(a is BoxCollider2D boxA) || !(b is BoxCollider2D boxB))
            {
                return false;
            }
            Vector3 pa = a.transform.position;
            Vector3 pb = b.transform.position;
            // Sizes act as world sizes here, ignoring the scale and rotation that Unity applies to
            // a box.
            return Math.Abs(pa.x - pb.x) < (boxA.size.x + boxB.size.x) / 2f
                && Math.Abs(pa.y - pb.y) < (boxA.size.y + boxB.size.y) / 2f;
        }

        // Every behaviour on the trigger's object gets the message with the other collider.
        static void Notify(Collider2D trigger, string message, Collider2D other)
        {
            if (trigger.destroyed || !trigger.gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in trigger.gameObject.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                {
                    Host.Send(mb, message, other);
                }
            }
        }
    }
}
