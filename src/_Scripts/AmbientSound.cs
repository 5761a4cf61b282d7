using UnityEngine;

public class AmbientSound : MonoBehaviour {
    public string sfxName;
    AudioObject piss;
    public float volume = 1;
	// Use this for initialization
	void Start () {
        volume = Mathf.Clamp01(volume);
        piss = AudioController.Play(sfxName, volume);
	}
	
	// Update is called once per frame
	void Update () {
        // Below timeScale 0.05 the sound is muted; otherwise the clamped inspector volume is
        // restored.
        if (Time.timeScale < 0.05f) {
            piss.volume = 0;
        } else {
            piss.volume = volume;
        }
	}
}
