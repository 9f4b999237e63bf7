/*
 * Each test runs in a fresh temporary folder made current by the constructor, so the gamedata the
 * boot writes lands there; Dispose switches back and deletes the folder.
 */
using System;
using System.IO;
using Xunit;

// The game starts through the host's scene and reaches its main menu with texts, settings
// and the scenery registry loaded.
public class BootTests : IDisposable
{
	private readonly string folder, previous;

	public BootTests()
	{
		previous = Directory.GetCurrentDirectory();
		folder = Path.Combine(Path.GetTempPath(), "boot-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		Directory.SetCurrentDirectory(folder);
	}

	public void Dispose()
	{
		// Switching back comes first: on Windows a process's current directory cannot be deleted.
		Directory.SetCurrentDirectory(previous);
		Directory.Delete(folder, true);
	}

	[Fact]
	public void StartReachesTheMainMenu()
	{
		HostSession host = new HostSession(TextWriter.Null);
		Assert.False(MenuScript.interaction);

		// Seven seconds of frames are the time this test allows for the boot to reach the menu.
		host.RunSeconds(7f);

		Assert.True(MenuScript.interaction);
		Assert.Equal("0 (Perfil)", host.CurrentMenu());
		Assert.True(Globals.texts.ContainsKey("PERFIL_CREAR"));
		Assert.Equal("PERFIL_CREAR", Globals.GetTexts("text:/PERFIL_CREAR")[0, 0]);
		Assert.Null(Settings.serializableSettings.currentProfile);
		Assert.True(EscenariosScript.dictionary.ContainsKey(GameScene.FirstScenery));
		// The expected path ends in a forward slash, whatever separator Path.Combine uses.
		Assert.Equal(Path.Combine(folder, "gamedata") + "/", Globals.datapath);
		Assert.True(File.Exists(Path.Combine(folder, "gamedata", "sceneries.dat")));
		Assert.Contains("PERFIL_NOMBRE", host.Show());
	}
}
