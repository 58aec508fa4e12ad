/*
 * Marker component that lets WinnerWindow find and clear old prize-code rows.
 */
using UnityEngine;

namespace CharScreen {
    public class WinnerBar : MonoBehaviour {

    }
}
