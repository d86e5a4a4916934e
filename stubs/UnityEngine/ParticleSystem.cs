// Stand-in for the Unity engine: ParticleSystem, as a straight stream of particles whose collision module sends OnParticleCollision; it draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Not called by the scripts; the scene code that composes objects sets it (as in Unity). While its object is active
    // the system emits emissionRate particles a second along the object's right; each goes startSpeed * startLifetime
    // units, and with collision messages on, the frames that emit tell the object (OnParticleCollision) the first
    // solid collider of the collision layers on the particles' way.
    public sealed class ParticleSystem : Component
    {
        static readonly List<ParticleSystem> all = new List<ParticleSystem>();

        float m_StartSpeed = 5f, m_StartLifetime = 5f, m_EmissionRate = 10f;
        CollisionModule m_Collision = new CollisionModule();
        [NonSerialized] float emitted;

        public ParticleSystem() => all.Add(this);

        public float startSpeed { get => m_StartSpeed; set => m_StartSpeed = value; }
        public float startLifetime { get => m_StartLifetime; set => m_StartLifetime = value; }
        public float emissionRate { get => m_EmissionRate; set => m_EmissionRate = value; }
        public CollisionModule collision => m_Collision;

        public sealed class CollisionModule
        {
            public bool enabled { get; set; }
            public bool sendCollisionMessages { get; set; }
            public LayerMask collidesWith { get; set; } = -1;
        }

        // Called by the frame loop once a frame.
        internal static void Simulate(float dt)
        {
            all.RemoveAll(p => p.destroyed);
            foreach (ParticleSystem p in all.ToArray())
                if (!p.destroyed && p.gameObject.inScene && p.gameObject.activeInHierarchy) p.Emit(dt);
        }

        void Emit(float dt)
        {
            emitted += m_EmissionRate * dt;
            if (emitted < 1f) return;
            emitted -= (int)emitted;
            if (!m_Collision.enabled || !m_Collision.sendCollisionMessages) return;
            foreach (RaycastHit2D hit in Physics2D.RaycastAll(transform.position, transform.right, m_StartSpeed * m_StartLifetime, m_Collision.collidesWith))
            {
                if (hit.m_Collider.isTrigger) continue;
                Runtime.Send(gameObject, "OnParticleCollision", new object[] { hit.m_Collider.gameObject });
                break;
            }
        }
    }
}
