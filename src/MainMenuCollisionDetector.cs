/*
 * On collision, downloads encounters via mmes, flagging whether the colliding object is named
 * StoryMode.
 */
using UnityEngine;
public class MainMenuCollisionDetector : MonoBehaviour {
	public MainMenuEncounterSelect mmes;
	private void OnCollisionEnter(Collision c){
		mmes.DownloadEncounters(c.gameObject.name == "StoryMode");
	}
}
