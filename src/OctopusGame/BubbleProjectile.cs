/*
 * Moves a shot bubble each physics step along a unit direction at Speed, and bounces off vertical
 * borders by flipping the x component. Hitting a horizontal border or a non-empty grid bubble
 * hands the shot to BubbleManager once and destroys the projectile. SetColor swaps its graphic for
 * a copy of the one in a palette prefab, at the same position.
 */
using Common;
using UnityEngine;

namespace OctopusGame
{
	public class BubbleProjectile : MonoBehaviour
	{
		public float Speed;

		public int Color { get; set; }

		public Vector2 Direction
		{
			get => _direction;
			set
			{
				var v = value.normalized;
				// A zero vector normalizes to zero, so the direction falls back to straight up.
				_direction = v.magnitude > 0 ? v : Vector2.up;
			}
		}

		private Vector2 _direction;
		private Rigidbody2D _rigidbody;
		private bool _collided;

		private void Start()
		{
			_collided = false;
			_rigidbody = GetComponent<Rigidbody2D>();
		}

		private void FixedUpdate()
		{
			_rigidbody.velocity = _direction * Speed;
		}

		void OnTriggerEnter2D(Collider2D other)
		{
			// _collided keeps a second trigger in the same flight from landing the bubble twice.
			if (_collided)
			{
				return;
			}
			var bubble = other.GetComponent<Bubble>();
			var bubbleManager = AbstarctEnablingSigleton<BubbleManager>.GetInstance();
			var border = other.GetComponent<Border>();
			if (border)
			{
				if (border.Horizontal)
				{
					HandleCollision(bubbleManager);
				}
				else
				{
					_direction = new Vector2(- _direction.x, _direction.y);
				}
				
				return;
			}

			// Empty cells are passed through, so the shot keeps flying until it touches a filled
			// bubble.
			if (!bubble || bubble.Color == bubbleManager.EmptyBubble.Color)
			{
				return;
			}

			HandleCollision(bubbleManager);
		}

		private void HandleCollision(BubbleManager bubbleManager)
		{
			_collided = true;
			bubbleManager.HandleNewBubble(this);
			Destroy(gameObject);
		}

		public void SetColor(Bubble bubblePrefab)
		{
			Color = bubblePrefab.Color;
			var oldBubble = GetComponentInChildren<BubbleGraphicHolder>();
			var pos = oldBubble.transform.position;
			Destroy(oldBubble.gameObject);
			var newBubble = Instantiate(bubblePrefab.GetComponentInChildren<BubbleGraphicHolder>(), transform);
			newBubble.transform.position = pos;
		}
	}
}
