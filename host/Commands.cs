// The typed commands of the host: tap, swipe, pick, key, wait, pause/resume, offline, ads, show, quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Commands turns one text line per call into an action on the running scene. After most
	/// actions it advances frames, so the next command and the "show" output see the result.
	/// </summary>
	public class Commands
	{
		/// <summary>
		/// Receives every message and the "show" text; nothing is read back from it.
		/// </summary>
		readonly TextWriter m_Out;
		/// <summary>
		/// Fixed at construction; only RunFor reads it.
		/// </summary>
		readonly bool m_RealTime;

		/// <summary>realTime paces the frames as a device would (the console); tests run them at full speed.</summary>
		public Commands(TextWriter output, bool realTime = false)
		{
			m_Out = output;
			m_RealTime = realTime;
		}

		/// <summary>Runs one command line; false when the host should stop.</summary>
		public bool Run(string line)
		{
			// Splitting with RemoveEmptyEntries lets runs of spaces separate words, so "  tap
			// Play  Button" gives ["tap","Play","Button"]. Names are rebuilt by joining with
			// single spaces, so a name is matched with single spaces between its words.
			var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines whose first word starts with # do nothing and run no frames.
			if (words.Length == 0 || words[0].StartsWith("#"))
				return true;
			// Only the first argument; commands that take a name with spaces rejoin every word
			// after the command instead.
			string arg = words.Length > 1 ? words[1] : string.Empty;
			switch (words[0])
			{
				case "tap":
					// The rest of the line is the object's exact name.
					var target = Find(string.Join(" ", words.Skip(1)));
					if (target == null)
						m_Out.WriteLine("no such object on screen: " + string.Join(" ", words.Skip(1)));
					else if (BehindPopup(target))
						m_Out.WriteLine("behind the popup " + UIViewManager.Instance.TopScreen.Type + ": " + target.name);
					else
						HostRuntime.Tap(target);
					break;
				case "swipe":
					// Needs the direction word and two numbers; extra words are ignored. int.Parse
					// throws on a non-numeric index or step count.
					if (words.Length < 4 || (arg != "row" && arg != "col"))
					{
						m_Out.WriteLine("usage: swipe row|col INDEX STEPS");
						return true;
					}
					Swipe.Do(arg == "row", int.Parse(words[2]), int.Parse(words[3]));
					break;
				case "pick":
					// Only the first word names the dropdown; the rest is the option's visible
					// text, matched exactly. "pick LanguageDropdown English" looks up
					// LanguageDropdown and its option "English".
					var dropdown = Find(arg)?.GetComponent<Dropdown>();
					string optionText = string.Join(" ", words.Skip(2));
					int option = dropdown == null ? -1 : dropdown.options.FindIndex(o => o.text == optionText);
					// When no dropdown was found, option is -1 and the || stops before
					// dropdown.gameObject is read.
					if (option < 0 || BehindPopup(dropdown.gameObject))
					{
						m_Out.WriteLine("no such dropdown or option on screen: " + string.Join(" ", words.Skip(1)));
						return true;
					}
					dropdown.value = option;
					break;
				case "scroll":
					// Without a map manager the command only runs the usual step of frames.
					var scroll = MapManager.Instance != null ? MapManager.Instance.scrollRect : null;
					if (scroll != null)
						scroll.verticalNormalizedPosition = float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "key":
					// The parse ignores case, so "escape" and "Escape" both give KeyCode.Escape.
					if (!Enum.TryParse(arg, true, out KeyCode key))
					{
						m_Out.WriteLine("usage: key escape|d");
						return true;
					}
					// The key is down for exactly one frame, then released before the usual step
					// runs.
					Input.SetKey(key, true);
					HostRuntime.RunFrame();
					Input.SetKey(key, false);
					break;
				case "wait":
					// Runs only the requested seconds and returns before the step at the end of
					// Run.
					RunFor(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
					return true;
				case "pause":
				case "resume":
					HostRuntime.SetPaused(words[0] == "pause");
					break;
				case "offline":
					// "offline on" cuts the connection; any other argument, or none, restores it.
					Application.SetInternetReachable(arg != "on");
					break;
				case "ads":
					// "off" makes ads unavailable. "skip" keeps them available but marks videos as
					// skipped. Any other word makes them available and watched to the end.
					IronSource.AdsAvailable = arg != "off";
					IronSource.VideosSkipped = arg == "skip";
					break;
				case "gui":
					HostRuntime.ClickGui(string.Join(" ", words.Skip(1)));
					break;
				case "type":
					HostRuntime.TypeGui(string.Join(" ", words.Skip(1)));
					break;
				case "show":
					// Returns early: printing the screen does not advance time.
					m_Out.Write(Show());
					return true;
				case "quit":
					return false;
				default:
					m_Out.WriteLine("unknown command: " + words[0]);
					return true;
			}
			// Every command that leaves the switch with break gets StepSeconds of frames here.
			RunFor(HostGame.StepSeconds);
			return true;
		}

		/// <summary>Frames of 1/60 s for that many seconds; in real time, each frame waits for its moment.</summary>
		void RunFor(float seconds)
		{
			if (!m_RealTime)
			{
				HostRuntime.RunFor(seconds);
				return;
			}
			var clock = System.Diagnostics.Stopwatch.StartNew();
			// The frame count rounds seconds×60: 1 s gives 60 frames, and 0.005 s rounds to 0. The
			// loop also stops once the runtime has quit.
			for (int frame = 1; frame <= Math.Round(seconds * 60) && !HostRuntime.HasQuit; frame++)
			{
				HostRuntime.RunFrame();
				// Frame n is due n×1000/60 ms after the start. Frame 3 is due at 50 ms, so at 42
				// ms elapsed the thread sleeps 8 ms. A late frame does not sleep, so the run
				// catches up instead of drifting.
				int ahead = (int)(frame * 1000 / 60.0 - clock.ElapsedMilliseconds);
				if (ahead > 0)
					System.Threading.Thread.Sleep(ahead);
			}
		}

		/// <summary>The object of that name on screen; the newest one wins (the top popup).</summary>
		public static GameObject Find(string name)
		{
			// Ties go to the last active match in AllObjects' order.
			return HostRuntime.AllObjects().LastOrDefault(o => o.name == name && o.activeInHierarchy);
		}

		/// <summary>
		/// A popup over the base screen covers the scene; the panels kept across scenes stay above it.
		/// </summary>
		static bool BehindPopup(GameObject target)
		{
			var ui = UIViewManager.Instance;
			// With fewer than two screens on the stack only the base screen is open.
			if (ui == null || ui.Count < 2)
				return false;
			// Walks up from the target to the root. Meeting the top screen or the persistent
			// panels canvas means the target can be tapped; reaching the root without either means
			// it is covered.
			for (var t = target.transform; t != null; t = t.parent)
				if (t == ui.TopScreen.transform || t.name == Popups.PanelsCanvas)
					return false;
			return true;
		}

		/// <summary>What the screen would show, as text.</summary>
		public static string Show()
		{
			var sb = new StringBuilder();
			sb.AppendLine("scene: " + SceneManager.GetActiveScene().name);
			var ui = UIViewManager.Instance;
			if (ui != null)
			{
				// The stack is a private field, read by reflection; if the field is not found,
				// GetField returns null and the next call throws.
				var stack = (IList)typeof(UIViewManager).GetField("m_UIScreenStack", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ui);
				sb.AppendLine("popups: " + string.Join(" > ", stack.Cast<BasePopupView>().Select(p => p.Type.ToString())));
			}
			sb.AppendLine("texts:");
			foreach (var o in HostRuntime.AllObjects().Where(o => o.activeInHierarchy))
			{
				// A UI Text wins; the legacy label is read only when there is no Text component or
				// its text is null.
				string text = o.GetComponent<Text>()?.text ?? o.GetComponent<UILabel>()?.text;
				if (!string.IsNullOrEmpty(text))
					sb.AppendLine("  " + (o.transform.parent != null ? o.transform.parent.name + "/" : "") + o.name + ": " + text.Replace("\n", " | "));
			}
			var grid = GameGrid.Instance;
			if (grid != null && grid.CurrentMap != null)
			{
				sb.AppendLine("board (row: chip ids by column, * = obstacle, . = empty):");
				// The highest row is printed first.
				for (int y = grid.Height - 1; y >= 0; y--)
				{
					sb.Append(y.ToString().PadLeft(3) + ":");
					for (int x = 0; x < grid.Width; x++)
					{
						// Each cell is padded to four characters: tile id 12 on an obstacle prints
						// " 12*".
						string cell = grid.IsTileEmpty(x, y) ? "." : grid.GetTilesId(x, y).ToString();
						// The obstacle lookup counts rows from the other end: with Height 8,
						// printed row 7 asks row 0.
						if (grid.IsTileHasEnemy(x, grid.Height - y - 1))
							cell += "*";
						sb.Append(cell.PadLeft(4));
					}
					sb.AppendLine();
				}
				var timer = GameManager.Instance != null ? GameManager.Instance.gTimer : null;
				if (timer != null)
				{
					var events = (IList)typeof(GameGridTimer).GetField("eventsList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(timer);
					foreach (GridEvent e in events)
						if (!e.Destroyed)
						{
							var at = e.GetCoords();
							// A negative coordinate leaves that part out. Rows use the same
							// mirroring, so Y 0 on an 8-row grid prints "row 7".
							string where = (at.X >= 0 ? " column " + at.X : "") + (at.Y >= 0 ? " row " + (grid.Height - at.Y - 1) : "");
							// The obstacle's name is its type name without "Event": a FooEvent
							// prints "Foo".
							sb.AppendLine("  obstacle " + e.GetType().Name.Replace("Event", "") + where + (e.IsHidden() ? " (hidden)" : ""));
						}
				}
				if (GameManager.Instance != null)
					sb.AppendLine("moves left: " + GameManager.Instance.MovesLeft + (grid.IsCompleted() ? " (picture complete)" : ""));
			}
			// Lives and carrots are printed in every scene.
			var data = GameData.Get();
			sb.AppendLine("lives: " + data.PlayerLives.LivesCount + (data.PlayerLives.IsUserHasUnlimitedLives ? " (unlimited)" : "") + ", carrots: " + data.Carrots);
			return sb.ToString();
		}
	}
}
