/*
 * Moves an object along a chain of PathNode objects at a fixed speed per physics step, and
 * destroys it when the chain ends.
 */
using UnityEngine;

namespace Common
{
    public class PathMovingObject : MonoBehaviour
    {
        public PathNode FirstNode;
        public float Velocity;
        public bool RotateToTarget;
        private Rigidbody2D _rb;

        private PathNode _currentNode;

        void Start()
        {
            // Start runs after Instantiate returns, so a FirstNode assigned right after spawning
            // is the one used.
            _currentNode = FirstNode;
        }

        void FixedUpdate()
        {
            // Reached when the last node's NextNode is null, when FirstNode was never set, or when
            // the node was destroyed.
            if (!_currentNode)
            {
                Destroy(gameObject);
                return;
            }

            float distance = Velocity * Time.deltaTime;

            // Example: Velocity 5 with a 0.02 step gives 0.1. A node 0.08 away is snapped onto,
            // and the next node is targeted from the following step.
            if (Vector2.Distance(transform.position, _currentNode.transform.position) <= distance)
            {
                transform.position = _currentNode.transform.position;
                _currentNode = _currentNode.NextNode;
                return;
            }

            if (RotateToTarget)
            {
                WatchTarget();
            }

            transform.position = Vector3.MoveTowards(transform.position, _currentNode.transform.position, distance);
        }

        private void WatchTarget()
        {
            Vector3 delta = _currentNode.transform.position - transform.position;
            delta.Normalize();
            float angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
            // Subtracting 90 turns the object's up axis, rather than its right axis, toward the
            // target.
            transform.rotation = Quaternion.Euler(0f, 0f, angle - 90);
        }

        void OnDrawGizmos()
        {
            Gizmos.color = Color.cyan;
            if (FirstNode != null)
            {
                Gizmos.DrawLine(transform.position, FirstNode.transform.position);
            }
        }
    }
}
