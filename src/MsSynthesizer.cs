using UnityEngine;

public class MsSynthesizer : Synthesizer
{
	AudioSource audioSource;
	
	//Constructor
	public MsSynthesizer()
	{
		
	}
	
	// Use this for initialization
	void Start ()
	{
		audioSource = GetComponent<UnityEngine.AudioSource> ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Polled every frame so changes apply at once; an unset key is full volume.
		audioSource.volume = PlayerPrefs.GetFloat("sfx_volume", 1f);
	}
}
