/*
 * Emits a full-circle wave from this object's position every interval seconds while waveHouseOn is
 * set.
 */
using UnityEngine;
using DG.Tweening;

namespace BatGame
{
    public class WavehouseController : MonoBehaviour
    {
        public bool waveHouseOn;
        public float interval;

        public float waveSpeed;
        public float waveMaxLifetime;
        public float wavePower;
        public float waveRadius;
        
        // Use this for initialization
        void Start()
        {
            // interval is read only here, and clearing waveHouseOn pauses emission without
            // stopping the repeat.
            InvokeRepeating("EmitSound", 0, interval);
        }

        // Update is called once per frame
        void Update()
        {
            
        }

        void EmitSound()
        {
            if(waveHouseOn)
            {
                Wave.WaveParams waveParams = new Wave.WaveParams();
                waveParams.speed = waveSpeed;
                waveParams.maxLifetime = waveMaxLifetime;
                waveParams.angle = 0;
                // A width of 360 makes 360 particles, one per degree, so the angle only sets where
                // the ring starts.
                waveParams.width = 360;
                waveParams.power = wavePower;
                waveParams.radius = waveRadius;

                WaveManager.wmanager.GenerateWave(transform.position, waveParams);

            }
        }
    }

}
