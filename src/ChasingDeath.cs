/*
 * Moves the object by direction per second unless the game is paused.
 */
using UnityEngine;

public class ChasingDeath : MonoBehaviour {
    public Vector3 direction;

    private void Update() {
        if (!Common.GameEventManager.IsPaused) {
            transform.Translate(direction * Time.deltaTime);
        }
    }
}
