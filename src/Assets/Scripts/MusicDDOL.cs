using UnityEngine;

public class MusicDDOL : MonoBehaviour {
	public static MusicDDOL Instance;
	public AudioClip titleMusic;
	public AudioClip gameMusic;

	void Awake () {
		//one music object across scene loads: a later one goes
		if (Instance) {
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
		PlayMusic(titleMusic);
	}

	public void StartGame() {
		PlayMusic(gameMusic);
	}

	public void GameOver() {
		PlayMusic(titleMusic);
	}

	private void PlayMusic(AudioClip music) {
		audio.clip = music;
		audio.Play();
	}
}
