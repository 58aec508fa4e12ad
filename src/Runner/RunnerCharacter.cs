/*
 * Drives the runner's player: each physics step pushes it right with at least a minimum speed,
 * lifts it while Jump is held or the screen is touched, and clamps its vertical speed. The score
 * is the whole-unit distance travelled along x and is sent to the UI every frame. Touching an
 * Obstacle, reported by a child collision listener registered in Start, plays the fail animation,
 * stops player control and ends the game.
 */
using System;
using Common;
using Runner;
using UnityEngine;

namespace Runner
{
    public class RunnerCharacter : GameCharacter
    {
        private Rigidbody2D _rigidbody2D;
        public float Velocity = 5f;
        public float MinimumHorizontalSpeed = 0.2f;
        public float MaxVerticalSpeed = 1f;
        public Vector2 FlyForce = Vector2.up;
        private Vector3 _startPos;
        private bool _gameOver;
        private Animator _animator;

        void Start()
        {
            GameEventManager.Resume(gameObject);
            _startPos = transform.position;
            _rigidbody2D = GetComponent<Rigidbody2D>();
            _animator = GetComponentInChildren<Animator>();
            var collisionListener = GetComponentInChildren<CollisionListeningObject>();
            collisionListener.RegisterCallback(typeof(Obstacle), ObstacleCollisionCallback);
        }

        public void Update()
        {
            GameUiManager.GetInstance().UpdateScoreText(GetRating());
        }

        void FixedUpdate()
        {
            // After a game over or while paused this script changes no velocity, leaving the body
            // to plain physics.
            if (this._gameOver || GameEventManager.IsPaused)
            {
                return;
            }
            _rigidbody2D.velocity += Vector2.right * Velocity;
            if (_rigidbody2D.velocity.x < MinimumHorizontalSpeed)
            {
                // Raises x speed to exactly the minimum, so 0.1 becomes 0.2 with the default
                // minimum.
                _rigidbody2D.velocity += Vector2.right * (MinimumHorizontalSpeed - _rigidbody2D.velocity.x);
            }

            if (Input.GetButton("Jump") || Input.touches.Length > 0)
            {
                AddForce();
                _animator.SetBool("isFly", true);
            }
            else
            {
                _animator.SetBool("isFly", false);
            }

            // ограничение скорости по у
            var yVelSurplus = MaxVerticalSpeed - Math.Abs(_rigidbody2D.velocity.y);
            if (yVelSurplus <= 0)
            {
                // Clamps y speed to ±MaxVerticalSpeed: with the default 1, a velocity of 3 gives
                // surplus -2 and becomes 3 - 2 = 1, and -3 becomes -1.
                _rigidbody2D.velocity -= Math.Sign(_rigidbody2D.velocity.y) * Vector2.down * yVelSurplus;
            }
        }

        void AddForce()
        {
            _rigidbody2D.AddForce(FlyForce, ForceMode2D.Impulse);
        }

        public override int GetRating()
        {
            // The cast truncates toward zero, so a start x of 2 and a current x of 14.7 give 12.
            return (int)(transform.position.x - _startPos.x);
        }

        private void ObstacleCollisionCallback(Collision2D other)
        {
            var animator = GetComponentInChildren<Animator>();
            if (animator)
            {
                animator.SetTrigger("onFail");
            }
            _gameOver = true;
            GameUiManager.GetInstance().OnGameOver(GetRating(), gameObject);
        }
    }
}
