/*
 * Marks a border object and whether it is horizontal; it holds no behaviour.
 */
using UnityEngine;

namespace OctopusGame {
    public class Border : MonoBehaviour {
        public bool Horizontal = true;
    }
}
