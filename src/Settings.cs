/*
 * Keeps a volume preference in PlayerPrefs in step with a UI slider, seeding it to 1.0 on first
 * run and saving whenever UpdateSettings is called.
 */
using UnityEngine.UI;
using UnityEngine;

public class Settings : MonoBehaviour
{
    public Slider slider;

    void Start()
    {
        if (!PlayerPrefs.HasKey("volume"))
        {
            PlayerPrefs.SetFloat("volume", 1.0f);
            PlayerPrefs.Save();
        }
        slider.value = PlayerPrefs.GetFloat("volume");
    }

    void Update()
    {
        
    }

    public void UpdateSettings()
    {
        PlayerPrefs.SetFloat("volume", slider.value);
        PlayerPrefs.Save();
    }
}
