/*
 * Controls the wall-climbing cat. It snaps to the first wall of the start sequence. Each physics
 * step reads A/D or touches on either half of the screen: pressing toward the wall the cat touches
 * makes it climb, and pressing away makes it jump. Wall collisions reported by the child collider
 * set which side is touched, and a jump clears that until the next wall hit. Hitting an obstacle
 * ends the game. The score is the highest height reached above the start, and it is sent to the UI
 * every step.
 */
using System;
using Common;
using UnityEngine;

namespace CatGame {
    public class CatCharacter : GameCharacter {
        public float ClimbStartVelocity = 5;
        public float ClimbMaxVelicity = 10;
        public float ClimbAcceleration = 0.3f;
        public Vector2 JumpForce = new Vector2(0.3f, 4f);
        public GameObject targetGraphic;
        
        private CollisionListeningObject _charCollider;
        private Rigidbody2D _charBody;

        private WallCollision _currentCollision;
        private Vector3 _startPos;
        private Animator _animator;

        private void Start() {
            GameEventManager.Resume(gameObject);
            _charBody = GetComponent<Rigidbody2D>();
            _charCollider = GetComponentInChildren<CollisionListeningObject>();
            _animator = GetComponentInChildren<Animator>();

            var calldCollider = _charCollider.GetComponent<Collider2D>();

            var wall1 = AbstarctEnablingSigleton<AbstractSequenceGenerator>.GetInstance().StartSeq.GetComponentInChildren<Wall>();
            var wallCollider = wall1.GetComponent<Collider2D>();
            var colliderToWall = wallCollider.bounds.ClosestPoint(transform.position);
            
            // Puts the cat against the wall surface, offset by its collider's extents times the
            // sign of the side it started on. For example, a cat at x=3 next to a wall point at
            // x=1 gets sign +1 and ends at 1 plus the extent.
            transform.position = colliderToWall + 
                                 calldCollider.bounds.extents * Math.Sign(transform.position.x - colliderToWall.x);
            
            _startPos = transform.position;
            // Starting in contact with the wall lets the very first input climb or jump.
            _currentCollision = GetWallCollision(wallCollider);
            
            _charCollider.RegisterCallback(typeof(Wall), WallCollisionCallback);
            _charCollider.RegisterCallback(typeof(Obstacle), ObstacleCollisionCallback);
            // The highest height starts at the start height, so the rating starts at 0.
            _maxPos = _startPos.y;
        }

        private float GetJumpXMultiplier() {
            // A left wall pushes the jump right (+1); Right gives -1. None also gives -1, but Jump
            // returns before using it.
            return _currentCollision == WallCollision.Left ? 1 : -1;
        }

        private WallCollision GetWallCollision(Collider2D objCollider) {
            var wall = objCollider.transform.GetComponent<Wall>();
            
            if (!wall) {
                return WallCollision.None;
            }

            // A wall centre to the right of the cat means Right; a centre at exactly the same x
            // counts as Left.
            var dx = objCollider.bounds.center.x - transform.position.x;

            if (dx > 0) {
                return WallCollision.Right;
            }

            return WallCollision.Left;
        }

        private void FixedUpdate() {
            if (GameEventManager.IsPaused) {
                return;
            }

            // The height is recorded before input, so the rating can only grow.
            _maxPos = Math.Max(_maxPos, transform.position.y);

            // A or a left-half touch climbs a left wall and jumps off a right wall; D does the
            // mirror. If both are held, both blocks run, and a jump in the first sets None so the
            // second does nothing.
            if (Input.GetKey(KeyCode.A) ||TouchActive(true) ) {
                if (_currentCollision == WallCollision.Left) {
                    Climb();
                }
                
                if (_currentCollision == WallCollision.Right) {
                    Jump();
                }
            }

            
            if (Input.GetKey(KeyCode.D) || TouchActive(false)) {
                if (_currentCollision == WallCollision.Right) {
                    Climb();
                }

                if (_currentCollision == WallCollision.Left) {
                    Jump();
                }
                
            }
            
            _animator.SetFloat("speed", _charBody.velocity.y);
            AbstarctEnablingSigleton<GameUiManager>.GetInstance().UpdateScoreText(GetRating());

        }

        /// <summary>
        /// Returns true if any touch is on the requested half. leftSide XOR (dx &gt; 0) is true for
        /// a left touch when leftSide is set and for a right touch otherwise. A touch exactly at
        /// the centre counts as left.
        /// </summary>
        private bool TouchActive(bool leftSide) {
            var touches = Input.touches;

            bool others = false;
            
            foreach (var t in touches) {
                var dx = t.position.x - Camera.main.pixelWidth * 0.5;
                others = others || (leftSide ^ (dx > 0));
            }

            return others;
        }

        private void Jump() {
            if (_currentCollision == WallCollision.None) {
                return;
            }

            var mult = GetJumpXMultiplier();

            // Zeroing velocity first makes every jump the same, whatever the climb speed was.
            _charBody.velocity = Vector2.zero;
            _charBody.AddForce(new Vector2(JumpForce.x * mult, JumpForce.y));
            // Clearing the contact blocks climbing and jumping until a wall collision sets a side
            // again.
            _currentCollision = WallCollision.None;
            _animator.SetTrigger("onJump");
            
            // Mirrors the graphic horizontally so the cat faces the other wall.
            targetGraphic.transform.localScale = new Vector3(
                -targetGraphic.transform.localScale.x,
                targetGraphic.transform.localScale.y,
                targetGraphic.transform.localScale.z);

            
        }

        private void Climb() {
            if (_currentCollision == WallCollision.None) {
                return;
            }

            // Clamps upward speed between ClimbStartVelocity and ClimbMaxVelicity and zeroes
            // horizontal speed. From rest with 5, 10 and 0.3, the speed goes 5, then 5.3, 5.6 and
            // so on, up to 10.
            _charBody.velocity = new Vector2(0f, Math.Min(ClimbMaxVelicity, 
                Math.Max(ClimbStartVelocity, _charBody.velocity.y + ClimbAcceleration)));
        }
        
        private void WallCollisionCallback(Collision2D collision2D) {
            // A collider without a Wall component yields None, which disables climbing.
            _currentCollision = GetWallCollision(collision2D.collider);
        }

        private void ObstacleCollisionCallback(Collision2D other) {
            _animator.SetTrigger("onFail");
            AbstarctEnablingSigleton<GameUiManager>.GetInstance().OnGameOver(GetRating(), gameObject);
        }

        public override int GetRating() {
            // The cast truncates toward zero; a peak 7.9 units above the start scores 7.
            return (int)(_maxPos - _startPos.y);
        }

        private void ResetPosition() {
            // Camera.main keeps its x and z and only takes the cat's height.
            transform.position = _startPos;
            Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, transform.position.y, Camera.main.transform.position.z);
        }

        private enum WallCollision {
            Left,
            Right,
            None
        }

        /// <summary>
        /// Highest y reached this run, read by GetRating.
        /// </summary>
        private float _maxPos;
    }
}
