/*
 * Moves one wave particle per frame and bounces it off colliders on the "Opaque" layer, with up to
 * four raycasts per step. Each hit is reported to any WaveReciever component on the struck
 * collider. The collision struct carries the particle, hit point and normal to that receiver.
 */
using UnityEngine;

namespace BatGame
{
    public struct WaveParticleCollision
    {
        public WaveParticle particle;
        public Vector2 point;
        public Vector2 normal;
    }

    public interface WaveReciever
    {
        void OnWaveCollide(WaveParticleCollision coll);
    }

    public class WaveParticle
    {
        const int maxResimulations = 4;

        public Vector2 position;
        public Vector2 direction;
        public Wave parentWave;
        public float lifespan;
        public bool dead;

        public Vector2 lastHitNormal;
        /// <summary>
        /// The source the particle appears to come from; every bounce mirrors it across the wall.
        /// </summary>
        public Vector2 origin;
        public int numBounces = 0;

        public void Simulate()
        {
            Vector2 movement = direction * parentWave.waveParams.speed * Time.deltaTime;
            int resimCounter = 0;
            RaycastHit2D hit;
            do
            {
                hit = Physics2D.Raycast(
                    position,
                    movement,
                    movement.magnitude,
                    LayerMask.GetMask("Opaque"));
                if (hit.collider != null)
                {
                    WaveReciever waveReciever = hit.collider.GetComponent<WaveReciever>();
                    // Each raycast hit within a step sends its own event, so one step can notify
                    // up to four times.
                    if (waveReciever != null && !parentWave.waveParams.ignoreCollisionEvents)
                    {
                        var evt = new WaveParticleCollision();
                        evt.particle = this;
                        evt.point = hit.point;
                        evt.normal = hit.normal;
                        waveReciever.OnWaveCollide(evt);
                    }
                    movement = Vector2.Reflect(movement, hit.normal);

                    // The wall's tangent. Reflecting across it keeps toHit's normal part and flips
                    // its tangent part, which places origin at its mirror image behind the wall,
                    // the point that Wave groups by.
                    var dir = new Vector2(hit.normal.y, -hit.normal.x);
                    Vector2 toHit = hit.point - origin;
                    toHit = Vector2.Reflect(toHit, dir); // reflect along normal
                    origin = hit.point + toHit;

                    // Leftover travel continues from the hit point: a 0.3 step that hits at 0.1
                    // carries on for 0.2 along the reflection.
                    movement = movement.normalized * (movement.magnitude - hit.distance);
                    position = hit.point;
                    lastHitNormal = hit.normal;
                    resimCounter++;
                }
            }
            while (hit.collider != null && resimCounter < maxResimulations);

            if (resimCounter > 0)
            {
                // The decay cost applies once per step that had any hits, whatever their number.
                // It reads decay, which no emitter sets, so it stays 0.
                lifespan -= parentWave.waveParams.decay;
            }

            // After the fourth hit, the remaining movement is applied without a further raycast.
            direction = movement.normalized;
            position += movement;
        }
    }

}
