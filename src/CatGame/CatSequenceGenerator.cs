/*
 * Gives the pivot-based sequence generator the cat game's geometry. A sequence's pivot is its
 * leftmost wall. A new piece is placed so its wall's lower-right corner meets the previous wall's
 * top-right corner. A sequence counts as visible while its pivot's top is above the bottom of the
 * screen.
 */
using System.Linq;
using Common;
using UnityEngine;

namespace CatGame {
    public class CatSequenceGenerator : PivotBasedSequenceGenerator {
        protected override GameObject FindPivot(GameObject seq) {
            var walls = seq.transform.GetComponentsInChildren<Wall>();
            // Linq First throws if the sequence contains no Wall.
            return walls.OrderBy(wall => wall.transform.position.x).First().gameObject;
        }

        protected override Vector3 GetDelta(GameObject wlast, GameObject wnew) {
            var newCollider = wnew.GetComponent<Collider2D>();
            var prevCollider = wlast.GetComponent<Collider2D>();

            var topPosition = new Vector3(prevCollider.bounds.max.x, prevCollider.bounds.max.y);
            var newBottomLeft = new Vector3(newCollider.bounds.max.x, newCollider.bounds.min.y);

            // Offset that moves the new wall's (max.x, min.y) onto the previous wall's (max.x,
            // max.y). For example, a previous top at (2, 10) and a new corner at (2, -3) give (0,
            // 13).
            return topPosition - newBottomLeft;
        }

        protected override bool IsSeqVisible(GameObject seq) {
            var pivot = FindPivot(seq);
            // Uses bounds.max, the top-right corner, so the test passes while the wall's top is on
            // screen.
            var bottomLeft = pivot.GetComponent<Collider2D>().bounds.max;
            var bottomY = Camera.main.WorldToScreenPoint(bottomLeft).y;
            return bottomY > 0;
        }
    }
}
