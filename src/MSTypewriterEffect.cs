using UnityEngine;

/// <summary>
/// Reveals its UILabel's text a character at a time, at charsPerSecond, holding delayOnPeriod
/// after each '.', '!' or '?'. ResetToBeginning takes the label's current text and starts over;
/// Finish shows all of it at once. onTextAdded runs on each frame that reveals more text.
/// </summary>
public class MSTypewriterEffect : MonoBehaviour {
	public int charsPerSecond = 20;
	public float delayOnPeriod = 0f;
	public Callback onTextAdded;

	private UILabel _label;
	private string _fullText = string.Empty;
	private int _shown;
	private float _wait;
	private bool _active;

	public bool isActive {
		get { return _active; }
	}

	public void ResetToBeginning() {
		_label = GetComponent<UILabel>();
		_fullText = _label.text;
		_shown = 0;
		_wait = 0f;
		_label.text = string.Empty;
		_active = true;
	}

	public void Finish() {
		if (_active) {
			_shown = _fullText.Length;
			_label.text = _fullText;
			_active = false;
		}
	}

	void Update() {
		if (!_active) {
			return;
		}
		_wait -= Time.deltaTime;
		int before = _shown;
		while (_wait <= 0f && _shown < _fullText.Length) {
			char c = _fullText[_shown++];
			_wait += (c == '.' || c == '!' || c == '?') && delayOnPeriod > 0f ? delayOnPeriod : 1f / charsPerSecond;
		}
		if (_shown > before) {
			_label.text = _fullText.Substring(0, _shown);
			if (onTextAdded != null) {
				onTextAdded();
			}
		}
		if (_shown >= _fullText.Length) {
			_active = false;
		}
	}
}
