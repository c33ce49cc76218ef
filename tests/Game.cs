using System;
using System.Diagnostics;
using System.IO;

namespace Mahjong.Tests
{
	/// <summary>
	/// Runs the host as a player would: a fresh player-data folder, commands on standard input,
	/// the screen it prints as the result. One folder may be reused to start the game again.
	/// </summary>
	public sealed class Game : IDisposable
	{
		public readonly string DataPath = Path.Combine(Path.GetTempPath(), "mahjong-test-" + Guid.NewGuid().ToString("N"));

		public string Run(params string[] commands)
		{
			return RunWith(null, commands);
		}

		public string RunWith(string version, params string[] commands)
		{
			string host = Path.Combine(AppContext.BaseDirectory, "Host.dll");
			var info = new ProcessStartInfo("dotnet", "\"" + host + "\" --data \"" + DataPath + "\"" + (version != null ? " --version " + version : ""))
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				UseShellExecute = false,
			};
			using (Process process = Process.Start(info))
			{
				process.StandardInput.Write(string.Join("\n", commands) + "\n");
				process.StandardInput.Close();
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return output;
			}
		}

		public void Dispose()
		{
			if (Directory.Exists(DataPath))
				Directory.Delete(DataPath, true);
		}
	}
}
