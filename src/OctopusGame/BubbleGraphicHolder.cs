/*
 * Marker component locating a bubble's visual child, which UpdateGraphics clones from a prefab.
 */
using UnityEngine;

namespace OctopusGame {
    public class BubbleGraphicHolder : MonoBehaviour {
    }
}
