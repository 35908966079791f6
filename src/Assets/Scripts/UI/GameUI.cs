/*
 * Drives the in-game and main-menu UI. Pages are CanvasGroups indexed by the Pages enum, faded in
 * and out by coroutines, and stacked so that Escape and the back buttons return to the previous
 * page. Update reads keyboard and mouse each frame and routes input to whichever modal page
 * uiState names; otherwise it opens the game menu, the exit prompt or the inventory. Option
 * widgets feed audio, screen and engine settings, and these are written to the settings file when
 * the last stacked page closes. The shared isFading flag blocks input and clicks during fades,
 * ClearAll resets the stack and hides every page, and a boss health bar is animated through shader
 * properties.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization.Settings;
using UnityEngine.Audio;

/// <summary>
/// This file is for handling menu and gameUI, not execute card UI
/// </summary>
public class GameUI : MonoBehaviour {
    /// <summary>
    /// Each value is cast to an int and used as an index into the pages array, so this enum's order
    /// must match the order of pages set in the inspector; as a page argument, None is only passed
    /// together with an explicit CanvasGroup.
    /// </summary>
    public enum Pages {
        None = -1,
        KillDisplay   = 0,    // 0 == KillDisplayPage
        QuitToMainMenuAsk,
        GameMenu,
        Option,
        Inventory,
        GameSaveSlot,
        ExitAsk,
        Dialog,
        ItemDisplay,
        EventDisplay,
        ExecuteDisplay,
        AllMask
    }

    public enum UITexts {
        None = -1,
        Skip = 0,
        Restart = 1,
    }

    /// <summary>
    /// When true, HandleInput ignores every key; button listeners do not check it.
    /// </summary>
    public bool disableUI = false;
    /// <summary>
    /// Set by SimpleFade for the length of a fade, and every button listener and HandleInput return
    /// early while it is set. One flag serves all concurrent fades, so the first fade to finish
    /// clears it.
    /// </summary>
    public bool isFading = false;

    [Space(20)]
    [SerializeField] private Engine engine;
    [SerializeField] private GameAudio audio;
    [SerializeField] private Saves saves;

    public AudioMixer masterMixer;

    [SerializeField] private RawImage bossHp;
    /// <summary>
    /// Material taken from bossHp in Awake; its _Alpha and _Percent properties, through the cached
    /// IDs below, drive the bar's fade and fill.
    /// </summary>
    private Material bossHpMat;
    public static int shpropAlpha = Shader.PropertyToID("_Alpha");
    public static int shpropPercent = Shader.PropertyToID("_Percent");

    [Space(10)]
    [SerializeField] private CanvasGroup pureBlackBG;
    [SerializeField] private CanvasGroup transparentBlackBG;

    [Space(10)]
    [SerializeField] private CanvasGroup[] pages;
    [SerializeField] private CanvasGroup[] texts;

    [Space(10)]
    public UI_InventoryPage inventoryPage;
    public UI_DialogPage dialogPage;
    public UI_PickupPage pickupPage;
    public UI_KillDisplayPage killDisplayPage;
    public UI_EventDisplayPage eventDisplayPage;

    [Space(10)]
    [SerializeField] private Button backBtn;
    [SerializeField] private Button optionBtn;
    [SerializeField] private Button quitToMenuBtn;
    [SerializeField] private Button quitToMenuYesBtn;
    [SerializeField] private Button quitToMenuNoBtn;
    [SerializeField] private Button exitYesBtn;
    [SerializeField] private Button exitNoBtn;

    [Space(10)]
    [Header("Game Settings")]
    [SerializeField] private Slider masterSlider;
    [SerializeField] private Slider sfxSlider;
    [SerializeField] private Slider musicSlider;
    [SerializeField] private Toggle fullScreenToggle;
    [SerializeField] private Toggle disableExecuteAnimationToggle;
    [SerializeField] private TMP_Dropdown resolutionDropdown;
    [SerializeField] private TMP_Dropdown languageDropdown;

    [Space(10)]
    [Header("Saves")]
    [SerializeField] private UI_SaveSlot[] saveSlots;

    /// <summary>
    /// onOpen is raised by every PushPage, including pages kept off the stack; onClose is raised
    /// when the UI returns to no page.
    /// </summary>
    public static System.Action onOpen;
    public static System.Action onClose;

    public static GameUI Instance { get; private set; }
    private MonsterBase displayBoss;

    /// <summary>
    /// uiState is the page that receives input, while pagesStack only holds pages pushed with
    /// pushStack true, so Dialog, ItemDisplay, KillDisplay and EventDisplay can be the state
    /// without being on the stack.
    /// </summary>
    public Pages uiState = Pages.None;
    private Stack<Pages> pagesStack = new Stack<Pages>();

    public bool usingMenu => uiState != Pages.None;

    private Resolution[] resolutions;

    private Dictionary<ValuableSO, UI_IconDisplay> valuableIconDictionary = new Dictionary<ValuableSO, UI_IconDisplay>();

    /// <summary>
    /// Lets R restart the scene from the kill display; ClearAll turns it off again.
    /// </summary>
    public bool canRestartGame;
    public bool newGameFlag;

    private void Awake() {
        // The last GameUI to wake becomes the singleton.
        Instance = this;

        // Entry 0 is the monitor's native size, shown as Default. The dropdown index is saved as a
        // ResolutionFlag and cast back to index this array in LoadSetting, so this array's order
        // must stay aligned with that enum.
        resolutions = new Resolution[]
        {
        new Resolution(){width = Display.main.systemWidth,height =Display.main.systemHeight},
        new Resolution(){width = 3840,height = 2160},
        new Resolution(){width = 2560,height = 1440},
        new Resolution(){width = 1920,height = 1080},
        new Resolution(){width = 1280,height = 720},
         };

        bossHpMat = bossHp.material;

        // The boss bar starts hidden until SetActiveBossHp shows it.
        bossHp.gameObject.SetActive(false);

        // Assigning widget values later (as LoadSetting does) fires the listeners added here, so
        // loaded settings reach audio, screen and locale through them.
        SetupButtons();
        SetupResolutionDropdown();
        SetupLanguageDropdown();
        SetupOptionPage();

        void SetupResolutionDropdown() {
            resolutionDropdown.ClearOptions();

            List<TMP_Dropdown.OptionData> dataList = new List<TMP_Dropdown.OptionData>();
            for (int i = 0; i < resolutions.Length; i++) {
                var res = resolutions[i];
                TMP_Dropdown.OptionData data = new TMP_Dropdown.OptionData();

                if (i == 0)
                    data.text = "Default";
                else
                    data.text = string.Format("{0} x {1}", res.width, res.height);

                dataList.Add(data);
            }

            resolutionDropdown.AddOptions(dataList);

            resolutionDropdown.onValueChanged.AddListener(delegate (int index) {
                Resolution res = resolutions[index];
                Screen.SetResolution(res.width, res.height, Screen.fullScreen);

                // The resolution is saved at once as the dropdown index; the other option values
                // are only saved when the last page is popped.
                saves.gameSetting.resolutionFlag = (ResolutionFlag)index;

                saves.WriteGameSettingToFile();
            });
        }

        void SetupOptionPage() {
            // Each slider fills its own position of SetVolume and passes -1 in the other two.
            masterSlider.onValueChanged.AddListener(delegate (float volume) {
                audio.SetVolume(volume, -1f, -1f);
            });

            sfxSlider.onValueChanged.AddListener(delegate (float volume) {
                audio.SetVolume(-1f, volume, -1f);
            });

            musicSlider.onValueChanged.AddListener(delegate (float volume) {
                audio.SetVolume(-1f, -1f, volume);
            });

            fullScreenToggle.onValueChanged.AddListener(delegate (bool value) {
                audio.Play("button");
                Screen.fullScreen = value;
            });

            // Written straight to the engine; saved to file later from the toggle state in
            // PopPage.
            disableExecuteAnimationToggle.onValueChanged.AddListener(delegate (bool value) {
                audio.Play("button");
                engine.disableExecuteAnimation = value;
            });
        }

        void SetupButtons() {
            // Every listener returns early while a fade runs, so clicks during a transition are
            // dropped.
            backBtn.onClick.AddListener(delegate {
                if (isFading)
                    return;

                audio.Play("button");
                PopPage();
            });

            optionBtn.onClick.AddListener(delegate {
                if (isFading)
                    return;

                audio.Play("button");
                PushPage(Pages.Option);
            });

            quitToMenuBtn.onClick.AddListener(delegate {
                if (isFading)
                    return;

                audio.Play("button");
                PushPage(Pages.QuitToMainMenuAsk);
            });

            quitToMenuYesBtn.onClick.AddListener(delegate {
                if (isFading)
                    return;

                audio.Play("button");
                // Stops the running page fades and the boss bar animation before ClearAll hides
                // every page, then loads the main menu, passing the scene being left.
                StopAllCoroutines();
                ClearAll();
                engine.ChangeScene(SceneIndex.MainMenu, engine.currentSceneIndex);
            });

            quitToMenuNoBtn.onClick.AddListener(delegate {
                if (isFading)
                    return;

                audio.Play("button");
                PopPage();
            });

            exitYesBtn.onClick.AddListener(delegate {
                if (isFading)
                    return;

                audio.Play("button");
                Application.Quit();
            });

            exitNoBtn.onClick.AddListener(delegate {
                if (isFading)
                    return;

                audio.Play("button");
                PopPage();
            });
        }

        void SetupLanguageDropdown() {
            languageDropdown.onValueChanged.AddListener(delegate (int index) {
                audio.Play("button");

                // The dropdown index serves both as a Language value and as an index into the
                // available locales, so the dropdown options, the Language enum and the locale
                // list must share one order.
                Language newLanguage = (Language)index;
                saves.gameSetting.language = newLanguage;
                Engine.language = newLanguage;

                LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[index];
            });
        }
    }

    private void Start() {
        // Every page starts hidden with an empty stack.
        ClearAll();
    }

    private void Update() {
        HandleInput();

        UpdateBossHp();
    }

    /// <summary>
    /// Checks run in a fixed order: global blocks first, then each modal page that takes all input
    /// and returns, then Escape for menus, then Tab for the inventory.
    /// </summary>
    private void HandleInput() {
        if (disableUI)
            return;

        if (isFading)
            return;

        if (engine.isSceneSwitching)
            return;

        // The dialog page gets left click and E only; neither Escape nor Tab is read while it is
        // up.
        if (uiState == Pages.Dialog) {
            dialogPage.HandleInput(Input.GetKeyDown(KeyCode.Mouse0), Input.GetKeyDown(KeyCode.E));
            return;
        }

        if (uiState == Pages.ItemDisplay) {
            // The item display closes only once the pickup page allows it, on click, E or Escape,
            // with a 0.75 second fade; the stored close callback runs after that fade ends.
            if (pickupPage.CanClose()) {
                if (Input.GetKeyDown(KeyCode.Mouse0) || Input.GetKeyDown(KeyCode.E) || Input.GetKeyDown(KeyCode.Escape)) {
                    SetActiveUIGroup(false, Pages.ItemDisplay, null, false, delegate {
                        uiState = Pages.None;
                        onClose?.Invoke();
                        pageCloseCallback?.Invoke();
                    }, duration: 0.75f);
                }
            }
            return;
        }

        if (uiState == Pages.KillDisplay) {
            killDisplayPage.UpdateVisual();
            killDisplayPage.HandleInput(Input.GetKeyDown(KeyCode.Escape), Input.GetKeyDown(KeyCode.R));

            // R restarts through ChangeScene with no target scene and a blackout, clearing the UI
            // during loading; the kill page also receives the R press.
            if (canRestartGame) {
                if (Input.GetKeyDown(KeyCode.R))
                    engine.ChangeScene(
                        SceneIndex.None, SceneIndex.None, 
                        blackOut: true, loadingCallback: ClearAll);
            }

            return;
        }

        if (uiState == Pages.EventDisplay) {
            eventDisplayPage.HandleInput(Input.GetKeyDown(KeyCode.Mouse0), Input.GetKeyDown(KeyCode.E));
            return;
        }

        bool eskip = Input.GetKeyDown(KeyCode.E);
        bool nextDialog = Input.GetKeyDown(KeyCode.Mouse0);
        bool goMenu = Input.GetKeyDown(KeyCode.Escape);

        if (uiState == Pages.Dialog) {
            dialogPage.HandleInput(true, false, false);
        } else if (uiState == Pages.Inventory) {
            inventoryPage.HandleInput(goMenu, eskip, nextDialog);
        } else if (uiState == Pages.ItemDisplay) {
            
        } else if (uiState != Pages.None) {
            // Any other open page closes one level on Escape.
            if (goMenu) {
                PopPage();
                audio.Play("button");
            }
        } else if (goMenu) {
            // With no page open, Escape opens the exit prompt in the main menu and the game menu
            // elsewhere.
            if (engine.currentSceneIndex == SceneIndex.MainMenu) {
                PushPage(Pages.ExitAsk);
            } else {
                PushPage(Pages.GameMenu);
            }
            
            audio.Play("button");
        }

        // Tab is checked after the Escape branch in the same frame. It closes the inventory if
        // that is open, is ignored while any other page is open, and otherwise opens the
        // inventory.
        if (Input.GetKeyDown(KeyCode.Tab)) {
            if (uiState == Pages.Inventory) {
                audio.Play("closeInventory");
                PopPage();
                uiState = Pages.None;
                return;
            }

            if (uiState != Pages.None)
                return;

            audio.Play("openInventory");
            PushPage(Pages.Inventory);
        }
    }

    /// <summary>
    /// When page is null it is looked up from index. With immdiately true no fade starts and the
    /// page's visibility is left as it is; only the closing bookkeeping below runs, and the
    /// callback, which is only invoked by the fade, never runs.
    /// </summary>
    public void SetActiveUIGroup(bool open, Pages index = Pages.None, CanvasGroup page = null, bool immdiately = false, System.Action callback = null, float duration = -1) {
        if (page == null)
            page = GetPage(index);

        if (!immdiately)
            StartCoroutine(SimpleFade(open, page, duration, callback));

        // Closing with an empty stack returns the UI to no page, unless the execute display holds
        // uiState. Closing the event display while the engine's newGameFlag is set starts the new
        // game.
        if (open == false) {
            if (pagesStack.Count == 0 && uiState != Pages.ExecuteDisplay) {
                uiState = Pages.None;
                onClose?.Invoke();
            }

            if (index == Pages.EventDisplay && engine.newGameFlag)
                engine.NewGame(true);
        }
    }

    /// <summary>
    /// A duration of -1 picks the default fade-in or fade-out time. Alpha follows t, which grows by
    /// deltaTime/duration per frame: at 0.5 s and 60 fps it grows by about 0.033, so the fade lasts
    /// about 30 frames. Opening first activates the page at alpha 0; closing turns interaction off
    /// at once and deactivates the page at the end.
    /// </summary>
    private IEnumerator SimpleFade(bool open, CanvasGroup page, float duration, System.Action callback) {
        if (duration == -1) {
            if (open)
                duration = Values.uiDefaultFadeInTime;
            else
                duration = Values.uiDefaultFadeOutTime;
        }

        isFading = true;

        if (!open)
            page.interactable = false;

        if (open) {
            page.gameObject.SetActive(true);
            page.alpha = 0;
        }

        float t = 0;
        while (t < 1) {
            t += Time.deltaTime / duration;
            t = Mathf.Clamp01(t);

            page.alpha = open ? t : (1 - t);
            yield return null;
        }

        if (!open)
            page.gameObject.SetActive(false);

        if (open)
            page.interactable = true;

        page.interactable = open;
        isFading = false;
        // The callback runs only after the fade has fully finished.
        callback?.Invoke();
    }

    /// <summary>
    /// Assigning widget values fires their listeners, so the volumes, fullscreen, the animation
    /// flag and the language are applied as well as shown. resolutionFlag must be a valid index
    /// into resolutions.
    /// </summary>
    public void LoadSetting(GameSetting gameSetting) {
        masterSlider.value = gameSetting.masterVolume;
        sfxSlider.value = gameSetting.sfxVolume;
        musicSlider.value = gameSetting.musicVolume;
        fullScreenToggle.isOn = gameSetting.fullscreen;
        disableExecuteAnimationToggle.isOn = gameSetting.disableExecuteAnimation;
        resolutionDropdown.value = (int)gameSetting.resolutionFlag;
        Screen.fullScreen = gameSetting.fullscreen;
        languageDropdown.value = (int)gameSetting.language;

        var resFlag = gameSetting.resolutionFlag;
        resolutionDropdown.value = (int)resFlag;
        Screen.SetResolution(
            resolutions[(int)resFlag].width,
            resolutions[(int)resFlag].height,
            gameSetting.fullscreen);
    }

    /// <summary>
    /// Slot i gets save i, so saveSlots must be at least as long as gameSaves; a null save marks an
    /// empty slot, which SelectSlot turns into a new game.
    /// </summary>
    public void LoadGameSaves(ref GameSave[] gameSaves) {
        for (int i = 0; i < gameSaves.Length; i++) {
            var save = gameSaves[i];
            saveSlots[i].Setup(audio, this, (SlotIndex)i, save);
        }
    }

    /// <summary>
    /// Null means the slot is empty: a new save is created at that slot through the ref and a fresh
    /// game starts. Otherwise the save becomes active and the game resumes from it.
    /// </summary>
    public void SelectSlot(SlotIndex slotIndex, ref GameSave save) {
        ClearAll();

        if (save == null) {
            print("new game save");
            saves.GetNewGameSaveAtSlot(slotIndex, ref save);
            engine.NewGame(false);
            return;
        } 

        saves.SetActiveSave(save);
        engine.StartPrevGame(save);
    }

    /// <summary>
    /// Fades the new page in, then fades out the page on top of the stack unless closeCurrentPage
    /// is false. The transparent background opens with the first stacked page when useTransparentBG
    /// is true. With asChild the page opens without taking uiState, so input keeps going to the
    /// page beneath.
    /// </summary>
    public void PushPage(Pages openIndex, bool useTransparentBG = true, bool pushStack = true, System.Action callback = null, float duration = -1, bool closeCurrentPage = true, bool asChild = false) {
        SetActiveUIGroup(true, openIndex, null, false, callback, duration);

        if (pagesStack.TryPeek(out Pages target) && closeCurrentPage) {
            SetActiveUIGroup(false, target);
        }

        onOpen?.Invoke();

        if (pushStack) {
            if (pagesStack.Count == 0 && useTransparentBG) {
                SetActiveUIGroup(true, Pages.None, transparentBlackBG);
            }

            pagesStack.Push(openIndex);
        }

        if (!asChild)
            uiState = openIndex;
    }

    /// <summary>
    /// Does nothing on an empty stack. Otherwise closes the top page and reopens the one below as
    /// the input page. When none is left, the UI returns to no page, option values are saved to
    /// file and the dim background fades out if it is mostly visible.
    /// </summary>
    public void PopPage() {
        if (pagesStack.Count == 0)
            return;

        Pages formerPage = pagesStack.Pop();
        SetActiveUIGroup(false, formerPage);

        if (pagesStack.TryPeek(out Pages target)) {
            SetActiveUIGroup(true, target);
            uiState = target;
        } else {
            uiState = Pages.None;
            onClose?.Invoke();

            UpdateGameSettingValues();

            if (transparentBlackBG.alpha > 0.5f)
                SetActiveUIGroup(false, Pages.None, transparentBlackBG);
        }

        void UpdateGameSettingValues() {
            saves.gameSetting.disableExecuteAnimation = disableExecuteAnimationToggle.isOn;
            saves.gameSetting.fullscreen = fullScreenToggle.isOn;
            saves.gameSetting.masterVolume = masterSlider.value;
            saves.gameSetting.sfxVolume = sfxSlider.value;
            saves.gameSetting.musicVolume = musicSlider.value;

            saves.WriteGameSettingToFile();
        }
    }

    public void ClearAll() {
        // Resets the state, the stack and the kill page, and hides every page at once without
        // fading; the last entry of pages is skipped.
        uiState = Pages.None;

        canRestartGame = false;

        pagesStack.Clear();
        killDisplayPage.Clear();

        for (int i = 0; i < pages.Length; i++) {
            if (i == pages.Length - 1) 
                continue;

            CanvasGroup page = pages[i];
            page.alpha = 0;
            page.gameObject.SetActive(false);
        }

        backBtn.gameObject.SetActive(false);
        pureBlackBG.gameObject.SetActive(false);
        transparentBlackBG.gameObject.SetActive(false);
    }

    /// <summary>
    /// Stores the boss whose HP UpdateBossHp mirrors; passing no monster stops those updates.
    /// Immediate mode sets alpha and visibility at once. Otherwise a coroutine fades the bar in
    /// over 1.5 s or out over 3 s and hides it at the end.
    /// </summary>
    public void SetActiveBossHp(bool active, MonsterBase monster = null, bool immdiately = false) {
        displayBoss = monster;

        if (immdiately) {
            float alpha = active ? 1 : 0;

            bossHpMat.SetFloat(shpropAlpha, alpha);
            bossHp.gameObject.SetActive(active);
            return;
        }
            
        StartCoroutine(Anim());
        IEnumerator Anim() {
            if (active) {
                bossHp.gameObject.SetActive(true);
            }

            float t = 0;
            float duration = active ? 1.5f : 3;
            while (t < 1) {
                t += Time.deltaTime / duration;
                t = Mathf.Clamp01(t);

                float alpha = active ? t : 1 - t;
                bossHpMat.SetFloat(shpropAlpha, alpha);
                yield return null;
            }

            if (!active) {
                bossHp.gameObject.SetActive(false);
            }
        }
    }

    public void UpdateBossHp() {
        if (displayBoss == null)
            return;

        // While a boss is set, its HP percent feeds the shader's _Percent fill every frame.
        float percent = displayBoss.GetHpPercent();
        bossHpMat.SetFloat(shpropPercent, percent);
    }

    public void EnableDoorCard(ValuableSO cardType) {
        
    }

    public void StartDialog(PlayerInteractive player, DialogTalker npc) {
        // Only the first player passed in is kept.
        if (playerInteractive == null) {
            playerInteractive = player;
        }

        dialogPage.Setup(player, npc);
        // Dialog is shown without the dim background and kept off the stack; the first sentence
        // starts once the fade-in ends.
        PushPage(Pages.Dialog, false, false, dialogPage.TryGoNextSentence);
    }

    /// <summary>
    /// Returns null for indices past the end of pages.
    /// </summary>
    private CanvasGroup GetPage(Pages pageIndex) {
        int index = (int)pageIndex;
        if (index >= pages.Length)
            return null;

        return pages[index];
    }

    private PlayerInteractive playerInteractive;
    private System.Action pageCloseCallback;

    public void CloseDialog() {
        // Fades the dialog out and returns input to no page once the fade ends.
        SetActiveUIGroup(false, Pages.Dialog, null, false, delegate {
            uiState = Pages.None;
        });
    }

    public void StartItemDisplayPage(Sprite sprite = null, ItemSO itemSO = null, bool useAudio = true, System.Action closeCallback = null) {
        // With no sprite, itemSO must be given and supplies the icon and localized text; a given
        // sprite is shown with no text.
        if (sprite == null) {
            pickupPage.Setup(itemSO.icon, engine.GetLocalizationText(itemSO));
        } else {
            pickupPage.Setup(sprite, "");
        }

        PushPage(Pages.ItemDisplay, false, false);

        // Stored for HandleInput to run after the player closes this page.
        pageCloseCallback = closeCallback;

        if (useAudio)
            audio.Play("itemDisplay");
    }

    public void StartKillDisplay(KillDisplayInfo displayInfo) {
        // Ignored while a kill display is already up, so setup runs once per display.
        if (uiState == Pages.KillDisplay)
            return;

        killDisplayPage.Setup(displayInfo);
        PushPage(Pages.KillDisplay, false, false);
        uiState = Pages.KillDisplay;
    }

    public void DoKillDisplay() {
        killDisplayPage.SetDisplayCardState();
    }

    public void StartEventDisplay(DialogSO dialog, IDialogHolder holder = null) {
        eventDisplayPage.Setup(dialog, holder);
        // Event text starts advancing after the fade-in finishes.
        PushPage(Pages.EventDisplay, false, false, delegate {
            eventDisplayPage.TryGoNextSentence();
        });
    }

    public void Load(PlayerSave playerSave) {
        print("inventory load save");
        inventoryPage.LoadSave(playerSave);
    }

    public void DoorCardDisplay(DoorType type) {
        inventoryPage.DoorCardDisplay(type);
    }

    public void GetItem(ItemSO itemSO) {
        // Items not flagged for the inventory are not added.
        if (itemSO.showInInventory) {
            inventoryPage.GetItem(itemSO);
        }
    }
}
