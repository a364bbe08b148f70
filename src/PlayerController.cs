/*
 * Moves the player's rigidbody from axis input and mirrors the "Player" object to face its travel
 * direction. On a mouse click it plays a random chirp and emits four waves through the WaveManager
 * singleton. FixedUpdate handles movement, the click and the cooldown countdown in one step, and
 * Burst runs as a coroutine so the waves are spaced in time. SwarmPool sets isLocked while a bat
 * joins, and reads the flipped scale to orient new bats.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace BatGame
{
    public class PlayerController : Entity
    {
        public float maxMovSpeed;
        public Transform spriteTran;
        Rigidbody2D rb;

        GameObject player;
        [HideInInspector] public Animator playerAnim;
        [Header("SoundWave")]
        public Transform soundOrigin;

        [HideInInspector] public bool lookingRight = true;
        [HideInInspector] public bool isLocked = false;
        public float timeBetweenWaves = 0.1f;
        public float waveSpeed = 3.0f;
        public float waveDecay = 2.0f;
        public float waveWidth = 90.0f;
        public int wavePower = 3;
        public float waveRadius = 0.5f;

        /// <summary>
        /// Seconds between bursts; 0 lets every click fire.
        /// </summary>
        public float cooldown = 0f;
        float cooldownTimer = 0.0f;
        bool isCooling = false;

        [Header("Swarm Bonus")]
        public float plusSpeedEach = 0f;
        public float plusWavePower = 0f;
        
        [Header("Sound Stuff")]

        public static int current_chirp_index;
        /// <summary>
        /// Static, so these are shared by every PlayerController, and each Start replaces them.
        /// </summary>
        public static List<int> active_chirps;
        public static AudioClip[] chirp_clips;
        AudioSource chirp_source;

        private void Start()
        {
            rb = GetComponentInChildren<Rigidbody2D>();
            player = GameObject.Find("Player");
            playerAnim = player.GetComponent<Animator>();
            
            active_chirps = new List<int>();
            chirp_source = GetComponent<AudioSource>();
            
            chirp_clips = new AudioClip[4];
            chirp_clips[0] = Resources.Load("Bat Chirps/BatChirp_3") as AudioClip;
            chirp_clips[1] = Resources.Load("Bat Chirps/BatChirp_4") as AudioClip;
            chirp_clips[2] = Resources.Load("Bat Chirps/BatChirp_5") as AudioClip;
            chirp_clips[3] = Resources.Load("Bat Chirps/BatChirp_6") as AudioClip;
        }

        private void FixedUpdate()
        {
            if(!isLocked)
            {
                float horizontal = Input.GetAxis("Horizontal");
                float vertical = Input.GetAxis("Vertical");

                // Both axes scale independently, so diagonal input is faster: with maxMovSpeed 5
                // and both axes at 1, the speed is about 7.07.
                rb.velocity = new Vector2(horizontal * maxMovSpeed, vertical*maxMovSpeed);
                // Zero horizontal input keeps the current facing; only movement against it flips.
                if (horizontal > 0 && !lookingRight || horizontal < 0 && lookingRight)
                {
                    Flip();
                }


            }
            else
            {
                // While locked, the body is held still, but the click below can still fire.
                rb.velocity = new Vector2( 0,0);
            }

            if(Input.GetKeyDown(KeyCode.Mouse0))
            {
                if(!isCooling)
                {
                    StartCoroutine(Burst(false));
                    // The timer is armed in the same step, so the check below sets isCooling
                    // before another click is read.
                    cooldownTimer = cooldown;
                }
                
            }
            if (cooldownTimer > 0f)
            {
                isCooling = true;
                // Inside FixedUpdate, Time.deltaTime is the fixed step, so a 0.5 cooldown with a
                // 0.02 step lasts 25 steps.
                cooldownTimer -= 1f * Time.deltaTime;
            }
            else if (cooldownTimer <= 0f)
            {
                isCooling = false;
            }
        }

        void Flip()
        {
            lookingRight = !lookingRight;
            // Mirrors the "Player" object, not the rigidbody's; SwarmPool checks the sign of this
            // scale when a bat joins.
            Vector3 scaler = player.transform.localScale;
            scaler.x *= -1;
            player.transform.localScale = scaler;

        }

        IEnumerator Burst(bool isCharged)
        {
            Vector3 direction = Camera.main.ScreenToWorldPoint(Input.mousePosition) - soundOrigin.position;
            // Atan2 takes x before y, so the angle is in degrees clockwise from straight up, as
            // Wave expects: a cursor to the right gives 90, and one above gives 0.
            float angle = Mathf.Atan2(direction.x, direction.y) * Mathf.Rad2Deg;
            
            Wave.WaveParams waveParams = new Wave.WaveParams();
            waveParams.speed = waveSpeed;
            waveParams.maxLifetime = waveDecay;
            waveParams.angle = angle;
            waveParams.width = waveWidth;
            waveParams.power = wavePower;
            waveParams.radius = waveRadius;

            // generate random chirps and sounds here
            
            current_chirp_index = Random.Range(0, 4);
            // Integer Random.Range excludes its upper bound, so the index is 0 to 3, matching the
            // four loaded clips.
            chirp_source.clip = chirp_clips[current_chirp_index];
            chirp_source.Play();
            Debug.Log("Chirp:" + current_chirp_index);

            // The angle is fixed at the click, but soundOrigin is read at each emission, so the
            // four waves follow the moving bat.
            WaveManager.wmanager.GenerateWave(soundOrigin.position, waveParams);
            yield return new WaitForSeconds(timeBetweenWaves);
            WaveManager.wmanager.GenerateWave(soundOrigin.position, waveParams);
            yield return new WaitForSeconds(timeBetweenWaves);
            WaveManager.wmanager.GenerateWave(soundOrigin.position, waveParams);
            yield return new WaitForSeconds(timeBetweenWaves);
            WaveManager.wmanager.GenerateWave(soundOrigin.position, waveParams);
            yield return null;
        }

    }

}
