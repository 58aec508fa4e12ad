/*
 * Pauses the game by setting Time.timeScale to 0 while any object holds a pause request.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Common {
    /// <summary>
    /// Статический менеджер паузы игрового процесса по объектам-запросчикам
    /// </summary>
    public static class GameEventManager {
        private static HashSet<GameObject> _requesters = new HashSet<GameObject>();

        private static bool _isPaused;
        
        public static void Pause(GameObject requester) {
            _requesters.Add(requester);
            _isPaused = true;
            Time.timeScale = 0f;
        }

        public static void Resume(GameObject requester) {
            // Destroyed requesters are dropped first so they cannot keep the game paused, and play
            // resumes only when no requester is left.
            _requesters.RemoveWhere(obj => obj == null);
            _requesters.Remove(requester);
            if (_requesters.Count != 0) {
                return;
            }
            _isPaused = false;
            Time.timeScale = 1f;
        }
        
        /// <summary>
        /// метод для pause из-за popup-ов в GUI
        /// </summary>
        public static void UiPause() {
            // Sets only the flag and leaves Time.timeScale and the requester set alone; the next
            // Resume that empties the set clears it.
            _isPaused = true;
        }

        public static bool IsPaused => _isPaused;
    }
}
