/*
 * Supplies the pivot, offset and visibility rules for runner sequences. A sequence's pivot is its
 * leftmost SequenceBordrer, and a new sequence's pivot is offset so its top-left corner meets the
 * old pivot's upper-right corner.
 */
using System.Linq;
using Common;
using UnityEngine;

namespace Runner
{
    public class RunneerSequenceGenerator : PivotBasedSequenceGenerator
    {

        protected override GameObject FindPivot(GameObject sequence)
        {
            return sequence.GetComponentsInChildren<SequenceBordrer>().OrderBy(border => border.transform.position.x).First().gameObject;
        }

        protected override Vector3 GetDelta(GameObject oldPivot, GameObject newPivot)
        {
            var newCollider = newPivot.GetComponent<Collider2D>();
            var deltaCollider = oldPivot.GetComponent<Collider2D>();
            var delta = deltaCollider.bounds.max - new Vector3(newCollider.bounds.min.x, newCollider.bounds.max.y, newCollider.bounds.max.z);
            return delta;

        }

        protected override bool IsSeqVisible(GameObject seq)
        {
            var pivot=FindPivot(seq);
            var point = pivot.GetComponent<Collider2D>().bounds.max;
            var pos = Camera.main.WorldToScreenPoint(point);
            // This uses the pivot collider's right edge, so a sequence counts as visible until
            // that edge crosses the screen's left side.
            return pos.x > 0;
        }
    }
}
