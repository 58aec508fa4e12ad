/*
 * Marker component: Hypo characters count upward contacts with objects carrying it as ground.
 */
using UnityEngine;

namespace prefabs.Hypo {
    public class Surface : MonoBehaviour {
    }
}
