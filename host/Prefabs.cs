// The prefabs that the scripts instantiate or load, built as the Unity editor would have saved them (blank art).
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using static Host.Ui;

namespace Host
{
	/// <summary>
	/// Prefabs builds every object the scripts instantiate, once per Register call, and keeps them
	/// in static fields. The scene builders read those fields, so Register must run before any
	/// scene is built.
	/// </summary>
	public static class Prefabs
	{
		/// <summary>
		/// Block i holds levels 6i+1 to 6i+6: block 2 holds 13 to 18.
		/// </summary>
		public const int LevelsPerBlock = 6;
		/// <summary>
		/// Each block is 3000 units high, and its six buttons are spaced 500 apart.
		/// </summary>
		public const int BlockHeight = 3000;

		/// <summary>
		/// Null until Register has run.
		/// </summary>
		public static GameObject Chip, LoadingBar, PopupLoadingBar, RankingItem, UserItem;
		public static List<GameObject> MapBlocks, Avatars;
		public static GameObject[] Enemies, Effectors, Effects;
		public static UIScreensList Screens;

		public static void Register()
		{
			// Every prefab is built inside one AssetScope, which is disposed when the block ends.
			using (HostRuntime.AssetScope())
			{
				Chip = MakeChip();
				// The chip is the only prefab registered by name with the runtime; the others live
				// only in these fields.
				HostRuntime.RegisterPrefab("DefaultChip", Chip);
				MapBlocks = new List<GameObject>();
				// Three blocks, so the map holds levels 1 to 18.
				for (int i = 0; i < 3; i++)
					MapBlocks.Add(MakeMapBlock(i));
				Avatars = new List<GameObject>
				{
					Avatar<BalloonHeroAnimationController>("BalloonHero"), Avatar<AirBallAnimationController>("AirBallHero"),
					Avatar<RocketHeroAnimationController>("RocketHero"), Avatar<UmbrellaManAnimationController>("UmbrellaHero"),
					Avatar<DiverAnimation>("DiverHero")
				};
				// Eleven obstacles. Wolf, Fox and Raccoon get the hide and show parts, and Whale
				// gets a mask.
				Enemies = new[]
				{
					Enemy("Fish"), Enemy("Jellyfish"), Enemy("Whale", whale: true), Enemy("Wolf", hidden: true), Enemy("Fox", hidden: true),
					Enemy("Mushroom"), Enemy("Star"), Enemy("UFO"), Enemy("SeaHorse"), Enemy("Raccoon", hidden: true), Enemy("Bat")
				};
				Effectors = new[] { Enemy("FrozenRoad"), Enemy("Volcano"), Enemy("Meteorite"), Enemy("Spider") };
				// The frozen effect is a bare object; the other four are line effects.
				Effects = new[] { Obj("FrozenEffect", (Transform)null, false), LineEffect("VolcanoEffect"), LineEffect("MeteoriteEffect"),
					LineEffect("SpiderEffect"), LineEffect("WhaleFountain") };
				LoadingBar = MakeLoadingBar<LoadingBarView>("LoadingBar");
				PopupLoadingBar = MakeLoadingBar<LoadingBarViewPopups>("PopupLoadingBar");
				RankingItem = MakeRankingItem();
				UserItem = MakeUserItem();
				// The popups are built last, into the list that ViewManager hands to every scene.
				Screens = Popups.MakeAll();
			}
		}

