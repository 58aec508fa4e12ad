/*
 * Draws an editor-only red marker for a sequence border: a vertical line spanning its
 * BoxCollider2D height, centred on the object, with two 10-unit lines running right from its ends.
 */
using UnityEngine;

namespace Runner
{
    public class SequenceBordrer : MonoBehaviour
    {
        private void OnDrawGizmos()
        {
            Gizmos.color = Color.red;
            var colSize = GetComponent<BoxCollider2D>().size.y;
            Vector3 top = transform.position + new Vector3(0, colSize / 2, 0);
            Vector3 bottom = transform.position - new Vector3(0, colSize / 2, 0);
            Gizmos.DrawLine(top, bottom);
            Gizmos.DrawLine(top, top + new Vector3(10, 0, 0));
            Gizmos.DrawLine(bottom, bottom + new Vector3(10, 0, 0));
        }

    }
}
