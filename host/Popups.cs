// The popups of UIScreensList, one prefab per ScreenType, and the panels that stay across scenes.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Host.Ui;

namespace Host
{
	/// <summary>
	/// Popups builds each popup as a parentless root with its view script wired to labels and
	/// buttons, plus one canvas of panels shared across scenes.
	/// </summary>
	public static class Popups
	{
		/// <summary>
		/// Commands.BehindPopup checks for this name: anything under a canvas with this name is
		/// never treated as covered.
		/// </summary>
		public const string PanelsCanvas = "PanelsCanvas";

		/// <summary>
		/// Ten popups go into one UIScreensList; Prefabs.ViewManager hands this one asset to every
		/// scene's popup manager.
		/// </summary>
		public static UIScreensList MakeAll()
		{
			var list = ScriptableObject.CreateInstance<UIScreensList>();
			// The private list field is set by its exact declared name, including its spelling.
			Set(list, "m_AvaliableScreens", new List<GameObject>
			{
				Briefing(), Confirm(), Debriefing(), Fail(), NoLives(), Pause(), Settings(), Shop(), NewBooster(), BonusCarrot()
			});
			return list;
		}

		/// <summary>
		/// The null parent leaves the popup at the root. The out view lets each builder wire fields
		/// and click handlers to the same script.
		/// </summary>
		static GameObject Popup<T>(string name, out T view) where T : BasePopupView
		{
			var go = Obj(name, (Transform)null);
			view = Add<T>(go);
			return go;
		}

		static GameObject Briefing()
		{
			var go = Popup<BriefingScreenView>("BriefingPopup", out var view);
			var buttons = Obj("Buttons", go);
			var tutorialRoot = Img("TutorialRoot", go).gameObject;
			var scoreRoot = Obj("ScoreRoot", go);
			var preview = Obj("PreviewFull", go);
			Set(view, "m_Preview", Add<GridPreviewImage>(Obj("Preview", preview)));
			// A label's third argument is its starting text, here a pattern with {0}.
			Set(view, "m_MovesLabel", Label("Moves", go, "Moves: {0}"));
			Set(view, "m_TitleLabel", Label("Title", go, "Level {0}"));
			Set(view, "m_ScoreLabel", Label("BestScore", scoreRoot));
			// The play button is stored as its RectTransform, not as the Button.
			Set(view, "m_PlayButton", (RectTransform)Btn("PlayButton", buttons, view.DoStartLevel).transform);
			Btn("MainMenuButton", buttons, view.DoMainMenu);
			Btn("CloseButton", go, view.Close);
			Set(view, "m_ButtonsContainer", (RectTransform)buttons.transform);
			Set(view, "m_TutorialPreview", Obj("TutorialPreview", tutorialRoot));
			Set(view, "m_TutorialObject", Img("TutorialObject", tutorialRoot).gameObject);
			Set(view, "m_TutorialRoot", tutorialRoot);
			Set(view, "m_TutorialText", Label("TutorialText", tutorialRoot));
			Set(view, "m_ScoreRoot", scoreRoot);
			Set(view, "m_PreviewFull", preview);
			return go;
		}

		static GameObject Confirm()
		{
			var go = Popup<ConfirmPopupView>("ConfirmPopup", out var view);
			Set(view, "m_MessageLabel", Label("Message", go));
			Btn("OkButton", go, view.DoConfirm);
			Set(view, "m_CancelButton", Btn("CancelButton", go, view.DoCancel));
			Set(view, "icon", Img("Icon", go));
			return go;
		}

		static GameObject Debriefing()
		{
			var go = Popup<DebriefingPopupView>("DebriefingPopup", out var view);
			var stars = Obj("Stars", go);
			// Three star images go under Stars, which gets StarsDisplay further down.
			for (int i = 0; i < 3; i++)
				Img("Star" + i, stars);
			Set(view, "m_CarrotsPanel", Obj("CarrotsPanel", go));
			Set(view, "m_ScoreLabel", Label("Score", go));
			Set(view, "m_LevelLabel", Label("Level", go, "Level {0}"));
			Set(view, "m_MovesSinceStartLabel", Label("Moves", go));
			Set(view, "m_BonusCarrotLabel", Label("BonusCarrot", go));
			Set(view, "m_ButtonNext", Btn("NextButton", go, view.DoNextLevel));
			Set(view, "m_ButtonRestart", Btn("RestartButton", go, view.DoRestart));
			Btn("MainMenuButton", go, view.DoMainMenu);
			var particles = Obj("VolcanoParticles", go);
			// The particles start inactive.
			particles.SetActive(false);
			Set(view, "m_VolcanoParticles", Add<ParticleSystem>(particles));
			Set(view, "starsDisplay", Add<StarsDisplay>(stars));
			var rateUs = Obj("RateUs", go);
			// The rate-us part has its own script; its two buttons call that script, not the popup
			// view.
			var rate = Add<RateUsPopUp>(rateUs);
			Label("RateUsMessage", rateUs, "Do you like the game? Rate it!");
			Btn("RateButton", rateUs, rate.DoRate);
			Btn("LaterButton", rateUs, rate.DoLater);
			return go;
		}

