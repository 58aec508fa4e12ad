/*
 * Handles a scanned QR string: it checks the format locally, extracts the whole-number part of the
 * s= sum, and sends the full string to RatingManager, whose callback decides success or failure.
 * Success hides the scanner group, shows the result popup with the sum, credits premium money and
 * triggers the food panel's buy action; failures hide the scanner and show an error screen.
 */
using System.Text.RegularExpressions;
using Common;
using Shop;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace MainScreen {
    public class QrManager : AbstarctEnablingSigleton<QrManager> {
        public GameObject QrCodeGroup;
        public GameObject PopUpResult;

        [FormerlySerializedAs("ErrorText")] [TextArea]
        public string QrErrorText;

        [FormerlySerializedAs("ErrorText")] [TextArea]
        public string QrAlreadyUserQrText;

        [TextArea]
        public string PermissionErrorText;

        public Text QrSumText;

        public void ProcessQrCode(string msg) {
            if (!Validate(msg)) {
                Debug.Log("QrCode validation failed");
                OnFailure(QrInfoAnswer.Error);
                return;
            }

            var sum = ExtractSum(msg);
            Debug.Log("sum is " + sum);

            RatingManager.GetInstance().SendQrInfo(msg, infoAnswer => {
                if (infoAnswer == QrInfoAnswer.OK) {
                    OnSucces(sum);
                }
                else {
                    Debug.Log("Server return error while processing qrCode. Answer: " + infoAnswer);
                    OnFailure(infoAnswer);
                }
            });
        }

        private void OnSucces(int sum) {
            QrCodeGroup.SetActive(false);
            PopUpResult.SetActive(true);
            QrSumText.text = sum + " рублей.";
            ShopManager.GetInstance().AddPremiumMoney(sum);
            ShopFoodPanel.GetInstance().OnBuyButtonClick(true);
        }

        public void OnPermissionFailure() {
            QrCodeGroup.SetActive(false);
            LayerManager.GetInstance().ShowErrorScreen(PermissionErrorText, null);
        }

        private void OnFailure(QrInfoAnswer answer) {
            QrCodeGroup.SetActive(false);
            // Only QrInfoAnswer.Error maps to the format error text; any other non-OK answer shows
            // the already-used text.
            var errorMessage = answer == QrInfoAnswer.Error ? QrErrorText : QrAlreadyUserQrText;
            LayerManager.GetInstance().ShowErrorScreen(errorMessage, null);
        }

        private bool Validate(string msg) {
            // IsMatch searches anywhere in the string, so text before or after a matching fragment
            // still passes.
            return Regex.IsMatch(msg, "t=[0-9]*T[0-9]*&s=[0-9]*.[0-9][0-9]&fn=[0-9]*&i=[0-9]*&fp=[0-9]*&n=[0-9]");
        }


        private int ExtractSum(string msg) {
            // The lookbehind takes the digits right after the first s=, so s=123.45 yields 123 and
            // the fraction is dropped.
            var match = Regex.Match(msg, "(?<=(s=))[0-9]*");
            return int.Parse(match.Value);
        }
    }
}
