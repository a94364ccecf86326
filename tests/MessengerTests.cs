using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MessengerTests {
	[Fact]
	public void BroadcastReachesListenersUntilRemoved() {
		Messenger.Cleanup();
		float got = 0f;
		Callback<float> onScrap = v => got += v;
		Messenger.AddListener<float>("onScrapMetalUpdate", onScrap);
		Messenger.Broadcast<float>("onScrapMetalUpdate", 5f);
		Messenger.RemoveListener<float>("onScrapMetalUpdate", onScrap);
		Messenger.Broadcast<float>("onScrapMetalUpdate", 7f);
		Messenger.Broadcast("NobodyListens");
		Assert.Equal(5f, got);
	}
}
