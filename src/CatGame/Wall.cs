/*
 * Marker component that identifies a collider as a climbable wall.
 */
using UnityEngine;

namespace CatGame {
    public class Wall : MonoBehaviour {
        
    }
}