		static GameObject Fail()
		{
			var go = Popup<FailPopupView>("FailPopup", out var view);
			var restart = Btn("RestartButton", go, view.DoRestart);
			// Each restart button has its own tag, so a tag lookup can tell the fail popup's
			// button from the pause popup's.
			restart.gameObject.tag = "FailPopup_RestartButton";
			Set(view, "m_RestartObj", restart.gameObject);
			Set(view, "m_LevelLabel", Label("Level", go, "Level {0}"));
			Set(view, "m_MessageText", Label("Message", go, "Out of moves! Five more moves for a video?"));
			// The view keeps the ad button's GameObject, not the PPButton.
			Set(view, "m_WatchAdsObj", PPBtn("WatchAdButton", go, view.DoBuySomeMoves).gameObject);
			Btn("MainMenuButton", go, view.DoMainMenu);
			return go;
		}

		static GameObject NoLives()
		{
			var go = Popup<NoLivesView>("NoLivesPopup", out var view);
			Set(view, "timeLeftText", Label("TimeLeft", go));
			Set(view, "adsButton", PPBtn("WatchAdButton", go, view.WatchAdForLife));
			Btn("ShopButton", go, view.DoShop);
			Btn("CloseButton", go, view.Close);
			return go;
		}

		static GameObject Pause()
		{
			var go = Popup<PausePopupView>("PausePopup", out var view);
			var restart = Btn("RestartButton", go, view.DoRestart);
			restart.gameObject.tag = "PausePopup_RestartButton";
			Set(view, "m_RestartBtn", restart);
			// The restart button's own Image and a "Restart" label are handed over with a mid-grey
			// inactive colour.
			Set(view, "m_RestartImage", restart.GetComponent<Image>());
			Set(view, "m_RestartText", Label("RestartText", restart.gameObject, "Restart"));
			Set(view, "m_InactiveColor", new Color(0.5f, 0.5f, 0.5f, 1f));
			Btn("ContinueButton", go, view.DoContinue);
			Btn("SettingsButton", go, view.DoSettings);
			Btn("ShopButton", go, view.DoShop);
			Btn("MainMenuButton", go, view.DoMainMenu);
			return go;
		}

		static GameObject Settings()
		{
			var go = Popup<SettingsPopupView>("SettingsPopup", out var view);
			var music = Btn("MusicButton", go, view.DoToggleMusic);
			var sound = Btn("SoundButton", go, view.DoToggleSound);
			Set(view, "m_MusicOffMark", Obj("MusicOff", music.gameObject));
			Set(view, "m_SoundOffMark", Obj("SoundOff", sound.gameObject));
			Btn("CloseButton", go, view.Close);
			foreach (var language in new[] { "English", "Russian" })
				Add<I2.Loc.SetLanguage>(Obj(language + "Button", go), ("_Language", language));
			var dropdown = Obj("LanguageDropdown", go);
			Add<Dropdown>(dropdown);
			Add<I2.Loc.SetLanguageDropdown>(dropdown);
			return go;
		}

		static GameObject Shop()
		{
			var go = Popup<ShopPopupView>("ShopPopup", out var view);
			// Five products. Each gets a button named "Buy_" plus the enum name, for example
			// "Buy_no_ads", and a price label localised by the same id.
			foreach (var item in new[] { PurchaseItem.carrot005, PurchaseItem.carrot025, PurchaseItem.carrot050, PurchaseItem.lives_unlim_24, PurchaseItem.no_ads })
			{
				string id = item.ToString();
				var button = Btn("Buy_" + id, go);
				// The ProductButton is added and its Buy registered as the click listener in one
				// expression.
				button.onClick.AddListener(Add<ProductButton>(button.gameObject, ("shop", view), ("productId", id)).Buy);
				Add<LocalizePrice>(Label("Price", button.gameObject).gameObject, ("productID", id));
			}
			Btn("RestoreButton", go, view.DoRestorePurchases);
			Btn("CloseButton", go, view.Close);
			return go;
		}

		static GameObject NewBooster()
		{
			var go = Popup<NewBoosterPopupView>("NewBoosterPopup", out var view);
			Set(view, "m_BoosterImage", Img("Booster", go));
			Set(view, "m_DescriptionText", Label("Description", go));
			Btn("PlayButton", go, view.DoPlay);
			Btn("CloseButton", go, view.Close);
			return go;
		}

