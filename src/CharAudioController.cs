/*
 * Plays character sounds driven by the public state field: on a change, 1 plays the next tap clip
 * in rotation, 2 the eat clip and 3 the looping sleep clip. Volume comes from the saved preference
 * each time the component is enabled.
 */
using UnityEngine;

public class CharAudioController : MonoBehaviour {

	public int state;

	public AudioClip sfx_hello;

	public AudioClip sfx_eat;

	public AudioClip sfx_sleep;

	public AudioClip[] sfx_tap;

	int prev_state;
	AudioSource _audio;

	// Use this for initialization
	void Start () {
		_audio = GetComponent<AudioSource>();
		_audio.clip = sfx_hello;
	}

    	void OnEnable(){
   		//this will be called when enabled is called via a property.
		_audio = GetComponent<AudioSource>();
		if(PlayerPrefs.HasKey ("volume"))
		{
			_audio.volume = PlayerPrefs.GetFloat ("volume");
		}
		


    	}
	
	// Update is called once per frame
	void Update () {

		// Other values are only recorded; setting the same value again replays nothing.
		if(state != prev_state){
			prev_state = state;
			if(state == 1) onTap();
			if(state == 2) onEat();
			if(state == 3) onSleep();
		}
	}

	int tap_num;

	public void onTap(){
		_audio.loop = false;
		_audio.clip = sfx_tap[tap_num];
		_audio.Play();
		tap_num++;
		// Wraps the index, so three clips play 0, 1, 2, 0.
		if(tap_num > sfx_tap.Length -1){
			tap_num = 0;
		}
	}

	public void onEat(){
		_audio.loop = false;
		_audio.clip = sfx_eat;
		_audio.Play();
	}

	public void onSleep(){
		_audio.loop = true;
		_audio.clip = sfx_sleep;
		_audio.Play();
	}

	
}
