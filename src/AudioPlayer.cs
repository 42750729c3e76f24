using UnityEngine;

public class AudioPlayer : MonoBehaviour 
{
	public static AudioPlayer Instance;
	public AudioClip[] clips;

	void Awake()
	{
		Instance = this;
	}

	//plays the clip of that name once on this object's AudioSource.
	public void Play(string name)
	{
		foreach(AudioClip clip in clips)
		{
			if(clip.name == name)
			{
				GetComponent<AudioSource>().PlayOneShot(clip);
			}
		}
	}
}
