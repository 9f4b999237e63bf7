using System.IO;
using Xunit;

/// <summary>
/// The time-of-day periods, read through TimeScript.GetAlpha as the day/night scripts read them.
/// </summary>
public class TimeRulesTests : GameTest
{
	[Fact]
	public void PeriodsRiseHoldFallStepAndRunPastMidnight()
	{
		// The scene's clock (its Awake builds the periods) at the menu, where it is held: the hour is set by hand.
		new HostSession(TextWriter.Null);
		// Day: 6 → 10 rising, 10 → 18 full, 18 → 22 falling; read at the clock's hour as the day/night scripts do.
		TimeScript.hour = 8f;
		Assert.Equal(0.5f, TimeScript.GetAlpha("Day"), 4);
		Assert.Equal(0.5f, TimeScript.GetAlpha(20f, "Day"), 4);

		// DayObject 8, 8, 20, 20: a step up at 8 and down after 20, no division by zero.
		Assert.Equal(1f, TimeScript.GetAlpha(8f, "DayObject"));
		Assert.Equal(1f, TimeScript.GetAlpha(20f, "DayObject"));
		Assert.Equal(0f, TimeScript.GetAlpha(20.01f, "DayObject"));

		// From a day of 8 to 2 the game's fourth quarter is 21.5 to 2, past midnight.
		Assert.Equal(1f, TimeScript.GetAlpha(21.5f, "GameNight"));
		Assert.Equal(1f, TimeScript.GetAlpha(0.5f, "GameNight"));
		Assert.Equal(0f, TimeScript.GetAlpha(2.1f, "GameNight"));

		// Hours typed in the dev panel past 24, brought back by RefreshTimePeriods: 22 → 2 rising across midnight.
		TimePeriod dusk = TimeScript.timePeriods["Dusk"];
		dusk.inStart = 22f; dusk.inEnd = 26f; dusk.outStart = 27f; dusk.outEnd = 28f;
		TimeScript.RefreshTimePeriods();
		Assert.Equal("22, 2, 3, 4", dusk.ToString());
		Assert.Equal(0.5f, TimeScript.GetAlpha(0f, "Dusk"), 4);
	}
}
