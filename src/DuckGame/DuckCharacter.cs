/*
 * Drives a climbing character: each physics step it sets horizontal velocity from touch or A/D
 * input, tracks the highest y reached and shows the gain as the score. A child collision listener
 * routes hits: landing on a Block jumps with that block's multiplier, and touching an Obstacle
 * ends the game.
 */
using System;
using Common;
using UnityEngine;

namespace DuckGame {
    public class DuckCharacter : GameCharacter {
        private enum LeanDirection {
            Left,
            Right,
            None
        }

        private Rigidbody2D _rigidbody;
        /// <summary>
        /// Highest y so far; it only grows, so falling never lowers the score.
        /// </summary>
        private float _maxPos; 
        private float _startPos;

        public float JumpForce = 350f;
        public float LeanVelocity = 5f;


        private void Start() {
            GameEventManager.Resume(gameObject);
            _startPos = transform.position.y;
            _maxPos = transform.position.y;
            _rigidbody = GetComponent<Rigidbody2D>();
            var collisionListeningObject = GetComponentInChildren<CollisionListeningObject>();
            collisionListeningObject.RegisterCallback(typeof(Block), BlockCollisionCallback);
            collisionListeningObject.RegisterCallback(typeof(Obstacle), ObstacleCollisionCallback);
        }

        private void FixedUpdate() {
            if (GameEventManager.IsPaused) {
                return;
            }

            _maxPos = Math.Max(_maxPos, transform.position.y);
            switch (GetLeanDirection()) {
                case LeanDirection.Left:
                    // Multiplying by Vector2.up keeps only vertical speed, so x becomes exactly
                    // LeanVelocity each step instead of accumulating.
                    _rigidbody.velocity = _rigidbody.velocity * Vector2.up + Vector2.left * LeanVelocity;
                    break;
                case LeanDirection.Right:
                    _rigidbody.velocity = _rigidbody.velocity * Vector2.up + Vector2.right * LeanVelocity;
                    break;
                case LeanDirection.None:
                    _rigidbody.velocity *= Vector2.up;
                    break;
            }

            GameUiManager.GetInstance().UpdateScoreText(GetRating());
        }

        private LeanDirection GetTouchLeanDirection() {
            var touches = Input.touches;
            if (touches.Length == 0) {
                return LeanDirection.None;
            }

            var lastTouch = touches[touches.Length - 1];
            // Only the latest touch counts: on a 1080-pixel-wide screen x=600 leans right and
            // x=540 leans left, since zero is not greater than zero.
            return (lastTouch.position.x - Camera.main.pixelWidth * 0.5) > 0 ? LeanDirection.Right : LeanDirection.Left;
        }

        private LeanDirection GetLeanDirection() {
            var touchLeanDirection = GetTouchLeanDirection();
            if (touchLeanDirection != LeanDirection.None) {
                return touchLeanDirection;
            }
            
            // Touch wins over keys, and A is checked before D, so holding both leans left.
            if (Input.GetKey("a")) {
                return LeanDirection.Left;
            }

            if (Input.GetKey("d")) {
                return LeanDirection.Right;
            }

            return LeanDirection.None;
        }


        public void Jump(float jumpForceMultiplier) {
            // A jump is refused while rising, so repeated contacts in one ascent cannot stack
            // forces.
            if (_rigidbody.velocity.y > 0) {
                return;
            }

            // Zeroing velocity makes jump height independent of fall speed at impact.
            _rigidbody.velocity = Vector2.zero;
            _rigidbody.AddForce(Vector2.up * JumpForce * jumpForceMultiplier);
        }

        private void ObstacleCollisionCallback(Collision2D other) {
            var animator = GetComponentInChildren<Animator>();
            if (animator) {
                animator.SetTrigger("onFail");
            }

            GameUiManager.GetInstance().OnGameOver(GetRating(), gameObject);
        }

        public override int GetRating() {
            // Truncated toward zero: a climb of 12.9 units scores 12.
            return (int) (_maxPos - _startPos);
        }

        private void BlockCollisionCallback(Collision2D other) {
            foreach (var contact in other.contacts) {
                // Only an upward normal (landing on top) jumps; the return stops at the first such
                // contact so the block is hit once.
                if (contact.normal.y > 0.0f) {
                    var block = other.gameObject.GetComponent<Block>();
                    var jumpForceMultiplier = block.JumpForceMultiplier;
                    Jump(jumpForceMultiplier);
                    block.OnPlayerCollision();
                    return;
                }
            }
        }
    }
}
