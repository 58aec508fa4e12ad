/*
 * Runs a charge-and-release jumper: holding any key or touch while grounded starts a charge, and
 * releasing applies a force interpolated between MinJumpForce and MaxJumpForce by how long it was
 * held. Upward-facing Surface contacts count as ground, obstacles end the game, and the score is
 * horizontal distance from the start.
 */
using System;
using Common;
using UnityEngine;
using prefabs.Hypo;

namespace Hypo {
    public class HypoCharacter : GameCharacter {
        public Vector2 MinJumpForce;
        public Vector2 MaxJumpForce;
        public float MaxChargeTime;

        private bool _isCharging;
        private float _chargeStartTime;
        private Rigidbody2D _rigidbody2D;
        /// <summary>
        /// Counts upward-facing Surface contacts since the last jump; above zero means charging is
        /// allowed.
        /// </summary>
        private int _surfaceTouchCount;
        private Vector3 _startPos;
        private Animator _animator;

        private void Start() {
            GameEventManager.Resume(gameObject);
            _rigidbody2D = GetComponent<Rigidbody2D>();
            GetComponentInChildren<CollisionListeningObject>().RegisterCallback(typeof(Surface),
                SurfaceCollisionCallback);
            GetComponentInChildren<CollisionListeningObject>().RegisterCallback(typeof(Obstacle),
                ObstacleCollisionCallback);
            _startPos = transform.position;
            _animator = GetComponentInChildren<Animator>();
        }

        private void SurfaceCollisionCallback(Collision2D collision2D) {
            foreach (var contact in collision2D.contacts) {
                if (contact.normal.y > 0.0f) {
                    // One collision with two upward contacts adds two; only being nonzero matters.
                    ++_surfaceTouchCount;
                }
            }
        }

        public override int GetRating() {
            return (int) (transform.position - _startPos).x;
        }

        private void ObstacleCollisionCallback(Collision2D collision2D) {
            if (_animator) {
                _animator.SetTrigger("onFail");
            }

            GameUiManager.GetInstance().OnGameOver(GetRating(), gameObject);
        }

        private void JumpCharge() {
            if (!_isCharging && _surfaceTouchCount > 0) {
                _animator.SetBool("holdJump", true);
                _isCharging = true;
                _chargeStartTime = Time.time;
            }
        }

        private void Jump() {
            if (!_isCharging) {
                Debug.LogWarning("Jump called while not charging");
                return;
            }

            // Resetting the ground count means another charge needs a fresh landing.
            _surfaceTouchCount = 0;
            _isCharging = false;
            _animator.SetBool("holdJump", false);

            // Charge time is capped: with MaxChargeTime 2, holding 1 second gives ratio 0.5,
            // halfway between min and max force, and holding 3 seconds gives 1.
            var chargeRatio = Math.Min(MaxChargeTime, Time.time - _chargeStartTime) / MaxChargeTime;
            var jumpForce = Vector2.Lerp(MinJumpForce, MaxJumpForce, chargeRatio);
            _rigidbody2D.AddForce(jumpForce);
        }

        private void Update() {
            if (Input.anyKey || Input.touches.Length > 0) {
                JumpCharge();
            }
            else if (_isCharging) {
                Jump();
            }

            GameUiManager.GetInstance().UpdateScoreText(GetRating());
        }
    }
}
