/*
 * Asks for a player name until one is stored: the window stays active while RatingClient has no
 * non-empty name, and Register hides it only once the name set through RatingManager reads back.
 */
using Common;
using UnityEngine;
using UnityEngine.UI;

public class NameWindow : MonoBehaviour {
    public Text MainText;

    public InputField InputField;

    private void Start() {
        if (CheckName()) {
            gameObject.SetActive(false);
        }
        else {
            gameObject.SetActive(true);
        }
    }


    private static bool CheckName() {
        return RatingClient.GetName() != null && !RatingClient.GetName().Equals(string.Empty);
    }

    public void Register() {
        string code = InputField.text;
        RatingManager.GetInstance().SetName(code);
        if (CheckName()) {
            gameObject.SetActive(false);
        }
    }

    public void OnBadName() {
        MainText.text = "Выбери другое имя!";
    }
}
