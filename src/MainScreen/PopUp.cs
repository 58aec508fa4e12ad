/*
 * Shown at most once: if already recorded it disables itself, otherwise it records itself and runs
 * the base OnEnable.
 */
using Common;

namespace MainScreen {
    public class PopUp : GamePauser {
        protected new void OnEnable() {
            if (PopUpManager.GetInstance().IsShown(this)) {
                gameObject.SetActive(false);
                return;
            }

            PopUpManager.GetInstance().OnPopUpShown(this);
            base.OnEnable();
        }
    }
}