		static GameObject MakeChip()
		{
			var chip = Obj("DefaultChip", (Transform)null, false);
			var main = Obj("main", chip, false);
			Add<tk2dSprite>(main);
			Add<MeshRenderer>(main);
			var onBase = Obj("mainOnBase", chip, false);
			var extra = Obj("additional", chip, false);
			Add<tk2dSprite>(extra);
			Add<MeshRenderer>(extra);
			var aura = Obj("aura", chip, false);
			Add<tk2dSprite>(aura);
			var anim = Obj("anim", chip, false);
			// The chip's tween has the id "start_move" and lasts 0.5 s.
			Add<DOTweenAnimation>(anim, ("id", "start_move"), ("duration", 0.5f));
			var mask = Obj("mask", chip, false);
			// The mask gets an empty mesh so its renderer has one.
			Add<MeshFilter>(mask).mesh = new Mesh();
			Add<MeshRenderer>(mask);
			Add<CircleCollider2D>(chip).radius = 0.5f;
			// Single sprites and the tween object are wrapped in one-element arrays.
			Add<ChipController>(chip, ("mainSprite", main), ("mainOnBaseSprite", onBase), ("animationControllers", new[] { anim }),
				("additionalSprites", new[] { extra.GetComponent<tk2dSprite>() }), ("auraSprites", new[] { aura.GetComponent<tk2dSprite>() }),
				("mask", mask));
			return chip;
		}

		/// <summary>An obstacle: a sprite with the click controller and its aura, and the parts its script asks for.</summary>
		static GameObject Enemy(string name, bool hidden = false, bool whale = false)
		{
			var go = Obj(name, (Transform)null, false);
			Add<tk2dSprite>(go);
			Add<MeshRenderer>(go);
			Add<BoxCollider2D>(go);
			var aura = Obj("aura", go, false);
			// The aura's sprite is handed over as the active aura.
			Add<GridEventController>(go, ("activeAura", Add<tk2dSprite>(aura)));
			if (hidden)
			{
				var enemy = Obj("enemy", go, false);
				// Two tweens sit on the same child and are told apart by id.
				var hide = enemy.AddComponent<DOTweenAnimation>();
				var show = enemy.AddComponent<DOTweenAnimation>();
				var controller = Add<HiddenEnemyController>(go, ("enemy", enemy), ("hole", Obj("hole", go, false)),
					("hands", new[] { Obj("hand1", go, false), Obj("hand2", go, false) }));
				// The hide tween scales to 0 and the show tween back to 1, each over 0.25 s
				// without autoplay. Each calls the controller's matching method when done. The
				// cast on the first delegate fixes the tuple's element type.
				foreach (var (anim, id, scale, done) in new[] { (hide, "Enemy_Hide", 0f, (UnityEngine.Events.UnityAction)controller.DoAfterHide),
					(show, "Enemy_Show", 1f, controller.DoAfterShow) })
				{
					Set(anim, "id", id);
					Set(anim, "animationType", DOTweenAnimation.AnimationType.Scale);
					Set(anim, "endValueV3", new Vector3(scale, scale, 1f));
					Set(anim, "duration", 0.25f);
					Set(anim, "autoPlay", false);
					anim.onComplete.AddListener(done);
				}
			}
			if (whale)
				Add<WhaleMaskController>(go, ("mask", Add<tk2dUIMask>(Obj("mask", go, false))));
			return go;
		}

		static GameObject LineEffect(string name)
		{
			var go = Obj(name, (Transform)null, false);
			var root = Obj("mainEffectRoot", go, false);
			Add<LineAnimationController>(go, ("mainEffectRoot", root), ("mainEffect", Obj("mainEffect", root, false)),
				("lineEffectDummy", Obj("lineEffectDummy", go, false)), ("movementDuration", 0.1f));
			return go;
		}

