// Stand-in for the ex2D sprite add-on's sprite animation: named clips with a length in seconds
// (no frames). A played clip runs on simulated time in Update and stops at its end unless it loops.
// Host hook: AddClip(name, length, loop) builds the clip list.
using System.Collections.Generic;
using UnityEngine;

public class exSpriteAnimClip {
	public string name;
	public float length;
	public bool loop;
}

public class exSpriteAnimation : MonoBehaviour {
	public List<exSpriteAnimClip> animations = new List<exSpriteAnimClip>();
	private exSpriteAnimClip _current;
	private float _time;

	public exSpriteAnimClip AddClip(string name, float length, bool loop = false) {
		exSpriteAnimClip clip = new exSpriteAnimClip { name = name, length = length, loop = loop };
		animations.Add(clip);
		return clip;
	}

	public void Play(string name) {
		_current = animations.Find(c => c.name == name);
		_time = 0f;
		if (_current == null)
			Debug.LogWarning("exSpriteAnimation: no clip " + name + " on " + gameObject.name);
	}

	public bool IsPlaying(string name = "") {
		return _current != null && (string.IsNullOrEmpty(name) || _current.name == name);
	}

	void Update() {
		if (_current == null)
			return;
		_time += Time.deltaTime;
		if (!_current.loop && _time >= _current.length)
			_current = null;
	}
}
