/*
 * One link in a path: PathMovingObject moves to each node and then on to its NextNode, stopping
 * where NextNode is null.
 */
using UnityEngine;

namespace Common
{
    public class PathNode : MonoBehaviour
    {
        public PathNode NextNode;

        void OnDrawGizmos()
        {
            Gizmos.color = Color.blue;
            if (NextNode != null)
            {
                Gizmos.DrawLine(transform.position, NextNode.transform.position);
            }            
        }
    }
}