		static GameObject MakeMapBlock(int index)
		{
			var block = Obj("MapBlock" + index, (Transform)null);
			var rect = (RectTransform)block.transform;
			// The block keeps its parent's width and is BlockHeight tall, growing up from its
			// bottom edge.
			rect.sizeDelta = new Vector2(0, BlockHeight);
			rect.pivot = new Vector2(0.5f, 0f);
			var inactive = new Color(0.5f, 0.5f, 0.5f, 1f);
			var buttons = new List<LevelButtonUI>();
			for (int i = 0; i < LevelsPerBlock; i++)
			{
				// Block 1, slot 2 gives level 1×6+2+1 = 9.
				int level = index * LevelsPerBlock + i + 1;
				var button = Btn("Level" + level, block);
				button.gameObject.tag = "LevelButton";
				// Each button sits in the middle of its own 500-unit slot: y = 250, 750, ... up to
				// 2750.
				button.transform.localPosition = new Vector3(0, (i + 0.5f) * BlockHeight / LevelsPerBlock, 0);
				var starsBack = new Image[3];
				var starsActive = new Image[3];
				for (int s = 0; s < 3; s++)
				{
					// Each active star is nested in its back star, and both start inactive.
					starsBack[s] = Img("StarBack" + s, button.gameObject);
					starsBack[s].gameObject.SetActive(false);
					starsActive[s] = Img("Star" + s, starsBack[s].gameObject);
					starsActive[s].gameObject.SetActive(false);
				}
				// Locked is the look the prefab is saved with: the script only colours unlocked and passed buttons.
				var number = Label("Number", button.gameObject);
				var ring = Img("Ring", button.gameObject);
				number.color = ring.color = inactive;
				var ui = Add<LevelButtonUI>(button.gameObject, ("lblLevelNum", number),
					("bgRing", ring), ("starsBack", starsBack), ("starsActive", starsActive),
					("activeColor", new Color(1f, 0.8f, 0.2f, 1f)), ("passedColor", new Color(0.3f, 0.8f, 0.3f, 1f)),
					("passedNumberColor", Color.white), ("inactiveColor", inactive));
				button.onClick.AddListener(ui.OnLevelButtonClick);
				buttons.Add(ui);
			}
			// levelIdOffet is index×6. The colours shift with the index: upUIColor's blue is 1,
			// 0.8 and 0.6 for blocks 0 to 2.
			Add<MapBlock>(block, ("blockIndex", index), ("levelIdOffet", index * LevelsPerBlock), ("levelButtons", buttons),
				("upUIColor", new Color(0.4f, 0.7f, 1f - 0.2f * index, 1f)), ("downUIColor", new Color(0.2f, 0.5f, 0.9f - 0.2f * index, 1f)),
				("bgInGameBeginColor", new Color(0.1f, 0.3f + 0.1f * index, 0.6f, 1f)),
				("bgColorScheme", new[] { new Color(0.1f, 0.3f, 0.6f, 1f), new Color(0.2f, 0.5f, 0.8f, 1f) }));
			return block;
		}

		static GameObject Avatar<T>(string name) where T : Component
		{
			var go = Obj(name, (Transform)null);
			Add<T>(go);
			// Each avatar carries its own animation script and a Body child with the body
			// controller.
			Add<HeroBodyController>(Obj("Body", go));
			return go;
		}

		static GameObject MakeLoadingBar<T>(string name) where T : LoadingBarView
		{
			var go = Obj(name, (Transform)null);
			var indicators = new Image[3];
			for (int i = 0; i < 3; i++)
				indicators[i] = Img("Indicator" + i, go);
			// The Animator is added and handed to the view in the same call.
			var bar = Add<T>(go, ("m_Indicators", indicators), ("m_Animator", Add<Animator>(go)));
			// Only the popup variant gets a percent label.
			if (bar is LoadingBarViewPopups)
				Set(bar, "m_PercentsLabel", Label("Percents", go));
			return go;
		}

		static GameObject MakeRankingItem()
		{
			var go = Obj("RankingItem", (Transform)null);
			Label("rank", go);
			Label("name", go);
			Label("score", go);
			Add<RawImage>(Obj("ico", go));
			return go;
		}

		static GameObject MakeUserItem()
		{
			var go = Obj("UserItem", (Transform)null, false);
			Add<UILabel>(Obj("name", go, false));
			Add<UILabel>(Obj("score", go, false));
			Add<UITexture>(Obj("icon", go, false));
			return go;
		}

