using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace Mahjong.Tests
{
	/// <summary>
	/// Runs the host as a player would: a fresh player-data folder, commands on standard input,
	/// the screen it prints as the result. One folder may be reused to start the game again.
	/// </summary>
	public sealed class Game : IDisposable
	{
		/// <summary>
		/// Wins the first run's tutorial board (pack 0, level 0), so later starts open MainScene.
		/// </summary>
		public static readonly string[] WinTutorial =
		{
			"tile 1 0 1", "tile 11 0 1", "tile 3 0 1", "tile 9 0 1", "tile 5 0 1", "tile 7 0 1",
			"tile 2 0 0", "tile 8 0 0", "tile 4 0 0", "tile 6 0 0", "wait 2",
		};

		/// <summary>
		/// From MainScene to a level as a player goes there: Start, the pack, then the level on the page it opens at.
		/// </summary>
		public static string[] PlayLevel(int pack, int level)
		{
			return new[] { "tap OnClickStart", "item PackageItem " + pack, "item LevelItem " + level };
		}

		public readonly string DataPath = Path.Combine(Path.GetTempPath(), "mahjong-test-" + Guid.NewGuid().ToString("N"));

		/// <summary>
		/// Commands and lists of commands as one list.
		/// </summary>
		public static string[] Join(params object[] parts)
		{
			return parts.SelectMany(p => p as IEnumerable<string> ?? new[] { (string)p }).ToArray();
		}

		/// <summary>
		/// The output cut at each line starting "scene: ", each part without it, with the board and logs printed after it.
		/// </summary>
		public static string[] Screens(string output)
		{
			return ("\n" + output).Split("\nscene: ").Skip(1).ToArray();
		}

		/// <summary>
		/// Stores records as if an earlier run had saved them (a later line of a key wins).
		/// </summary>
		public void Seed(params string[] keyValues)
		{
			Directory.CreateDirectory(DataPath);
			for (int i = 0; i < keyValues.Length; i += 2)
				File.AppendAllText(Path.Combine(DataPath, "PlayerPrefs.txt"), "s\t" + keyValues[i] + "\t" + keyValues[i + 1] + "\n");
		}

		public string Run(params string[] commands)
		{
			return RunWith(null, commands);
		}

		public string RunWith(string version, params string[] commands)
		{
			using (Process process = Process.Start(Host(version)))
			{
				process.StandardInput.Write(string.Join("\n", commands) + "\n");
				process.StandardInput.Close();
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return output;
			}
		}

		/// <summary>
		/// Starts the host on this folder and keeps it running for commands given one at a time.
		/// </summary>
		public Player Start()
		{
			return new Player(Process.Start(Host(null)));
		}

		ProcessStartInfo Host(string version)
		{
			string host = Path.Combine(AppContext.BaseDirectory, "Host.dll");
			return new ProcessStartInfo("dotnet", "\"" + host + "\" --data \"" + DataPath + "\"" + (version != null ? " --version " + version : ""))
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				UseShellExecute = false,
			};
		}

		public void Dispose()
		{
			if (Directory.Exists(DataPath))
				Directory.Delete(DataPath, true);
		}

		/// <summary>
		/// The host driven one command at a time, so a player can read the board before tapping it:
		/// each command's printout runs up to the answer to an unknown command sent after it.
		/// </summary>
		public sealed class Player : IDisposable
		{
			readonly Process process;

			internal Player(Process process)
			{
				this.process = process;
			}

			public string Do(params string[] commands)
			{
				var output = new StringBuilder();
				foreach (string command in commands)
				{
					process.StandardInput.Write(command + "\nmark\n");
					process.StandardInput.Flush();
					string line;
					while ((line = process.StandardOutput.ReadLine()) != null && line != "[host] unknown command mark")
						output.AppendLine(line);
				}
				return output.ToString();
			}

			/// <summary>
			/// The tiles not yet matched: x, y, layer, face, free.
			/// </summary>
			public List<string[]> Tiles()
			{
				return Do("board").Split('\n').Where(l => l.StartsWith("tile ")).Select(l => l.Trim().Split(' '))
					.Where(t => t[6] != "MATCHED").ToList();
			}

			/// <summary>
			/// Matches free pairs until that many tiles are left, running the given command after each,
			/// then lets the last match end (a won board shows its popup a second later).
			/// </summary>
			public string Clear(int left = 0, string after = "wait 0")
			{
				var output = new StringBuilder();
				List<string[]> tiles;
				while ((tiles = Tiles()).Count > left)
					output.Append(Do(Pair(tiles).Append(after).ToArray()));
				return output.Append(Do("wait 2")).ToString();
			}

			/// <summary>
			/// Matches free pairs until the board is empty and the end shows; a board left with no
			/// free pair is replayed.
			/// </summary>
			public void Win()
			{
				List<string[]> tiles;
				while ((tiles = Tiles()).Any(t => t[6] != "MATCHING"))
					Do(Pair(tiles) ?? new[] { "wait 2", "tap OnClickReplay" });
				Do("wait 2");
			}

			/// <summary>
			/// The taps on the first free pair of one face (any season with any season, any flower
			/// with any flower), or null.
			/// </summary>
			static string[] Pair(List<string[]> tiles)
			{
				var free = tiles.Where(t => t[6] == "MATCHABLE").ToList();
				return free.SelectMany(a => free.Where(b => b != a && Group(a) == Group(b))
					.Select(b => new[] { "tile " + string.Join(" ", a, 1, 3), "tile " + string.Join(" ", b, 1, 3) })).FirstOrDefault();
			}

			static int Group(string[] tile)
			{
				int face = int.Parse(tile[5]);
				return face >= 35 && face <= 38 ? 35 : face >= 39 && face <= 42 ? 39 : face;
			}

			public void Dispose()
			{
				process.StandardInput.Close();
				process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				process.Dispose();
			}
		}
	}
}
