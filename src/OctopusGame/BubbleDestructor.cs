/*
 * Destroys the game object it is attached to once OnDestroyComplete is called.
 */
using Common;
using UnityEngine;

namespace OctopusGame
{
	public class BubbleDestructor : MonoBehaviour
	{
		public void OnDestroyComplete()
		{
			Destroy(gameObject);
		}
	}
}
