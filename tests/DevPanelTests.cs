using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class DevPanelTests : GameTest
{
	private readonly ITestOutputHelper log;
	public DevPanelTests(ITestOutputHelper log) { this.log = log; }

	internal static T Field<T>(object o, string name)
	{
		return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
	}

	[Fact]
	public void Explore()
	{
		HostSession s = DayTests.NewGame();
		List<string> errors = new List<string>();
		Application.logMessageReceived += (c, st, t) => { if (t == LogType.Exception || t == LogType.Error) errors.Add(c + "\n" + st); };
		DevController dev = s.Scene.main.GetComponent<DevController>();
		s.Key(KeyCode.F12);
		log.WriteLine("active " + dev.active);
		Dictionary<string, Panel> panels = Field<Dictionary<string, Panel>>(dev, "panels");
		List<string> v = Field<List<string>>(dev, "verticalPanels"), h = Field<List<string>>(dev, "horizontalPanels");
		foreach (string key in panels.Keys.ToList())
		{
			if (panels[key].type.Contains("horizontal")) h.Add(key); else v.Add(key);
			s.Frame();
			log.WriteLine(key + ": " + string.Join("\n", errors));
			errors.Clear();
			v.Clear(); h.Clear();
		}
	}
}
