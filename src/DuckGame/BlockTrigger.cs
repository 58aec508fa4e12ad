/*
 * Lets a DuckCharacter pass through the parent block. A trigger box added on start turns the
 * parent's collider into a trigger while the character is inside it, and makes it solid again when
 * the character leaves.
 */
using UnityEngine;

namespace DuckGame
{
    public class BlockTrigger : MonoBehaviour
    {
        private BoxCollider2D _collider2D;
        private Collider2D _parentCollider;

        private void Start()
        {
            _collider2D = gameObject.AddComponent<BoxCollider2D>();
            _collider2D.isTrigger = true;

            _parentCollider = transform.parent.GetComponent<Collider2D>();
            var parentBounds = _parentCollider.bounds;
            _collider2D.size = _parentCollider.bounds.size;
            // Shifts the box down by a third of the parent's height, so it sits toward the bottom;
            // a block 3 units tall gives an offset of 1 unit.
            _collider2D.offset = Vector3.down * parentBounds.size.y / 3f;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            var player = other.GetComponent<DuckCharacter>();
            if (player)
            {
                _parentCollider.isTrigger = true;
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            var player = other.GetComponent<DuckCharacter>();
            if (player)
            {
                _parentCollider.isTrigger = false;
            }
        }
    }
}
