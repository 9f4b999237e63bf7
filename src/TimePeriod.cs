/// <summary>
/// A span of the day in hours: alpha rises from 0 at inStart to 1 at inEnd, stays 1 until outStart and falls
/// back to 0 at outEnd. A period may run past midnight (21.5 to 2); equal hours make a step instead of a ramp.
/// Read-only periods are computed by TimeScript and not edited from the dev panel.
/// </summary>
public class TimePeriod {

	public float inStart;
	public float inEnd;
	public float outStart;
	public float outEnd;
	public bool readOnly;

	public TimePeriod(float inStart, float inEnd, float outStart, float outEnd, bool readOnly = false) {
		this.inStart = inStart;
		this.inEnd = inEnd;
		this.outStart = outStart;
		this.outEnd = outEnd;
		this.readOnly = readOnly;
		Refresh();
	}

	public TimePeriod Clone() {
		return new TimePeriod(inStart, inEnd, outStart, outEnd, readOnly);
	}

	// Brings edited hours back into 0..24, so 25 is 1 and -1 is 23.
	public void Refresh() {
		inStart = Wrap(inStart);
		inEnd = Wrap(inEnd);
		outStart = Wrap(outStart);
		outEnd = Wrap(outEnd);
	}

	public float GetAlpha(float hour) {
		// Every hour is measured from inStart going forward, so the period never crosses midnight.
		float t = Wrap(hour - inStart), a = Wrap(inEnd - inStart), b = Wrap(outStart - inStart), c = Wrap(outEnd - inStart);
		if (t < a) return t / a;
		if (t <= b) return 1f;
		if (t < c) return 1f - (t - b) / (c - b);
		return 0f;
	}

	public override string ToString() {
		return inStart + ", " + inEnd + ", " + outStart + ", " + outEnd;
	}

	private static float Wrap(float hour) {
		return (hour % 24f + 24f) % 24f;
	}
}
