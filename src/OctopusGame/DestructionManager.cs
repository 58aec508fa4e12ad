/*
 * Queues bubble graphics for removal and, once started, plays them one at a time, Speed seconds
 * apart, then tells BubbleManager that the round is over. Graphics are reparented to this object,
 * so they leave their grid cell before they are destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using Common;
using UnityEngine;

namespace OctopusGame
{
	public class DestructionManager : AbstarctEnablingSigleton<DestructionManager>
	{
		private Queue<BubbleGraphicHolder> _destructionQueue;
		public float Speed = 0.3f;

		void Start()
		{
			_destructionQueue = new Queue<BubbleGraphicHolder>();
		}

		public void AddBubble(Bubble bubble)
		{
			var bubbleGraphicHolder = bubble.GetComponentInChildren<BubbleGraphicHolder>();
			// Duplicates are ignored, so a bubble reached twice is animated once. A bubble added
			// before has no holder left in it.
			if (bubbleGraphicHolder == null || _destructionQueue.Contains(bubbleGraphicHolder))
			{
				return;
			}
			// SetParent with true keeps the graphic's world position as it moves under this
			// manager; the z shift of -1 follows.
			bubbleGraphicHolder.transform.SetParent(transform, true);
			bubbleGraphicHolder.transform.position += new Vector3(0, 0, -1);
			_destructionQueue.Enqueue(bubbleGraphicHolder);
		}

		public void StartDestruction()
		{
			StartCoroutine(DestroyGroupRoutine());
		}

		private IEnumerator DestroyGroupRoutine()
		{
			// The loop also runs when the queue is empty, so OnDestructionComplete follows every
			// StartDestruction call and paces new rows and projectiles.
			while (_destructionQueue.Count > 0)
			{
				var bubble = _destructionQueue.Dequeue();
				DestroyBubble(bubble);
				yield return new WaitForSeconds(Speed);
			}
			
			AbstarctEnablingSigleton<BubbleManager>.GetInstance().OnDestructionComplete();
		}

		private void DestroyBubble(BubbleGraphicHolder bubble)
		{
			var animator = bubble.GetComponent<Animator>();
			// Graphics without an Animator are destroyed at once; animated ones only get the
			// destroy trigger here.
			if (animator == null)
			{
				Destroy(bubble.gameObject);
				return;
			}
			
			animator.SetTrigger("destroy");
		}
	}
}
