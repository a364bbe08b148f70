/*
 * Simulates one sound pulse as a fan of particles and draws it with pooled line renderers. The
 * constructor spreads one particle per degree of width around the aim angle. Each Update steps the
 * particles, groups neighbours that share a mirrored origin and lie close together, and maps each
 * group of four or more onto a LineRenderer. WaveManager calls Update every frame and drops the
 * wave after Kill.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;


namespace BatGame
{
    public class Wave
    {
        public struct WaveParams
        {
            public float angle;
            public float width;
            public float speed;
            public float maxLifetime;
            public float decay;
            public float power;
            public float radius;
            public bool ignoreCollisionEvents;
        }

        public class ParticleGroup
        {
            public Vector2 origin;
            public List<WaveParticle> particles = new List<WaveParticle>();
        }

        const float MAX_POWER = 10f;
        const float MAX_WIDTH = .8f;
        const float MIN_WIDTH = .4f;
        const float SPLIT_DISTANCE_THRESHOLD = 1f;

        /// <summary>
        /// Seconds this wave has run, compared with maxLifetime to decide when to Kill.
        /// </summary>
        public float lifespan;
        public Vector3 origin;
        public WaveManager manager;
        public WaveParticle[] particles;

        public List<LineRenderer> renderers;
        public int numParticles = 0;
        private GameObject waveRendererPrefab;
        public WaveParams waveParams;
        public List<WaveParticle> leadParticles = new List<WaveParticle>();
        float lifePercent;
        float simTime;
        List<ParticleGroup> particleGroups = new List<ParticleGroup>();

        public Wave(Vector3 point, WaveParams waveParams)
        {
            waveRendererPrefab = Resources.Load<GameObject>("Prefabs/WaveRenderer");
            renderers = new List<LineRenderer>();

            this.waveParams = waveParams;
            // One particle per degree: a width of 90 gives 90 particles, and a width below 1 gives
            // none.
            numParticles = (int)waveParams.width;
            origin = point;

            // Rotating about Vector3.back turns clockwise, so the fan starts width/2 anticlockwise
            // of the aim and each step turns clockwise by width/numParticles. For example, angle
            // 90 and width 90 run from 45 to 134.
            Vector3 dir = Quaternion.AngleAxis(waveParams.angle - waveParams.width * .5f, Vector3.back) * Vector2.up;

            particles = new WaveParticle[numParticles];
            Quaternion step = Quaternion.Euler(0, 0, -(waveParams.width / numParticles));
            for (int i = 0; i < numParticles; i++)
            {
                var pos = point;
                pos += dir * waveParams.radius;
                WaveParticle wp = new WaveParticle();
                wp.origin = origin;
                wp.direction = dir;
                wp.position = pos;

                wp.parentWave = this;
                wp.lifespan = waveParams.maxLifetime;
                particles[i] = wp;

                dir = step * dir;
            }
        }

        public void Update()
        {
            simTime += Time.deltaTime;
            particleGroups.Clear();
            // The first live particle opens a group through this differing origin, so the || never
            // reads the last entry of an empty group.
            Vector2 lastParent = new Vector2(-999, -999);

            ParticleGroup parentGroup = new ParticleGroup();
            for (int i = 0; i < particles.Length; i++)
            {
                var cur = particles[i];
                if (cur.dead)
                    continue;

                cur.Simulate();

                // Checked after Simulate, so a particle still moves on the step it expires, but it
                // is not drawn.
                if (simTime > cur.lifespan)
                {
                    cur.dead = true;
                    continue;
                }
                // Origins are rounded to 0.01 so that particles mirrored by the same wall compare
                // equal despite float error.
                Vector2 thisParent = new Vector2(Mathf.Round(cur.origin.x * 100) / 100f, Mathf.Round(cur.origin.y * 100) / 100f);

                if (thisParent != lastParent ||
                 (parentGroup.particles[parentGroup.particles.Count - 1].position - cur.position).magnitude > SPLIT_DISTANCE_THRESHOLD)
                {
                    parentGroup = new ParticleGroup();
                    lastParent = thisParent;
                    parentGroup.origin = thisParent;
                    particleGroups.Add(parentGroup);

                }
                parentGroup.particles.Add(cur);
            }

            leadParticles.Clear();
            for (int i = 0; i < particleGroups.Count; i++)
            {
                var particleGroup = particleGroups[i];
                // Groups under 4 particles are dropped, and i-- revisits the index that the
                // removal shifted into.
                if (particleGroup.particles.Count < 4)
                {
                    particleGroups.Remove(particleGroup);
                    i--;
                }
                else if (particleGroup.particles.Count > 32)
                {
                    // Groups of more than 32 contribute their middle particle, for example index
                    // 20 of 40.
                    var particle = particleGroup.particles[particleGroup.particles.Count / 2];
                    leadParticles.Add(particle);
                    Debug.DrawRay(particle.position, particle.direction);
                }
            }

            // Renderers are only ever added, up to the largest group count seen; the loop below
            // disables extras rather than destroying them.
            for (int i = renderers.Count, end = particleGroups.Count; i < end; i++)
            {
                var waveRenderer = GameObject.Instantiate(waveRendererPrefab);
                var lr = waveRenderer.GetComponent<LineRenderer>();
                lr.name = "WR " + renderers.Count;
                

                // Width grows with power: power 3 gives 0.4 + 0.4 * 0.3 = 0.52, and Mathf.Lerp
                // clamps, so power past 10 stays at 0.8.
                float width = Mathf.Lerp(MIN_WIDTH, MAX_WIDTH, waveParams.power / MAX_POWER);
                lr.startWidth = width;
                lr.endWidth = width;
                renderers.Add(lr);
            }

            for (int i = 0; i < renderers.Count; i++)
            {
                var lr = renderers[i];
                if (i < particleGroups.Count)
                {
                    var pg = particleGroups[i];
                    lr.numPositions = pg.particles.Count;
                    Vector3[] positions = new Vector3[pg.particles.Count];
                    for (int j = 0; j < pg.particles.Count; j++)
                    {
                        positions[j] = pg.particles[j].position;
                    }

                    // Fades by the first particle's lifespan and writes keys[1], so the prefab's
                    // gradient needs at least two alpha keys.
                    float alpha = Mathf.Lerp(1f, 0f, manager.fadeCurve.Evaluate(simTime / pg.particles[0].lifespan));
                    Gradient gradient = lr.colorGradient;
                    GradientAlphaKey[] keys = gradient.alphaKeys;
                    keys[1].alpha = alpha;
                    gradient.alphaKeys = keys;
                    lr.colorGradient = gradient;

                    lr.SetPositions(positions);
                    lr.enabled = true;
                }
                else
                {
                    lr.enabled = false;
                }
            }

            // With a maxLifetime of 0 or less, Kill is never called, while every particle dies on
            // its first step, since its lifespan is that same value.
            if (waveParams.maxLifetime > 0)
            {
                lifespan += Time.deltaTime;
                if (lifespan > waveParams.maxLifetime)
                    Kill();
            }
        }


        public void Kill()
        {
            for (int i = 0; i < renderers.Count; i++)
            {
                LineRenderer lr = renderers[i];
                UnityEngine.Object.Destroy(lr.gameObject);
            }

            // The manager only queues removal, so the list it is iterating is not changed during
            // this call.
            manager.DestroyWave(this);
        }



    }


}
