using System.Collections;
using MainScreen;
using UnityEngine;

namespace Common {
    /// <summary>
    /// Ставит игровой процесс на паузу, пока компонент включён, и снимает паузу при выключении
    /// </summary>
    public class GamePauser : AbstarctEnablingSigleton<GamePauser> {
        protected void OnEnable() {
            // Coroutines run on PopUpManager because this object may be disabled, which would stop
            // its own coroutines.
            PopUpManager.GetInstance().StartCoroutine(Pause());
        }

        protected void OnDisable() {
            PopUpManager.GetInstance().StartCoroutine(Resume());
        }

        /// <summary>
        /// Resumes at once on destroy, since the delayed resume coroutine may never get to run.
        /// </summary>
        protected void OnDestroy() {
            ResumeNow();
        }

        private IEnumerator Pause() {
            // Realtime wait, so the delay passes even while time scale is zero.
            yield return new WaitForSecondsRealtime(1);
            // A pauser destroyed during the wait no longer pauses the game.
            if (this != null) {
                GameEventManager.Pause(gameObject);
            }
        }

        private IEnumerator Resume() {
            yield return new WaitForSecondsRealtime(1);
            // A destroyed pauser has already resumed in OnDestroy.
            if (this != null) {
                ResumeNow();
            }
        }

        private void ResumeNow() {
            GameEventManager.Resume(gameObject);
        }
    }
}
