using UnityEngine;
using System;

/// <summary>
/// Shows the storyteller's messages a page at a time (pages split on '|'), typed out with a blip,
/// and runs the message's callback after the last page. A tap (OnClick on this object) finishes the
/// typing, else goes to the next page once the battle is ready to continue. A page may start with
/// {H=sprite} (the hero speaks) or {M=sprite} (the Mothership speaks) to show that portrait instead
/// of the storyteller's. Children found by name: the "StoryPanel" that holds the "StoryMessage",
/// "StoryTeller" and "StoryForward" labels and the "StoryPortrait" sprite, and the full-screen
/// "TutorialStory" label of the prologue.
/// </summary>
public class StoryManager : MonoBehaviour {
	private static StoryManager _instance;

	private GameObject _storyPanel;
	private UILabel _messageLabel;
	private UILabel _storyTellerLabel;
	private UILabel _forwardLabel;
	private UILabel _tutorialLabel;
	private UISprite _portrait;

	private UILabel _pageLabel;
	private string[] _pages;
	private int _page;
	private bool _typewriter;
	private Action _callback;
	private string _storyTellerSprite;
	private string _pageSprite;
	private bool _readyToContinue = true;

	public static StoryManager Instance() {
		if (_instance == null) {
			_instance = (StoryManager)FindObjectOfType(typeof(StoryManager));
		}
		return _instance;
	}

	void Awake() {
		foreach (Transform child in GetComponentsInChildren<Transform>(true)) {
			if (child.name == "StoryPanel") {
				_storyPanel = child.gameObject;
			}
		}
		foreach (UILabel label in GetComponentsInChildren<UILabel>(true)) {
			if (label.name == "StoryMessage") {
				_messageLabel = label;
			} else if (label.name == "StoryTeller") {
				_storyTellerLabel = label;
			} else if (label.name == "StoryForward") {
				_forwardLabel = label;
			} else if (label.name == "TutorialStory") {
				_tutorialLabel = label;
			}
		}
		foreach (UISprite sprite in GetComponentsInChildren<UISprite>(true)) {
			if (sprite.name == "StoryPortrait") {
				_portrait = sprite;
			}
		}
		Hide();
	}

	public void SetHeroMessage(string message, bool typewriter, Action callback) {
		Show(_messageLabel, message, typewriter, callback);
	}

	public void SetTutorialStory(string story, bool typewriter, Action callback) {
		Show(_tutorialLabel, story, typewriter, callback);
	}

	public void SetStoryTeller(string storyTeller) {
		_storyTellerLabel.text = storyTeller;
	}

	public void SetStorytellerSprite(string spriteName) {
		_storyTellerSprite = spriteName;
		UpdatePortrait();
	}

	/// <summary>
	/// The line under the message; while waiting, taps don't go on until SetReadyToContinue(true).
	/// </summary>
	public void SetForwardMessage(string message, bool show, bool waiting) {
		_forwardLabel.text = message;
		NGUITools.SetActive(_forwardLabel.gameObject, show);
		_readyToContinue = !waiting;
	}

	public void SetReadyToContinue(bool ready) {
		_readyToContinue = ready;
	}

	void OnClick() {
		if (_pages == null) {
			return;
		}
		if (NGUIEffects.IsTypewriting(_pageLabel)) {
			_pageLabel.GetComponent<MSTypewriterEffect>().Finish();
		} else if (_readyToContinue) {
			_page++;
			if (_page < _pages.Length) {
				ShowPage();
			} else {
				Action callback = _callback;
				Hide();
				if (callback != null) {
					callback();
				}
			}
		}
	}

	private void Show(UILabel label, string text, bool typewriter, Action callback) {
		_pageLabel = label;
		_pages = (text ?? string.Empty).Split('|');
		_page = 0;
		_typewriter = typewriter;
		_callback = callback;
		NGUITools.SetActive(_storyPanel, label == _messageLabel);
		NGUITools.SetActive(_tutorialLabel.gameObject, label == _tutorialLabel);
		ShowPage();
	}

	private void ShowPage() {
		string page = _pages[_page];
		_pageSprite = null;
		int end = page.IndexOf('}');
		if ((page.StartsWith("{H=") || page.StartsWith("{M=")) && end > 0) {
			_pageSprite = page.Substring(3, end - 3);
			page = page.Substring(end + 1);
		}
		UpdatePortrait();
		if (_typewriter) {
			StartCoroutine(NGUIEffects.TypewriterSingle(_pageLabel, page, 0.05f, "text_bleep"));
		} else {
			_pageLabel.text = page;
		}
	}

	private void UpdatePortrait() {
		string sprite = _pageSprite ?? _storyTellerSprite;
		_portrait.spriteName = sprite;
		_portrait.enabled = !string.IsNullOrEmpty(sprite);
	}

	private void Hide() {
		_pages = null;
		_callback = null;
		NGUITools.SetActive(_storyPanel, false);
		NGUITools.SetActive(_tutorialLabel.gameObject, false);
	}
}
