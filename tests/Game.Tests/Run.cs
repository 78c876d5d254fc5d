using System;
using System.Diagnostics;
using System.IO;
using System.Text;

/// <summary>
/// Runs the host example as a user does: a new process on a data folder, the commands on standard input,
/// the printed output returned.
/// </summary>
public static class Run
{
	public static string Example(string data, string commands, string server = null, string scene = null, int seed = 7)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet");
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
		if (scene != null)
			start.ArgumentList.Add(scene);
		start.RedirectStandardInput = true;
		start.RedirectStandardOutput = true;
		start.UseShellExecute = false;
		start.Environment["GAME_DATA"] = data;
		start.Environment["GAME_SEED"] = seed.ToString();
		start.Environment["GAME_SERVER"] = server ?? string.Empty;
		using (Process process = Process.Start(start))
		{
			process.StandardInput.Write(commands.Replace(";", "\n") + "\n");
			process.StandardInput.Close();
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			if (process.ExitCode != 0)
				throw new Exception("the example ended with " + process.ExitCode + ":\n" + output);
			return output;
		}
	}

	// What the last show printed.
	public static string LastScreen(string output)
	{
		return output.Substring(output.LastIndexOf("scene: "));
	}

	// A game server whose online profile for the local player is the given JSON object, with the given settings.
	public static string Server(string profileJson, string settingsJson = "{}")
	{
		string file = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N") + ".json");
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, "{\"profiles\": {\"local-player\": " + profileJson + "}, \"settings\": " + settingsJson + "}");
		return file;
	}

	// The folder's save, read as the game reads it.
	public static LocalStorage Saved(string data)
	{
		Environment.SetEnvironmentVariable("GAME_DATA", data);
		LocalStorage.Instance.ValidateStorage();
		return LocalStorage.Instance;
	}

	// A player who has played before and finished the first-run tutorial.
	public static string ReturningPlayer()
	{
		string data = Play.Fresh();
		Saved(data);
		PlayerProfile.Initialize();
		PlayerProfile.PlayerName = "Sam";
		PlayerProfile.Coins = 4321;
		Settings.IsBackgroundMusicOn = true;
		Settings.IsSoundFxOn = true;
		LocalStorage.Instance.SetInt(FirstTimeTutorialScript.CURRENT_TUTORIAL_KEY, 5);
		PlayerProfile.Save();
		return data;
	}
}
