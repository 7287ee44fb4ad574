// Stand-in for DynamicBone: spring bones whose particles pull back to rest with their own settings.
using System.Collections.Generic;
using UnityEngine;

public class DynamicBone : MonoBehaviour
{
    public class Particle
    {
        public Transform m_Transform;
        public int m_ParentIndex = -1;
        public float m_Damping, m_Elasticity, m_Stiffness, m_Inert;
        public Vector3 m_Position, m_PrevPosition, m_InitLocalPosition;
    }

    public Transform m_Root;
    public float m_Damping = 0.1f, m_Elasticity = 0.1f, m_Stiffness = 0.1f, m_Inert;
    public List<Particle> m_Particles = new();

    private void Awake() => SetupParticles();

    /// <summary>One particle per bone under the root, parents first.</summary>
    public void SetupParticles()
    {
        m_Particles.Clear();
        if (m_Root) AppendParticles(m_Root, -1);
    }

    private void AppendParticles(Transform t, int parentIndex)
    {
        m_Particles.Add(new Particle
        {
            m_Transform = t, m_ParentIndex = parentIndex, m_Damping = m_Damping, m_Elasticity = m_Elasticity,
            m_Stiffness = m_Stiffness, m_Inert = m_Inert, m_Position = t.position, m_PrevPosition = t.position, m_InitLocalPosition = t.localPosition,
        });
        int index = m_Particles.Count - 1;
        for (int i = 0; i < t.childCount; i++) AppendParticles(t.GetChild(i), index);
    }

    /// <summary>Moves each bone by its velocity, damped, pulled back to rest by elasticity, kept near it by stiffness.</summary>
    private void LateUpdate()
    {
        foreach (Particle p in m_Particles)
        {
            if (p.m_ParentIndex < 0) { p.m_Position = p.m_Transform.position; continue; }
            Transform parent = m_Particles[p.m_ParentIndex].m_Transform;
            Vector3 rest = parent.TransformPoint(p.m_InitLocalPosition);
            Vector3 velocity = (p.m_Position - p.m_PrevPosition) * (1f - p.m_Damping);
            p.m_PrevPosition = p.m_Position;
            p.m_Position += velocity * (1f - p.m_Inert) + (rest - p.m_Position) * p.m_Elasticity;
            p.m_Position = Vector3.Lerp(p.m_Position, rest, p.m_Stiffness);
            p.m_Transform.position = p.m_Position;
        }
    }
}
