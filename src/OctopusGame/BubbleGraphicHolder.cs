using UnityEngine;

namespace OctopusGame {
    public class BubbleGraphicHolder : MonoBehaviour {
    }
}
