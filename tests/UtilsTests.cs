using UnityEngine;
using Xunit;

public class UtilsTests : EngineTest
{
	[Fact]
	public void TimedDestroyerShrinksThenDestroys()
	{
		TimedDestroyer destroyer = Make<TimedDestroyer>("shrinking", d => { d.startTimerOnAwake = true; d.time = 0.5f; d.doShrink = true; });
		GameObject go = destroyer.gameObject;

		Host.Frames(15);
		Assert.True(go);
		Assert.Equal(1f, go.transform.localScale.x, 3);

		Host.Frames(3);
		Assert.True(go);
		Assert.True(go.transform.localScale.x < 1f);

		Host.Frames(6);
		Assert.False(go);
	}
}
