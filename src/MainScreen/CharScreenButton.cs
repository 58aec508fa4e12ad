/*
 * On click, asks the LayerManager to enable the group for the assigned character's game object;
 * the listener is attached in Awake.
 */
using Common;
using UnityEngine;
using UnityEngine.UI;

namespace MainScreen {
    public class CharScreenButton : MonoBehaviour {
        public CharScreen.Character Character;

        private void Awake() {
            GetComponent<Button>().onClick.AddListener(OnClick);
        }

        private void OnClick() {
            LayerManager.GetInstance().EnableCharGroup(Character.gameObject);
        }
    }
}
