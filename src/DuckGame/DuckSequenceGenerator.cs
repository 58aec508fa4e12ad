/*
 * Adapts the pivot-based sequence generator: a sequence's leftmost SequenceBordrer child is its
 * pivot, offsets between pivots come from collider bounds, and a sequence counts as visible while
 * its pivot's top edge is above the screen bottom.
 */
using System.Linq;
using Common;
using Runner;
using UnityEngine;

namespace DuckGame {
    public class DuckSequenceGenerator : PivotBasedSequenceGenerator {
        protected override GameObject FindPivot(GameObject sequence) {
            return sequence.GetComponentsInChildren<SequenceBordrer>().OrderBy(block => block.transform.position.x)
                .First().gameObject;
        }

        protected override Vector3 GetDelta(GameObject oldPivot, GameObject newPivot) {
            var oldCollider = oldPivot.GetComponent<Collider2D>();
            var newCollider = newPivot.GetComponent<Collider2D>();
            var newPivotPos = new Vector3(newCollider.bounds.max.x, newCollider.bounds.max.y, 0);
            // The offset runs from the old pivot's bottom-right corner to the new pivot's
            // top-right corner.
            var oldPivotPos = new Vector3(oldCollider.bounds.max.x, oldCollider.bounds.min.y, 0);
            return newPivotPos - oldPivotPos;
        }

        protected override bool IsSeqVisible(GameObject seq) {
            var pivotObject = FindPivot(seq);
            var pos = pivotObject.GetComponent<Collider2D>().bounds.max;
            var screenPt = Camera.main.WorldToScreenPoint(pos);
            return screenPt.y > 0;
        }
    }
}
