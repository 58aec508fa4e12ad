/*
 * Places a new sequence relative to the last one. Subclasses find a pivot object in each sequence
 * and give the delta between the pivots; the sealed position method adds that delta and Offset to
 * the last sequence's position.
 */
using UnityEngine;

namespace Common
{
    public abstract class PivotBasedSequenceGenerator : AbstractSequenceGenerator
    {
        public Vector2 Offset;
        protected abstract GameObject FindPivot(GameObject sequence);

        protected abstract Vector3 GetDelta(GameObject oldPivot, GameObject newPivot);

        protected sealed override Vector3 GetNewSequencePosition(GameObject lastSequence, GameObject newSequence)
        {
            GameObject newPivot = FindPivot(newSequence);
            GameObject oldPivot = FindPivot(lastSequence);
            Vector3 delta = GetDelta(oldPivot, newPivot);
            // Example: last sequence at (10, 0, 0), delta (5, 1, 0) and Offset (0.5, 0) give
            // (15.5, 1, 0). Offset has no z part.
            return lastSequence.transform.position + (delta + new Vector3(Offset.x, Offset.y, 0));
        }
    }
}
