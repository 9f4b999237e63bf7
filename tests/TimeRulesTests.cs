using UnityEngine;
using Xunit;

/// <summary>
/// The time-of-day periods, read through TimeScript.GetAlpha as the day/night scripts read them.
/// </summary>
public class TimeRulesTests : GameTest
{
	public TimeRulesTests()
	{
		TimeScript.inicioJuego = 8f;
		TimeScript.finJuego = 2f;
		StartClock();
	}

	/// <summary>TimeScript's Awake builds the periods; the clock is then held, the hour set by hand as the dev panel does.</summary>
	internal static TimeScript StartClock()
	{
		GameObject go = new GameObject("time");
		go.SetActive(false);
		TimeScript time = go.AddComponent<TimeScript>();
		time.fondoFinal = new GameObject("fondoFinal");
		time.nieblaFinal = new GameObject("nieblaFinal");
		go.SetActive(true);
		time.enabled = false;
		return time;
	}

	[Fact]
	public void DayRisesHoldsExactlyOneAndFalls()
	{
		// Day: 6 → 10 rising, 10 → 18 full, 18 → 22 falling.
		Assert.Equal(0f, TimeScript.GetAlpha(5f, "Day"));
		Assert.Equal(0.5f, TimeScript.GetAlpha(8f, "Day"), 4);
		Assert.True(TimeScript.GetAlpha(10f, "Day") == 1f);
		Assert.True(TimeScript.GetAlpha(14f, "Day") == 1f);
		Assert.True(TimeScript.GetAlpha(18f, "Day") == 1f);
		Assert.Equal(0.5f, TimeScript.GetAlpha(20f, "Day"), 4);
		Assert.Equal(0f, TimeScript.GetAlpha(22f, "Day"));
		Assert.Equal(0f, TimeScript.GetAlpha(23f, "Day"));

		TimeScript.hour = 9f;
		Assert.Equal(0.75f, TimeScript.GetAlpha("Day"), 4);
	}

	[Fact]
	public void EqualHoursStepAndTheGameNightRunsPastMidnight()
	{
		// DayObject 8, 8, 20, 20: a step up at 8 and down after 20, no division by zero.
		Assert.Equal(0f, TimeScript.GetAlpha(7.99f, "DayObject"));
		Assert.Equal(1f, TimeScript.GetAlpha(8f, "DayObject"));
		Assert.Equal(1f, TimeScript.GetAlpha(20f, "DayObject"));
		Assert.Equal(0f, TimeScript.GetAlpha(20.01f, "DayObject"));

		// From a day of 8 to 2 the fourth quarter is 21.5 to 2.
		Assert.Equal(0f, TimeScript.GetAlpha(21.4f, "GameNight"));
		Assert.Equal(1f, TimeScript.GetAlpha(21.5f, "GameNight"));
		Assert.Equal(1f, TimeScript.GetAlpha(23.9f, "GameNight"));
		Assert.Equal(1f, TimeScript.GetAlpha(0.5f, "GameNight"));
		Assert.Equal(1f, TimeScript.GetAlpha(2f, "GameNight"));
		Assert.Equal(0f, TimeScript.GetAlpha(2.1f, "GameNight"));
		Assert.Equal(0f, TimeScript.GetAlpha(12f, "GameNight"));
	}

	[Fact]
	public void EditedHoursPastMidnightWrapAndRampAcrossIt()
	{
		// Hours typed in the dev panel past 24, brought back by RefreshTimePeriods: 22 → 2 rising, 3 → 4 falling.
		TimePeriod dusk = TimeScript.timePeriods["Dusk"];
		dusk.inStart = 22f; dusk.inEnd = 26f; dusk.outStart = 27f; dusk.outEnd = 28f;
		TimeScript.RefreshTimePeriods();

		Assert.Equal("22, 2, 3, 4", dusk.ToString());
		Assert.Equal(0f, TimeScript.GetAlpha(21f, "Dusk"));
		Assert.Equal(0.5f, TimeScript.GetAlpha(0f, "Dusk"), 4);
		Assert.Equal(1f, TimeScript.GetAlpha(2.5f, "Dusk"));
		Assert.Equal(0.5f, TimeScript.GetAlpha(3.5f, "Dusk"), 4);
		Assert.Equal(0f, TimeScript.GetAlpha(5f, "Dusk"));
	}
}