		static GameObject BonusCarrot()
		{
			var go = Popup<BonusCarrotPopupView>("BonusCarrotPopup", out var view);
			Set(view, "m_ScoreLabel", Label("Score", go));
			Btn("TakeButton", go, view.DoTake);
			return go;
		}

		public static PPButton PPBtn(string name, GameObject parent, UnityEngine.Events.UnityAction onClick)
		{
			// PPButton builds on an ordinary button: it adds a Caption label and a Promoted marker
			// child and returns the PPButton component.
			var button = Btn(name, parent, onClick);
			return Add<PPButton>(button.gameObject, ("m_Caption", Label("Caption", button.gameObject)),
				("m_PromotedMark", Obj("Promoted", button.gameObject)));
		}

		public static CenterMessage CenterMessage(GameObject parent)
		{
			var go = Obj("CenterMessage", parent);
			// The message's Text child exists before CenterMessage is added.
			Label("Text", go);
			return Add<CenterMessage>(go);
		}

		/// <summary>The stats panel, the detailed lives panel and the no-internet view: one canvas kept across scenes.</summary>
		public static void PersistentPanels()
		{
			// The canvas name is the constant that BehindPopup looks for.
			var canvasGo = StartScene.Canvas(PanelsCanvas);
			var stats = Obj("StatsPanel", canvasGo);
			var carrot = Obj("FlyingCarrot", stats);
			// The flying carrot starts hidden.
			carrot.SetActive(false);
			var statsView = Add<StatsPanelView>(stats, ("m_LivesLabel", Label("Lives", stats)), ("m_CarrotsLabel", Label("Carrots", stats)),
				("m_ScoreLabel", Label("Score", stats)), ("m_FlyingCarrot", carrot));
			Btn("LivesButton", stats, statsView.OnLivesClick);

			var noInternet = Obj("NoInternet", canvasGo);
			var noInternetView = Add<NoInternetConnectionView>(noInternet);
			Label("Message", noInternet, "No internet connection");
			Btn("NoInternetOkButton", noInternet, noInternetView.ForceHide);

			var panel = Obj("DetailedLifePanel", canvasGo);
			var content = Obj("Content", panel);
			var background = Obj("LivesBackground", content);
			var hearts = Obj("Hearts", content);
			// One heart image for each of the maximum constant lives.
			for (int i = 0; i < Constants.kMaximumConstantLivesCount; i++)
				Img("Heart" + i, hearts);
			var unlim = Obj("UnlimitedLives", content);
			var normal = Obj("DefaultLives", content);
			var buttons = Obj("LivesButtons", content);
			var catcher = Obj("ClickCatcher", panel);
			// The click catcher starts inactive.
			catcher.SetActive(false);
			// The panel gets a two-step animation. It first goes to (0, -600) at alpha 0 over 0.2
			// s, then back to the origin at alpha 1 over 0.2 s, 0.4 s in all.
			var view = Add<DetailedLifePanelView>(panel, ("background", background), ("timeForNewLifeText", Label("NewLifeTime", normal)),
				("timeForUnlimLifeText", Label("UnlimitedText", unlim)), ("timeForUnlimLifeTimeText", Label("UnlimitedTime", unlim)),
				("unlimLifeRoot", unlim), ("defaultLifeRoot", normal), ("buttonsRoot", buttons),
				("heartsController", Add<BaseImageDisplayController>(hearts)), ("heartIcon", Blank("heart")),
				("cGroup", Add<CanvasGroup>(content)), ("content", (RectTransform)content.transform), ("clickCatcher", catcher),
				("canvas", canvasGo.GetComponent<Canvas>()), ("animationConfig", new AnimationConfig
				{
					animationSteps = new[]
					{
						new AnimationStep { targetLocalPosition = new Vector2(0, -600), alpha = 0f, duration = 0.2f },
						new AnimationStep { targetLocalPosition = Vector2.zero, alpha = 1f, duration = 0.2f }
					}
				}));
			Set(view, "getForFreeBtn", PPBtn("FreeLifeButton", buttons, view.OnGetForFreeBtnClick));
			Set(view, "purchaseUnlimLifesBtn", PPBtn("UnlimitedLivesButton", buttons, view.OnPurchaseUnlimLifesBtnClick));
			// The vertical layout stacks the free-life and unlimited-lives buttons.
			Add<VerticalLayoutGroup>(buttons);

			// The popup loading bar that RemoteLevelsConfig reports download percents on.
			var bar = Object.Instantiate(Prefabs.PopupLoadingBar, canvasGo.transform);
			bar.name = "LoadingBarPopup";
		}
	}
}
