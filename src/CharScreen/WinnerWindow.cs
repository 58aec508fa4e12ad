/*
 * On each enable, hides the winner screen and button, destroys the old code rows, and creates a
 * row with the text of each winner code. The button and code group are shown only when at least
 * one code exists.
 */
using Common;
using UnityEngine;
using UnityEngine.UI;

namespace CharScreen {
    public class WinnerWindow : MonoBehaviour {
        public Transform CodeGroup;
        public Transform WinnerScreen;
        public Button WinnerButton;
        public WinnerBar CodePanelPrefab;

        private void OnEnable() {
            WinnerScreen.gameObject.SetActive(false);
            WinnerButton.gameObject.SetActive(false);
            
            var codePanels = CodeGroup.GetComponentsInChildren<WinnerBar>(true);
            foreach (var codePanel in codePanels) {
                Destroy(codePanel.gameObject);
            }

            var codes = RatingManager.GetInstance().GetWinnerCodes();
            if (codes.Count > 0) {
                WinnerButton.gameObject.SetActive(true);
                CodeGroup.gameObject.SetActive(true);
                
                foreach (var code in codes) {
                    var bar = Instantiate(CodePanelPrefab, CodeGroup);
                    bar.GetComponentInChildren<Text>().text = code;
                }
            }
            
        }
    }
}