		/// <summary>The popup manager of a scene, with every screen of UIScreensList.</summary>
		public static UIViewManager ViewManager(GameObject canvas)
		{
			var go = Obj("UIViewManager", canvas);
			((RectTransform)go.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
			// Every scene's manager gets the same Screens list and popup loading bar prefab.
			return Add<UIViewManager>(go, ("m_AvailScreens", Screens), ("loadBarPrefab", PopupLoadingBar));
		}

		public static void BriefingTutorial(GameObject go)
		{
			var enemies = new List<EnemyType>();
			// Every EnemyType except Unknown.
			foreach (EnemyType t in System.Enum.GetValues(typeof(EnemyType)))
				if (t != EnemyType.Unknown)
					enemies.Add(t);
			var effectors = new List<MapLineEffectors> { MapLineEffectors.FrozenRoad, MapLineEffectors.Volcano, MapLineEffectors.Meteorite, MapLineEffectors.Spider };
			var boosters = new List<EBoosterType> { EBoosterType.Undo, EBoosterType.FrostX1, EBoosterType.Chameleon, EBoosterType.Demolisher };
			// Each category gets four parallel lists of equal length and the same order: types,
			// sprites, sizes and terms.
			Add<BriefingTutorialManager>(go,
				("enemiesTypes", enemies), ("enemiesSprites", Sprites(enemies)), ("enemiesSize", Sizes(enemies.Count)), ("enemiesDescrition", Terms("TUTORIAL_ENEMY_", enemies)),
				("effectorsTypes", effectors), ("effectorsSprites", Sprites(effectors)), ("effectorsSize", Sizes(effectors.Count)), ("effectorsDescrition", Terms("TUTORIAL_EFFECTOR_", effectors)),
				("boostersTypes", boosters), ("boostersSprites", Sprites(boosters)), ("boostersSize", Sizes(boosters.Count)), ("boostersDescrition", Terms("TUTORIAL_BOOSTER_", boosters)));
		}

		/// <summary>
		/// Each sprite is a blank named after its type.
		/// </summary>
		static List<Sprite> Sprites<T>(List<T> types) => types.ConvertAll(t => Blank(t.ToString()));
		/// <summary>
		/// Every entry is 200×200×1.
		/// </summary>
		static List<Vector3> Sizes(int count) => new List<Vector3>(System.Linq.Enumerable.Repeat(new Vector3(200, 200, 1), count));
		/// <summary>
		/// Each key is the prefix plus the upper-cased type name: FrozenRoad gives
		/// "TUTORIAL_EFFECTOR_FROZENROAD".
		/// </summary>
		static List<string> Terms<T>(string prefix, List<T> types) => types.ConvertAll(t => prefix + t.ToString().ToUpperInvariant());

		/// <summary>The legacy NGUI debug console: a log page, opened with the D key.</summary>
		public static void DebugTools()
		{
			var go = Obj("DebugTools", (Transform)null, false);
			var root = Obj("DebugUIRoot", go, false);
			var logger = Obj("LoggerPage", root, false);
			Add<UILabel>(Obj("log_msg", Obj("logPanel", logger, false), false));
			var page = Obj("LoggerButton", root, false);
			Add<DebugPageButton>(page, ("openPage", "Logger"));
			var toStart = Obj("GoToStartButton", root, false);
			// The button's click runs GoToStart on a DebugSceneLoad on the same object.
			Add<ClickHandler>(toStart).onClick = Add<DebugSceneLoad>(toStart).GoToStart;
			Add<BtnTestShare>(Obj("TestShareButton", root, false));
			Add<BtnResetProgress>(Obj("ResetProgressButton", root, false));
			Add<BtnAllProgress>(Obj("AllProgressButton", root, false));
			var test = Obj("TestScript", root, false);
			Add<ClickHandler>(test).onClick = Add<TestScript>(test).DoPrintSomething;
			Add<GamesGenerator>(Obj("GamesGenerator", root, false));
			// The tools are created with dontDestroy and routeSystemLogs on, and the logger as
			// their only page.
			var tools = Add<DebugTools>(go, ("dontDestroy", true), ("routeSystemLogs", true), ("pages", new[] { logger }));
			// The close button is wired after the tools exist, since it needs their btnClose.
			Add<ClickHandler>(Obj("DebugCloseButton", root, false)).onClick = tools.btnClose;
		}
	}
}
