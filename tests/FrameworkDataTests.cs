/*
 * Exercises the game's framework in process: scenes and popups built from registered prefabs, the
 * item pool and the page scroller. Each is driven by EngineHost key presses and ticks, while probe
 * components append what they hear to one shared log that Drain empties between assertions. The
 * last test instead seeds saved records into a game and reads the star and completion totals on
 * the package screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Mahjong.Tests
{
	/// <summary>
	/// The framework and data rules the game rests on: Scene, the pool and the pager (in process, on
	/// screens of their own) and the star totals.
	/// </summary>
	[Collection("Engine")]
	public class FrameworkDataTests
	{
		/// <summary>
		/// Static and shared by every test here; the Engine collection keeps xUnit from running
		/// them in parallel, so entries from different tests do not interleave.
		/// </summary>
		static readonly List<string> log = new List<string>();

		static string Text(object param)
		{
			// Arrays print their items, so ChangeTo("g8A", 1, 2) hands on an object[] that logs as
			// "[1,2]".
			return param == null ? "null" : param is object[] ? "[" + string.Join(",", (object[])param) + "]" : param.ToString();
		}

		/// <summary>
		/// A scene or popup that writes what it is told into the log; a popup closes itself on Escape.
		/// </summary>
		class Probe : MonoBehaviour, IGameScene, IPopupWnd
		{
			/// <summary>
			/// Logged on every build, so the expected strings show a fresh instance each time a
			/// scene or popup is entered.
			/// </summary>
			void Awake() { log.Add("awake"); }
			public void DoDataExchange() { }
			public void OnEnterScene(object param) { log.Add(name + " enter " + Text(param)); }
			public void OnLeaveScene() { log.Add(name + " leave"); }
			public void OnEnterPopup(object param) { log.Add(name + " open " + Text(param)); }
			public void OnLeavePopup() { log.Add(name + " close"); }

			void OnEscape()
			{
				log.Add(name + " escape");
				// Only a popup closes on Escape, with the result "back"; a probe acting as the
				// scene just logs it.
				if (Scene.IsPopupOpen(name))
					Scene.ClosePopup(name, "back");
			}
		}

		/// <summary>
		/// The screen holding a pager: 2 x 2 slots a page, ten levels.
		/// </summary>
		class Pages : MonoBehaviour, IScrollLevel
		{
			public void OnChangedPage(tk2dUIScrollPage pager, GameObject page, int index) { log.Add("changed " + index); }
			public void OnUpdatePage(tk2dUIScrollPage pager, GameObject page, int index) { log.Add("page " + index); }
			void OnCompleteSwipe() { log.Add("swiped"); }

			public void OnUpdateLevel(tk2dUIScrollPage pager, GameObject level, int page, int index, out bool enable)
			{
				// Ten levels: on the last page, indices 10 and 11 are disabled, which leaves two
				// shown slots.
				enable = index < 10;
				log.Add("level " + index);
			}
		}

		static string Drain()
		{
			string text = string.Join("; ", log);
			log.Clear();
			return text;
		}

		static GameObject Build(string name, Type type)
		{
			var go = new GameObject(name);
			go.AddComponent(type);
			return go;
		}

		[Fact]
		public void SceneHandsOnItsParametersStacksPopupsAndRoutesEscape()
		{
			foreach (string name in new[] { "g8A", "g8B", "g8P", "g8Q" })
				EngineHost.RegisterPrefab(name, () => Build(name, typeof(Probe)));
			// Drops whatever earlier tests left in the log, so the expected strings start clean.
			Drain();

			Scene.ChangeTo("g8A");
			Scene.ChangeTo("g8B", 1);
			Scene.ChangeTo("g8A", 1, 2);
			// Back re-enters the previous scene; with arguments, the re-entered scene receives
			// them as its parameter.
			Scene.Back();
			Scene.Back(new object[] { 3, 4 });
			Assert.Equal("awake; g8A enter null; g8A leave; awake; g8B enter 1; g8B leave; g8A enter [1,2]; "
				+ "g8A leave; g8B enter null; g8B leave; g8A enter [3,4]", Drain());
			Assert.Equal("g8A", Scene.CurrentScene().name);

			// The upper popup's callback closes the one below; each callback gets its own result.
			Scene.ShowPopup("g8P", "x", r => log.Add("g8P result " + Text(r)));
			Scene.ShowPopup("g8Q", null, r => { log.Add("g8Q result " + Text(r)); Scene.ClosePopup("g8P", 7); });
			Assert.Equal(new[] { "g8P", "g8Q" }, Scene.PopupNames);
			Assert.Equal("g8Q", Scene.CurrentPopup().name);
			Scene.EnableAndroidEscapeEvent = true;
			EngineHost.PressKey(KeyCode.Escape);
			// The key press is handled during a tick. Escape closes only the top popup, and its
			// callback closes the one below.
			EngineHost.Tick(0.1f);
			Assert.Equal("awake; g8P open x; awake; g8Q open null; g8Q escape; g8Q close; g8Q result back; g8P close; g8P result 7", Drain());
			Assert.Null(Scene.CurrentPopup());

			// With no popup the scene hears Escape; nothing while locked.
			EngineHost.PressKey(KeyCode.Escape);
			EngineHost.Tick(0.1f);
			Scene.Lock("Loading...");
			EngineHost.PressKey(KeyCode.Escape);
			// Locked, the scene ignores Escape, so nothing is logged between this press and the
			// next ShowPopup.
			EngineHost.Tick(0.1f);
			Scene.Unlock();
			Scene.ShowPopup("g8P");
			Assert.Equal("g8A escape; g8P open null", Drain());
			Scene.ClosePopup("g8P");
		}

		[Fact]
		public void PoolHandsOutAnAbandonedItemAgainBeforeMakingOne()
		{
			EngineHost.RegisterPrefab("g8Item", () => Build("g8Item", typeof(BMRecycler)));
			var a = new GameObject("a").transform;
			var b = new GameObject("b").transform;
			GameObject first = BMPool.GetItem("g8Item", a);
			BMPool.Abandon(first);
			// A second Abandon of the same item does not make it handed out twice: the next
			// GetItem after reuse builds a new item.
			BMPool.Abandon(first);
			Assert.False(first.activeSelf);
			Assert.Same(first, BMPool.GetItem("g8Item", b));
			Assert.True(first.activeInHierarchy);
			Assert.Same(b, first.transform.parent);
			GameObject second = BMPool.GetItem("g8Item", b);
			Assert.NotSame(first, second);

			// One destroyed with its old parent is not handed out.
			BMPool.Abandon(second);
			second.transform.SetParent(a, false);
			UnityEngine.Object.Destroy(a.gameObject);
			// Destruction takes effect on the tick, taking the pooled item along with its parent
			// a.
			EngineHost.Tick();
			GameObject third = BMPool.GetItem("g8Item", b);
			Assert.NotSame(second, third);
			Assert.True(third != null);
			UnityEngine.Object.Destroy(b.gameObject);
		}

		[Fact]
		public void PagerFillsEachPagesSlotsAndTurnsPages()
		{
			EngineHost.RegisterPrefab("g8Slot", () => Build("g8Slot", typeof(BMRecycler)));
			GameObject screen = Build("screen", typeof(Pages));
			var go = new GameObject("pager");
			go.SetActive(false);
			go.transform.SetParent(screen.transform, false);
			tk2dUIScrollPage pager = go.AddComponent<tk2dUIScrollPage>();
			pager.packageWidth = 2;
			pager.packageHeight = 2;
			// Set while the object is inactive, so the prefab name is in place by the time it is
			// activated.
			typeof(tk2dUIScrollPage).GetField("levelPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pager, "g8Slot");
			go.SetActive(true);
			pager.PageCount = 3;
			Drain();

			pager.ChangePage(0, false);
			// Pages hold packageWidth x packageHeight = 4 slots, so page p fills levels 4p to
			// 4p+3.
			Assert.Equal("page 0; level 0; level 1; level 2; level 3", Drain());
			pager.GoToNextPage();
			// The animated turn finishes within the tick, reporting the changed page and then the
			// swipe's end; ChangePage(2, false) reports no swipe.
			EngineHost.Tick(0.5f);
			Assert.Equal("page 1; level 4; level 5; level 6; level 7; changed 1; swiped", Drain());
			pager.ChangePage(2, false);
			Assert.Equal("page 2; level 8; level 9; level 10; level 11; changed 2", Drain());
			Func<int, string> shown = page => string.Join(",", go.GetComponentsInChildren<BMRecycler>().Select(s => s.transform.parent.name));
			Assert.Equal("page2,page2", shown(2));
			Assert.Equal(-20f, go.GetComponentsInChildren<BMRecycler>()[0].transform.parent.parent.localPosition.x);

			// Past the last page it stays, and still reports the swipe's end.
			pager.GoToNextPage();
			EngineHost.Tick(0.5f);
			Assert.Equal("page 2; level 8; level 9; level 10; level 11; swiped", Drain());
			pager.PageCount = 2;
			// Shrinking the count pulls the current page back to the last one that remains.
			Assert.Equal(1, pager.PageIndex);
			UnityEngine.Object.Destroy(screen);
		}

		[Fact]
		public void StarAndClearTotalsCountEveryPack()
		{
			using (var game = new Game())
			{
				// The doubled braces survive string.Format as literal JSON braces.
				string record = "{{\"isOpened\":true,\"earnedStar\":{0},\"clearCount\":1,\"bestTime\":20}}";
				game.Seed("game", "{\"isTutorialClear\":true,\"lastUpdateVersion\":\"1.0\"}",
					"level_0_0", string.Format(record, 3), "level_1_0", string.Format(record, 2), "level_2_0", string.Format(record, 1));
				string screen = game.Run("tap OnClickStart", "show");
				Assert.Contains("PackageScene/totalStarCount: 6\n", screen);
				// Each chunk starts after a "/title: ", so the assertions below see only that
				// pack's lines.
				Func<string, string> pack = name => screen.Split("/title: ").First(p => p.StartsWith(name + "\n"));
				Assert.Contains("starCount: 3/39\n", pack("CLASSIC"));
				Assert.Contains("completeStateText: 8% completed\n", pack("CLASSIC"));
				Assert.Contains("starCount: 2/12\n", pack("LAKE"));
				// The percentage follows cleared levels, not stars: LAKE's 12 stars mean 4 levels,
				// and 1 clear out of 4 is 25%, while 2 of 12 stars would give 17%.
				Assert.Contains("completeStateText: 25% completed\n", pack("LAKE"));
				Assert.Contains("unlockConditionText: 20 to unlock\n", pack("MOUNTAIN"));
			}
		}
	}
}
