/*
 * Applies configurable jiggle physics to a character's dynamic bones and can restore their
 * original values. Each model's component waits until the race model is enabled, then snapshots
 * every bone particle's stiffness, elasticity, damping and inertia into a static set shared by all
 * models. It applies the config values if jiggle is on and then removes itself. The static update
 * and reset methods later act on every particle recorded so far.
 */
using Homebrewery.Code.Config;
using Homebrewery.Code.Enums;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Homebrewery.Code.Component
{
    [RequireComponent(typeof(PlayerRaceModel))]
    internal sealed class JigglerPlayer : MonoBehaviour
    {
        /// <summary>
        /// Shared by every model; this class adds entries but never removes them.
        /// </summary>
        private readonly static HashSet<Defaults> _particles = new HashSet<Defaults>();

        private PlayerRaceModel _playerRaceModel;

        /// <summary>
        /// Snapshot of one particle's values as first seen, with the body part it belongs to, used
        /// by ResetParticles.
        /// </summary>
        private sealed class Defaults
        {
            internal readonly DynamicBone.Particle _particle;
            internal readonly Jiggle _type;
            internal float _stiffness;
            internal float _elasticity;
            internal float _damping;
            internal float _inert;

            public Defaults(DynamicBone.Particle particle, Jiggle type)
            {
                _particle = particle;
                _type = type;
                _stiffness = particle.m_Stiffness;
                _elasticity = particle.m_Elasticity;
                _damping = particle.m_Damping;
                _inert = particle.m_Inert;
            }
        }

        private void Awake()
        {
            _playerRaceModel = GetComponent<PlayerRaceModel>();
        }

        /// <summary>
        /// Runs once the race model is enabled, so only bones set up by then are captured; the
        /// component then destroys itself and records nothing more for this model.
        /// </summary>
        private void Update()
        {
            if (!_playerRaceModel.enabled)
            {
                return;
            }

            GrabBones();
            Destroy(this);
        }

        private void GrabBones()
        {
            if (_playerRaceModel == null)
            {
                return;
            }

            GrabBonesFromArray(Jiggle.Boob, _playerRaceModel._boobDynamicBones);
            GrabBonesFromArray(Jiggle.Ass, _playerRaceModel._assDynamicBones);
            // The belly bone field is passed as an array like the others; ear and tail bones are
            // searched in their containers, including inactive children.
            GrabBonesFromArray(Jiggle.Belly, _playerRaceModel._bellyDynamicBone);
            GrabBonesFromArray(Jiggle.Ear, _playerRaceModel._earDisplayContainer.GetComponentsInChildren<DynamicBone>(true));
            GrabBonesFromArray(Jiggle.Tail, _playerRaceModel._tailDisplayContainer.GetComponentsInChildren<DynamicBone>(true));
        }

        private static void GrabBonesFromArray(Jiggle jiggleType, DynamicBone[] bones)
        {
            foreach (var bone in bones)
            {
                foreach (var particle in bone.m_Particles)
                {
                    _particles.Add(new Defaults(particle, jiggleType));
                    if (JigglerCfg._jiggleOn.Value)
                    {
                        EditParticle(jiggleType, particle);
                    }
                }
            }
        }

        /// <summary>
        /// Reapplies config values to every recorded particle; while jiggle is off it does nothing
        /// and particles keep their current values.
        /// </summary>
        internal static void UpdateAllParticles()
        {
            if (!JigglerCfg._jiggleOn.Value)
            {
                return;
            }

            foreach (var particle in _particles)
            {
                if (particle._particle != null)
                {
                    EditParticle(particle._type, particle._particle);
                }
            }
        }

        /// <summary>
        /// Same as UpdateAllParticles, but only for particles of one body part.
        /// </summary>
        internal static void UpdateParticles(Jiggle type)
        {
            if (!JigglerCfg._jiggleOn.Value)
            {
                return;
            }

            foreach (var particle in _particles.Where(particle => particle._type == type))
            {
                if (particle._particle != null)
                {
                    EditParticle(particle._type, particle._particle);
                }
            }
        }

        /// <summary>
        /// Restores the snapshot values whether or not jiggle is on.
        /// </summary>
        internal static void ResetParticles()
        {
            foreach (var particle in _particles)
            {
                if (particle._particle != null)
                {
                    particle._particle.m_Stiffness = particle._stiffness;
                    particle._particle.m_Elasticity = particle._elasticity;
                    particle._particle.m_Damping = particle._damping;
                    particle._particle.m_Inert = particle._inert;
                }
            }
        }

        /// <summary>
        /// Each property takes its config entry for this body part when one exists and otherwise
        /// keeps its current value.
        /// </summary>
        private static void EditParticle(Jiggle type, DynamicBone.Particle particle)
        {
            particle.m_Stiffness = JigglerCfg.TryGetEntry(type, BoneProp.Stiffness, out var stiffness) ? stiffness.Value : particle.m_Stiffness;
            particle.m_Elasticity = JigglerCfg.TryGetEntry(type, BoneProp.Elasticity, out var elasticity) ? elasticity.Value : particle.m_Elasticity;
            particle.m_Damping = JigglerCfg.TryGetEntry(type, BoneProp.Damping, out var damping) ? damping.Value : particle.m_Damping;
            particle.m_Inert = JigglerCfg.TryGetEntry(type, BoneProp.Inert, out var inert) ? inert.Value : particle.m_Inert;
        }
    }
}
