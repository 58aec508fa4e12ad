/*
 * Counts player hits and removes the block after Strength of them, playing its child particle
 * effect, if any, on every hit.
 */
using UnityEngine;
using Object = UnityEngine.Object;

namespace DuckGame
{
    public class Block : MonoBehaviour
    {
        private Collider2D _collider2D;

        public int Strength;
        private int _remainingStrength;

        public float JumpForceMultiplier = 1f;

        public float DestroyDelay = 0.2f;

        private ParticleSystem _particleSystem;

        private void Start()
        {
            _collider2D = GetComponent<Collider2D>();
            _remainingStrength = Strength;
            _particleSystem = GetComponentInChildren<ParticleSystem>();
        }

        private void DestroySelf()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// With Strength 3, the third hit schedules removal after DestroyDelay. Later hits only
        /// replay the particles. A Strength of 0 or less never removes the block.
        /// </summary>
        public void OnPlayerCollision()
        {
            if (_particleSystem != null)
            {
                _particleSystem.Play();
            }

            if (_remainingStrength <= 0)
            {
                return;
            }

            _remainingStrength--;
            if (_remainingStrength == 0)
            {
                Invoke("DestroySelf", DestroyDelay);
            }
        }
    }
}
