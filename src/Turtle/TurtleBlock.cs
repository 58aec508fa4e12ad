/*
 * A stacked block that ends the game when it leaves the screen or when a second contact with a
 * non-block object happens. On its first landing it asks TurtleCharacter to rise once.
 */
using Common;
using UnityEngine;

namespace Turtle
{
	public class TurtleBlock : MonoBehaviour
	{

	    /// <summary>
	    /// Shared by all blocks and reset by TurtleCharacter.Start; only the first non-block
	    /// contact in a game is allowed.
	    /// </summary>
	    public static bool groundTouched = false;



        private bool _collided = false;

	    void OnCollisionEnter2D(Collision2D other)
	    {
	        if (!TurtleCharacter.IsPresent())
	        {
	            return;
	        }
	        var turtleBlockScript = other.gameObject.GetComponent<TurtleBlock>();
	        if (turtleBlockScript == null)
	        {
	            if (!groundTouched)
	            {
	                groundTouched = true;
	            }
	            else
	            {
	                TurtleCharacter.GetInstance().OnGameOver();
	                return;
	            }
	        }
            if (_collided )
	        {
	            return;
	        }
	        TurtleCharacter.GetInstance().StartMovingUp(this);
            _collided = true;
        }

	    void Update()
	    {
            if (GameEventManager.IsPaused || _collided)
	        {
	            return;
	        }
            // Only a block that has not yet collided can fail by leaving the screen's sides or
            // bottom.
            float pos = Camera.main.WorldToScreenPoint(transform.position).x;
	        if (pos < 0 || pos > Screen.width)
	        {
	            TurtleCharacter.GetInstance().OnGameOver();
	        }

	        if (Camera.main.WorldToScreenPoint(transform.position).y < 0)
	        {
	            TurtleCharacter.GetInstance().OnGameOver();
	        }

        }

    }
}
