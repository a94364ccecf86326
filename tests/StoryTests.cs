using UnityEngine;
using Xunit;

public class StoryTests {
	static GameObject Child(GameObject parent, string name) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	// The story objects as a level holds them: the panel with its labels and portrait, and the
	// prologue's full-screen label.
	static StoryManager BuildStory() {
		Engine.Reset();
		GameObject root = new GameObject("StoryManager");
		GameObject panel = Child(root, "StoryPanel");
		Child(panel, "StoryMessage").AddComponent<UILabel>();
		Child(panel, "StoryTeller").AddComponent<UILabel>();
		Child(panel, "StoryForward").AddComponent<UILabel>();
		Child(panel, "StoryPortrait").AddComponent<UISprite>();
		Child(root, "TutorialStory").AddComponent<UILabel>();
		return root.AddComponent<StoryManager>();
	}

	[Fact]
	public void PagesTypeOutAdvanceOnTapsAndRunTheCallbackAfterTheLast() {
		StoryManager story = BuildStory();
		GameObject root = story.gameObject;
		GameObject panel = root.transform.Find("StoryPanel").gameObject;
		UISprite portrait = panel.transform.Find("StoryPortrait").GetComponent<UISprite>();
		UILabel message = panel.transform.Find("StoryMessage").GetComponent<UILabel>();

		int calls = 0;
		story.SetStorytellerSprite("portrait-03");
		story.SetHeroMessage("First page.|{H=portrait-01}Second", true, () => calls++);
		Engine.Run(0.2f);
		Assert.True(panel.activeSelf);
		Assert.NotEqual("First page.", message.text);

		UICamera.Click(root);
		Assert.Equal("First page.", message.text);
		Assert.Equal("portrait-03", portrait.spriteName);
		UICamera.Click(root);
		Engine.Run(1f);
		Assert.Equal("Second", message.text);
		Assert.Equal("portrait-01", portrait.spriteName);
		Assert.Equal(0, calls);

		UICamera.Click(root);
		Assert.Equal(1, calls);
		Assert.False(panel.activeSelf);
	}

	[Fact]
	public void ForwardMessageHoldsThePagesUntilReady() {
		StoryManager story = BuildStory();
		GameObject root = story.gameObject;

		bool started = false;
		story.SetHeroMessage("Ready?", false, () => started = true);
		story.SetForwardMessage("...", true, true);
		UICamera.Click(root);
		Assert.False(started);
		story.SetReadyToContinue(true);
		UICamera.Click(root);
		Assert.True(started);
	}
}
