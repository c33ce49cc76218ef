/*
 * Checks the daily reminder through the "[alarm]" lines of whole runs, and the editor palette and
 * splash through printed screens. It also builds tk2d buttons, stretchers and cameras in process
 * and steps them with EngineHost.Tick. The in-process tests share engine statics, so the class
 * sits in the Engine collection, whose tests xUnit does not run in parallel. Carry and Set
 * configure components while their object is inactive.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Alpha;
using Alpha.CameraExtention;
using UnityEngine;
using Xunit;

namespace Mahjong.Tests
{
	/// <summary>
	/// The daily reminder, the editor overlay and the splash, and the UI helpers the
	/// prefabs carry, built here as a prefab would hold them and driven on the player loop.
	/// </summary>
	[Collection("Engine")]
	public class ReminderEditorUiTests
	{
		/// <summary>
		/// Tomorrow's local date in yyyy-MM-dd plus hour 18, read once when the class initializes.
		/// An alarm line starting with it is a reminder set for tomorrow.
		/// </summary>
		static readonly string Tomorrow = "[alarm] MahjongAlarm at " + DateTime.Now.AddDays(1).ToString("yyyy-MM-dd") + " 18:";

		/// <summary>
		/// The reminder lines in order: "set" or "cancelled".
		/// </summary>
		static string Alarms(string output)
		{
			// Lines that are neither set for tomorrow nor cancelled are kept whole, so an
			// unexpected time shows in the failure message.
			return string.Join(" ", output.Split('\n').Where(l => l.StartsWith("[alarm]"))
				.Select(l => l.StartsWith(Tomorrow) ? "set" : l.Contains("cancelled") ? "cancelled" : l));
		}

		[Fact]
		public void GoingToTheBackgroundSetsTomorrowsReminderAndComingBackCancelsIt()
		{
			// The start cancels, the pause sets, the resume cancels and the second pause sets; the
			// quit adds nothing.
			using (var game = new Game())
				Assert.Equal("cancelled set cancelled set", Alarms(game.Run("pause", "resume", "pause", "quit")));
		}

		[Fact]
		public void ReminderAfterARestartOnlyWhenSwitchedOnAndNotAlreadySet()
		{
			using (var game = new Game())
			{
				// Already set by the first pause: neither a second pause nor the quit sets another.
				Assert.Equal("cancelled set", Alarms(game.Run(Game.Join(Game.WinTutorial, "pause", "pause", "quit"))));
				// The start cancels the last run's reminder, so the next pause sets it again.
				Assert.Equal("cancelled set cancelled set", Alarms(game.Run("pause", "resume", "quit")));
				// With notifications switched off in the settings, only the start's cancel is left
				// and the pause sets nothing.
				Assert.Equal("cancelled", Alarms(game.Run("tap OnClickSetting", "tap OnClickNotificationToggle notiToggle",
					"tap OnClickClose", "pause", "quit")));
			}
		}

		[Fact]
		public void EditorPaletteListsTheTilesSpaceHidesItAndATapPicksTheTileInTheScene()
		{
			using (var game = new Game())
			{
				// After splitting on "scene: ", the first part holds the tap made before the
				// editor scene exists and the second the palette. The third is the print after
				// space hid it, and the fourth after space again.
				string[] parts = game.Run("overlay EditorOverlay", "item Tile 5", "scene EditorScene", "show", "item Tile 5",
					"key space", "show", "key space", "show").Split("scene: ");
				Assert.Contains("SendMessage ChangeIndex has no receiver", parts[0]);
				Assert.Equal(Enumerable.Range(0, 47).Select(i => "tile_" + i),
					Regex.Matches(parts[1], @"EditorOverlay/ui/contents/Tile/tileImage: (\S+)").Select(m => m.Groups[1].Value));
				Assert.DoesNotContain("no receiver", parts[1] + parts[2]);
				Assert.DoesNotContain("tile_", parts[2]);
				Assert.Contains("tileImage: tile_46", parts[3]);
			}
		}

		[Fact]
		public void SplashShowsTheIndicatorAndOpensPlay()
		{
			using (var game = new Game())
			{
				string output = game.Run("load Splash", "show");
				// After the first start: the indicator, then Play's Director starts the game again.
				string splash = output.Substring(output.IndexOf("LoadCompleteTime"));
				// The pattern demands this order: indicator on, ads started, the init message as
				// logged, then PlayScene.
				Assert.Matches(@"indicator on\n(.*\n)*\[ads\] ads started\n(.*\n)*.*Initialze Complete\n(.*\n)*scene: PlayScene", splash);
			}
		}

		#region In process

		/// <summary>
		/// The setup runs while the object is inactive, before it is turned back on; an existing
		/// component is reused rather than added twice.
		/// </summary>
		static T Carry<T>(GameObject go, Action<T> setup = null) where T : Component
		{
			bool active = go.activeSelf;
			go.SetActive(false);
			T component = go.GetComponent<T>() ?? go.AddComponent<T>();
			if (setup != null)
				setup(component);
			go.SetActive(active);
			return component;
		}

		static void Set(object target, string field, object value)
		{
			// GetField with NonPublic does not return private fields declared on a base class, so
			// each type up the chain is searched. A name found nowhere is ignored without error.
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo info = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (info != null)
				{
					info.SetValue(target, value);
					return;
				}
			}
		}

		[Fact]
		public void PressedButtonGrowsAndShrinksBackAndItsTargetsAreTinted()
		{
			var button = new GameObject("button");
			tk2dUIItem item = Carry<tk2dUIItem>(button);
			Carry<tk2dButtonScaleUp>(button, s => s.uiItem = item);
			var label = new GameObject("label");
			label.transform.SetParent(button.transform, false);
			tk2dSprite sprite = label.AddComponent<tk2dSprite>();
			Color down = new Color(0.5f, 0.5f, 0.5f, 1f);
			Carry<tk2dUIItemColor>(button, c => Set(c, "tweenItems", new[] { new tk2dUIItemColor.TweenItem { target = label, upColor = Color.white, downColor = down } }));
			EngineHost.Tick(0.1f);

			// Pressing tints at once, while the growth to 1.1 takes the next 0.2 s. After release
			// the tint is still on its way back at 0.1 s, and colour and scale are both restored
			// by 0.3 s.
			item.SimulateDown();
			Assert.Equal(down, sprite.color);
			EngineHost.Tick(0.2f);
			Assert.Equal(new Vector3(1.1f, 1.1f, 1.1f), button.transform.localScale);
			item.SimulateUp();
			EngineHost.Tick(0.1f);
			Assert.NotEqual(Color.white, sprite.color);
			EngineHost.Tick(0.2f);
			Assert.Equal(Vector3.one, button.transform.localScale);
			Assert.Equal(Color.white, sprite.color);
			UnityEngine.Object.Destroy(button);
		}

		[Fact]
		public void StretcherFitsTheSpriteToTheScreenByScaleOrDimensions()
		{
			// 640 x 1136 pixels; the camera shows 12.8 x 22.72 world units at zoom 1.
			Func<Type, tk2dSpriteStretcher.STRETCH_SIDE, bool, bool, tk2dBaseSprite> stretch = (type, side, dimensions, keepRate) =>
			{
				var go = new GameObject("background");
				// The fields are set while the object is inactive; one tick after activation
				// applies the stretch.
				go.SetActive(false);
				var sprite = (tk2dBaseSprite)go.AddComponent(type);
				tk2dSpriteStretcher stretcher = go.AddComponent<tk2dSpriteStretcher>();
				Set(stretcher, "useDimensions", dimensions);
				Set(stretcher, "stretchSide", side);
				Set(stretcher, "maintainRate", keepRate);
				go.SetActive(true);
				EngineHost.Tick();
				UnityEngine.Object.Destroy(go);
				return sprite;
			};
			var screen = tk2dSpriteStretcher.STRETCH_SIDE.SCREEN;
			// With the rate kept, SCREEN scales both axes by the screen width and VIRTICAL by its
			// height; without it, each axis takes its own side. Sliced sprites get the same sizes
			// in pixels, and HORIZONTAL without the rate keeps height 50.
			Assert.Equal(new Vector3(12.8f, 12.8f, 1f), stretch(typeof(tk2dSprite), screen, false, true).scale);
			Assert.Equal(new Vector3(12.8f, 22.72f, 1f), stretch(typeof(tk2dSprite), screen, false, false).scale);
			Assert.Equal(new Vector3(22.72f, 22.72f, 1f), stretch(typeof(tk2dSprite), tk2dSpriteStretcher.STRETCH_SIDE.VIRTICAL, false, true).scale);
			// A plain sprite has no dimensions: it is stretched by scale all the same.
			Assert.Equal(new Vector3(12.8f, 12.8f, 1f), stretch(typeof(tk2dSprite), screen, true, true).scale);
			Assert.Equal(new Vector2(640f, 640f), ((tk2dSlicedSprite)stretch(typeof(tk2dSlicedSprite), screen, true, true)).dimensions);
			Assert.Equal(new Vector2(640f, 1136f), ((tk2dSlicedSprite)stretch(typeof(tk2dSlicedSprite), screen, true, false)).dimensions);
			Assert.Equal(new Vector2(1136f, 1136f), ((tk2dSlicedSprite)stretch(typeof(tk2dSlicedSprite), tk2dSpriteStretcher.STRETCH_SIDE.VIRTICAL, true, true)).dimensions);
			Assert.Equal(new Vector2(640f, 50f), ((tk2dSlicedSprite)stretch(typeof(tk2dSlicedSprite), tk2dSpriteStretcher.STRETCH_SIDE.HORIZONTAL, true, false)).dimensions);
		}

		[Fact]
		public void CameraFitsAPortraitWorldAndZoomsToAPosition()
		{
			var go = new GameObject("camera");
			tk2dCamera cam = go.AddComponent<tk2dCamera>();
			Camera plain = go.GetComponent<Camera>();
			plain.FitOrthographicSizeToWorld(new Vector2(10f, 20f));
			// A 10 x 20 world gives size 10, half its height, and widening it to 30 still gives
			// 10.
			Assert.Equal(10f, plain.orthographicSize);
			plain.FitOrthographicSizeToWorld(new Vector2(30f, 20f));
			Assert.Equal(10f, plain.orthographicSize);
			cam.ChangeZoomFactorWithWorld(new Vector2(10f, 20f));
			Assert.Equal(8f, cam.ZoomFactor);
			cam.FitOrthographicSizeToWorld(new Vector2(10f, 20f));
			Assert.Equal(10f, cam.CameraSettings.orthographicSize);

			var board = new GameObject("board");
			bool done = false;
			cam.ZoomCameraToPosition(board.transform, new Vector3(1f, 2f, 0f), 1.5f, () => done = true);
			// One tick past the zoom time lets the zoom finish: the callback has run, the factor
			// is 1.5, and the board sits at the requested position.
			EngineHost.Tick(AnimationTime.CAMERA_ZOOM_TIME + 0.1f);
			Assert.True(done);
			Assert.Equal(1.5f, cam.ZoomFactor);
			Assert.Equal(new Vector3(1f, 2f, 0f), board.transform.localPosition);
			UnityEngine.Object.Destroy(go);
			UnityEngine.Object.Destroy(board);
		}
		#endregion
	}
}
