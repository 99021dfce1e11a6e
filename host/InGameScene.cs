// The InGame scene: the board with GameManager and GameGrid, the obstacle factory, the top and bottom menus, the boosters.
using UnityEngine;
using UnityEngine.UI;
using static Host.Ui;

namespace Host
{
	/// <summary>
	/// InGameScene builds the game scene in code and hands each script its references as name and
	/// value pairs.
	/// </summary>
	public static class InGameScene
	{
		/// <summary>
		/// Each clip is registered on the field's animation at 0.5 s.
		/// </summary>
		public static readonly string[] FieldClips = { "field_fadein", "field_fadeout" };

		public static void Build()
		{
			// The camera gets the overlay, the blur, four blur clips of 0.3 s each, and the camera
			// effects.
			var camera = StartScene.Camera("Main Camera").gameObject;
			Obj("black_overlay", camera, false);
			Add<Blur>(camera);
			var blur = Add<Animation>(camera);
			foreach (var clip in new[] { "blur_fade_in", "blur_fade_out", "sblur_fade_in", "sblur_fade_out" })
				blur.AddClip(clip, 0.3f);
			Add<CameraEffects>(camera);
			var canvasGo = StartScene.Canvas("GameCanvas");
			var background = Img("Background", canvasGo);
			var gradient = Obj("BackGradient", canvasGo);
			Add<GradientsController>(gradient);

			// Top menu: TopMenu/TopBar/Stats/TimerContainer/Time and TopMenu/MovesPanel/MovesGroup/MovesBox/Moves,
			// the parents GameManager walks up to from its labels.
			var top = Obj("TopMenu", canvasGo);
			var bar = Obj("TopBar", top);
			((RectTransform)bar.transform).sizeDelta = new Vector2(900, 200);
			var stats = Obj("Stats", bar);
			((RectTransform)stats.transform).sizeDelta = new Vector2(300, 200);
			var time = Label("Time", Obj("TimerContainer", stats));
			// Builds TopMenu/MovesPanel/MovesGroup/MovesBox in one nested call, with the Moves
			// label under MovesBox.
			var movesBox = Obj("MovesBox", Obj("MovesGroup", Obj("MovesPanel", top)));
			var moves = Label("Moves", movesBox);
			var levelNo = Label("LevelNumber", top);
			var best = Label("BestMoves", top);

			// The board: GameManager takes GameGrid from its own object.
			var field = Obj("GameField", canvasGo, false);
			var animation = Add<Animation>(field);
			foreach (var clip in FieldClips)
				animation.AddClip(clip, 0.5f);
			// The factory takes the three arrays filled by Prefabs.Register, so Register must have
			// run before this scene is built.
			var factory = Add<GridEventFactory>(Obj("GridEventFactory", field, false), ("effectsWithEventPrefabs", Prefabs.Effects),
				("effectorsPrefabs", Prefabs.Effectors), ("enemiesPrefabs", Prefabs.Enemies));
			var preview = Obj("GridPreview", field, false);
			Add<MeshFilter>(preview);
			Add<MeshRenderer>(preview);
			Add<GridPreview>(preview);
			var board = Obj("GameGrid", field, false);
			Add<GameGrid>(board);

			var bottom = Obj("BottomMenu", canvasGo);
			var left = Obj("LeftCloud", canvasGo);
			// Each cloud starts one full screen width off its own side.
			left.transform.localPosition = new Vector3(-Screen.width, 0, 0);
			var right = Obj("RightCloud", canvasGo);
			right.transform.localPosition = new Vector3(Screen.width, 0, 0);
			var tutorial = Obj("TutorialRoot", canvasGo);
			var finger = Obj("TutorialFinger", canvasGo);
			// GameManager is added only after every object it is handed exists, on the same object
			// as GameGrid.
			Add<GameManager>(board, ("movesCounter", moves), ("labelCenter", Popups.CenterMessage(canvasGo)),
				("labelTime", time), ("bottomMenuBlock", bottom), ("gameFieldRoot", field), ("tutorialRoot", tutorial),
				("tutorialFingerRoot", finger), ("faderImage", Img("Fader", canvasGo)),
				("LeftCloudBlock", left), ("RightCloudBlock", right), ("levelNo", levelNo), ("bestInfo", best),
				("gridEventFactory", factory), ("background", background), ("backGradient", gradient));

			// Bottom menu: pause and the four boosters.
			var menu = Add<IngameMenuView>(bottom);
			Btn("PauseButton", bottom, menu.OnPauseClick);
			// One button per booster type, named after it, for example "UndoBooster". Each has its
			// own Price label handed to its controller.
			foreach (var type in new[] { EBoosterType.Undo, EBoosterType.FrostX1, EBoosterType.Chameleon, EBoosterType.Demolisher })
			{
				var booster = Btn(type + "Booster", bottom).gameObject;
				Add<BoosterController>(booster, ("m_priceTextField", Label("Price", booster)), ("m_boosterType", type));
			}

			// The tutorial manager shares the tutorial and finger roots given to GameManager.
			Add<TutorialManager>(Obj("TutorialManager", canvasGo), ("tutorialRoot", tutorial), ("tutorialFingerRoot", finger));
			Add<DialogController>(Obj("Poseidon", canvasGo), ("isAi", true), ("charType", CharactersType.Poseidon));
			// The popup manager goes last, on the game canvas.
			Prefabs.ViewManager(canvasGo);
		}
	}
}
