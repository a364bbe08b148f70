/*
 * Holds the active waves, reachable through the static wmanager set in Awake, and updates each one
 * every frame. Additions and removals go through queues that are applied at the start of Update,
 * so a Kill or GenerateWave during the loop never changes the list being enumerated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace BatGame
{
    public class WaveManager : Entity
    {
        public static WaveManager wmanager;
        public List<Wave> activeWaves;
        public AnimationCurve fadeCurve;
        Queue<Wave> removed = new Queue<Wave>();
        Queue<Wave> added = new Queue<Wave>();

        void Awake()
        {
            wmanager = this;
        }
        // Use this for initialization
        void Start()
        {
            activeWaves = new List<Wave>();
        }

        // Update is called once per frame
        void Update()
        {
            while (removed.Count > 0)
            {
                // Removals are applied first, so a wave killed last frame gets no further Update.
                activeWaves.Remove(removed.Dequeue());
            }
            while (added.Count > 0)
            {
                activeWaves.Add(added.Dequeue());
            }

            foreach (var current in activeWaves)
            {
                current.Update();
            }
        }

        public void DestroyWave(Wave wave)
        {
            removed.Enqueue(wave);
        }

        public Wave GenerateWave(Vector3 origin, Wave.WaveParams waveParams)
        {
            Wave newWave = new Wave(origin, waveParams);
            newWave.manager = this;
            // This works even before Start has built activeWaves, since only the queue is touched.
            added.Enqueue(newWave);

            return newWave;
        }
    }

}
