using UnityEngine;

public class BackgroundMusic : MonoBehaviour {

	// Use this for initialization
	AudioSource _audio;
	void Start () {
		_audio = GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update () {


		// The volume is reapplied every frame, so a change saved to the "volume" preference takes
		// effect while the music plays; with no saved key the AudioSource keeps its own volume.
		if(PlayerPrefs.HasKey ("volume"))
		{
			_audio.volume = PlayerPrefs.GetFloat ("volume");
		}

	}
}
