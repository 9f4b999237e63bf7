/*
 * Runs fade, day/night colour and moving scripts directly through Engine.RunFrame in fixed 0.125 s
 * frames, so each value can be checked against a worked fraction of the duration. Most tests build
 * their own object inactive, set its fields, then activate it, so the scripts start with those
 * values.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The fades, the day/night colour and the moves, run by the player loop.
/// </summary>
public class FadeTests : GameTest
{
	// A binary fraction, so duration / Frame frames land exactly on the duration.
	private const float Frame = 0.125f;

	/// <summary>
	/// Each frame adds 0.125 s of game time, so 4 frames cover the 0.5 s durations used below.
	/// </summary>
	private static void Frames(int count)
	{
		for (int i = 0; i < count; i++) Engine.RunFrame(Frame);
	}

	// A sprite (alpha 0) with its pair of fades, both stopped, as a scene piece starts.
	private static tk2dSprite FadingSprite(out FadeInScript fadeIn, out FadeOutScript fadeOut)
	{
		GameObject go = new GameObject("piece");
		go.SetActive(false);
		tk2dSprite sprite = go.AddComponent<tk2dSprite>();
		sprite.color = new Color(0.2f, 0.4f, 0.6f, 0f);
		fadeIn = go.AddComponent<FadeInScript>();
		fadeOut = go.AddComponent<FadeOutScript>();
		// Both fades are disabled before activation, so neither one runs until a test enables it.
		fadeIn.enabled = fadeOut.enabled = false;
		fadeIn.maxAlpha = fadeOut.maxAlpha = 0.8f;
		fadeIn.duration = fadeOut.duration = 0.5f;
		go.SetActive(true);
		return sprite;
	}

	[Fact]
	public void PairFadesInAndOutOverDurationAndThePieceShowsAgainWhenReactivated()
	{
		FadeInScript fadeIn; FadeOutScript fadeOut;
		tk2dSprite sprite = FadingSprite(out fadeIn, out fadeOut);

		fadeIn.enabled = true;
		Frames(2);
		// 2 frames are 0.25 s of a 0.5 s fade toward maxAlpha 0.8, which gives 0.4.
		Assert.Equal(0.4f, sprite.color.a, 4);
		Frames(2);
		Assert.Equal(0.8f, sprite.color.a);
		// The fade changes only the alpha. Blue keeps the 0.6 set in FadingSprite.
		Assert.Equal(0.6f, sprite.color.b);
		Assert.False(fadeIn.enabled);

		fadeOut.enabled = true;
		Frames(2);
		Assert.Equal(0.4f, sprite.color.a, 4);
		Frames(2);
		Assert.Equal(0f, sprite.color.a);

		// Hidden and shown again later with no fade-in call, as the interface pieces are.
		sprite.gameObject.SetActive(false);
		sprite.gameObject.SetActive(true);
		// 4 frames cover the full 0.5 s, so the alpha reaches maxAlpha 0.8 again.
		Frames(4);
		Assert.Equal(0.8f, sprite.color.a);
	}

	[Fact]
	public void EnablingOneFadeStopsItsSiblingAndSetInmediateStopsBoth()
	{
		FadeInScript fadeIn; FadeOutScript fadeOut;
		tk2dSprite sprite = FadingSprite(out fadeIn, out fadeOut);
		fadeIn.SetInmediate();
		Assert.Equal(0.8f, sprite.color.a);

		fadeOut.enabled = true;
		Frames(2);
		fadeIn.enabled = true;
		// Enabling one fade disables its sibling, so the half-finished fade-out stops here.
		Assert.False(fadeOut.enabled);
		Frames(4);
		Assert.Equal(0.8f, sprite.color.a);

		fadeIn.enabled = true;
		// SetInmediate on the fade-out sets alpha to 0 at once and also stops the fade-in enabled
		// just before. The next frame checks that the alpha stays at 0.
		fadeOut.SetInmediate();
		Assert.Equal(0f, sprite.color.a);
		Frames(1);
		Assert.Equal(0f, sprite.color.a);
	}

	[Fact]
	public void DayNightColourFollowsTheDayAlpha()
	{
		new HostSession(System.IO.TextWriter.Null);
		GameObject go = new GameObject("statue");
		go.SetActive(false);
		SpriteRenderer sprite = go.AddComponent<SpriteRenderer>();
		sprite.color = new Color(1f, 1f, 1f, 0.3f);
		DiaNocheColorScript colour = go.AddComponent<DiaNocheColorScript>();
		colour.diaColor = new Color(1f, 1f, 1f, 1f);
		colour.nocheColor = new Color(0.2f, 0.2f, 0.6f, 1f);
		go.SetActive(true);

		TimeScript.hour = 12f;
		Frames(1);
		Assert.True(colour.diaColor == sprite.color);
		TimeScript.hour = 20f;
		Frames(1);
		// 0.6 lies halfway between the night red 0.2 and the day red 1.
		Assert.Equal(0.6f, sprite.color.r, 4);
		TimeScript.hour = 23f;
		Frames(1);
		Assert.True(colour.nocheColor == sprite.color);

		// With ignoreAlpha a fade owns the alpha.
		colour.ignoreAlpha = true;
		sprite.color = new Color(1f, 1f, 1f, 0.3f);
		Frames(1);
		// With ignoreAlpha set, the colour is the night colour's RGB with the sprite's own 0.3
		// alpha.
		Assert.True(new Color(0.2f, 0.2f, 0.6f, 0.3f) == sprite.color);
	}

	[Fact]
	public void MovingLandsOnToKeepingDepthAndRestartsFromFrom()
	{
		GameObject go = new GameObject("bar");
		go.transform.localPosition = new Vector3(5f, 5f, 3f);
		go.SetActive(false);
		MovingScript moving = go.AddComponent<MovingScript>();
		moving.from = new Vector2(0f, 0f);
		moving.to = new Vector2(2f, 1f);
		moving.duration = 0.5f;
		go.SetActive(true);

		Frames(2);
		// 2 frames are 0.25 s of 0.5 s, so the position is halfway to (2, 1). The z of 3 comes
		// from the starting localPosition and is kept.
		Assert.Equal(new Vector3(1f, 0.5f, 3f), go.transform.localPosition);
		Frames(3);
		// 5 frames are 0.625 s, past the duration, and the position stays on `to`.
		Assert.Equal(new Vector3(2f, 1f, 3f), go.transform.localPosition);

		moving.enabled = false;
		moving.enabled = true;
		// Re-enabling puts the object back on `from` at once, before any frame runs.
		Assert.Equal(new Vector3(0f, 0f, 3f), go.transform.localPosition);
	}
}
