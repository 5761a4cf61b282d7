/*
 * Runs the in-mission tactical HUD for a four-soldier squad and turns every overlay button press
 * into a game action. Unity calls Awake to register the static tacOverlay handle and pick a screen
 * layout, Start to seed each soldier's choices and door markers, and LateUpdate each frame to
 * refresh the breach button, the defibrillator icons and the tutorial pulse. ButtonPressed is the
 * single dispatcher: it reads the GameManager state, the focused soldier and the two popup flags,
 * then starts a GameManager choosing mode, edits door assignments or changes scene. The sidebar
 * and its move, tactic and inventory sub-menus animate through chained iTween callbacks, each of
 * which starts the next step, and they share the moveOptionsOut, tacticOptionsOut, invOptionsOut,
 * choicesSlidOut and slidingAllIn flags. Per-soldier selections live in soldierCurrMoves,
 * soldierCurrTactic and soldierCurrInv, indexed by currentMan, and the icon updaters read them
 * back.
 */
using UnityEngine;
using System.Collections.Generic;

public class NGUI_TacOverlay : MonoBehaviour
{
    /// <summary>
    /// Root of the one-button message box. makePopUp activates it and sets isGenericPopupUp, and
    /// only the OkButton branch of ButtonPressed deactivates it again.
    /// </summary>
    public GameObject genericPopUpStuff;
    public TextMesh genericPopUpTitle;
    public TextMesh genericPopUpDescription;
    public UISprite whiteFlash;
    public UISprite garnotixLogo;
    public GameObject timeRemainingStuff;
    /// <summary>
    /// The three TextMesh digit fields and two colon meshes make one clock display, and the
    /// UILabels below make a second. setTimeRemainingText writes the same two-digit strings to
    /// both, while makeTimeRemainingRed turns the meshes red with rich-text tags and the labels red
    /// through their color property.
    /// </summary>
    public TextMesh txtTimeRemainingSeconds;
    public TextMesh txtTimeRemainingMinutes;
    public TextMesh txtTimeRemainingMillisecs;
    public TextMesh txtTimeRemainingColon1;
    public TextMesh txtTimeRemainingColon2;
    public UILabel TimeSeconds;
    public UILabel TimeMinutes;
    public UILabel TimeCentisecs;
    public UILabel colon1;
    public UILabel colon2;

    /// <summary>
    /// Replay controls. ReplayButton and ReplayRecordButton both start GameManager's instant replay
    /// and differ only in the recordReplay value set first; ReplayUpload hands the last recording
    /// to Everyplay for playback.
    /// </summary>
    public GameObject replayButton;
    public GameObject replayButtonRec;
    public GameObject replayUpload;
    /// <summary>
    /// Written by ButtonPressed just before each instant replay starts: false for the plain replay
    /// button, true for the record variant.
    /// </summary>
    public bool recordReplay = false;
    [System.NonSerialized]
    public GameManager gameManager;
    /// <summary>
    /// Both counters are filled once in Start, silver from PlayerValues and stars from a total
    /// recomputed from the mission data.
    /// </summary>
    public TextMesh amountSilverText;
    public TextMesh amountStarsText;
    /// <summary>
    /// Background variants swapped in Awake. nylon is the default, nylonRetina replaces it when the
    /// screen is exactly 2048 pixels wide, and nylon32 replaces it on other screens that report at
    /// least 100 dpi.
    /// </summary>
    public GameObject nylon;
    public GameObject nylonRetina;
    public GameObject nylon32;
    /// <summary>
    /// Objects enlarged by 1.5 on the high-dpi path in Awake; the toPushDown objects on that same
    /// path are lowered by 13 local units each.
    /// </summary>
    public GameObject[] toEmbiggen;
    public GameObject[] toPushDown;
    public Transform xpGoldSilver;
    public GameObject prePostActionPopup;
    public TextMesh missionCompleteText;
    public GameObject missionCompleteTextHolder;

    /// <summary>
    /// Modal flag shared by the quit and defibrillator confirmations, which reuse the same
    /// quitPopup. While it is true, ButtonPressed handles only QuitYesButton and QuitNoButton and
    /// drops every other id, and choosingToDefib tells the two uses apart.
    /// </summary>
    public bool isQuitPopupUp = false;
    /// <summary>
    /// Modal flag for the generic popup; while it is true every id except OkButton is ignored. The
    /// quit popup is checked first, so if both flags were set only the quit buttons would respond.
    /// </summary>
    public bool isGenericPopupUp = false;
    public GameObject quitPopup;
    public TextMesh questionText;
    public TextMesh yesDescription;
    public TextMesh noDescription;
    public UISprite quitFlag;
    public UISprite popupFlag;

    public DoorEntryManager doorEntryManager;
    /// <summary>
    /// Static handle set in Awake so that other code, and ButtonPressed itself, can reach the
    /// overlay through NGUI_TacOverlay.tacOverlay. If several instances wake, the last one to
    /// assign it wins.
    /// </summary>
    public static NGUI_TacOverlay tacOverlay;
    public GameObject preCalculating;
    public TextMesh nextTurnIndicator;
    public TextMesh turnTimer;
    public UILabel resultsHeader;
    public UILabel resultsBody;
    /// <summary>
    /// Per-soldier HUD boxes. repositionSoldierBoxes moves each one vertically to match the order
    /// held in doorEntryManager.reorderer.portraitLocations.
    /// </summary>
    public Transform[] soldierBoxes;
    /// <summary>
    /// loadSoldierPortraits replaces this array with four newly instantiated portraits.
    /// flashActiveSoldierMug and SetupTutorial index it from 0 to 3.
    /// </summary>
    public UITexture[] soldierPortraits;
    /// <summary>
    /// Tutorial-only highlight overlays, one per portrait, created in SetupTutorial. Outside the
    /// tutorial the array stays null, and LateUpdate only calls flashActiveSoldierMug when a
    /// TutorialManager exists.
    /// </summary>
    UITexture[] soldierFlashies;
    public GameObject[] squadTabs;
    /// <summary>
    /// Y position the active-soldier tab is snapped to. It starts at -410, and
    /// ToggleActiveSoldierMug replaces it with a value from squadTabYs.
    /// </summary>
    private float targetSquadTabY = -410.0f;
    /// <summary>
    /// Tab heights indexed by on-screen slot, not by soldier number. ToggleActiveSoldierMug maps
    /// soldiers 0 to 3 through the reorderer and uses indices of 4 or more as given, so the
    /// tutorial's call with 4 needs a fifth entry here.
    /// </summary>
    public float[] squadTabYs;
    public UISprite tactic1ButtonIcon;
    public UISprite tactic2ButtonIcon;
    public UISprite inv1ButtonIcon;
    public UISprite inv2ButtonIcon;
    /// <summary>
    /// Small per-soldier icon for the assigned tactic. UpdateManBarTactics sets its sprite and
    /// scale, and the icon is disabled for dead or unassigned soldiers.
    /// </summary>
    public UISprite[] squadAssignmentIcons;
    /// <summary>
    /// Health display parts for each soldier: the tick slides along x between healthTickLocalXMin
    /// and healthTickLocalXMax, the line's y scale grows with health, and the bar's colour follows
    /// the health band.
    /// </summary>
    public Transform[] squadHealthTicks;
    public Transform[] squadHealthSexyLines;
    public UISprite[] squadHealthBars;
    /// <summary>
    /// The X-out covers and their texts form one overlay used for three cases: door not assigned,
    /// position not set, and soldier down. Each updater rewrites the text before activating the
    /// overlay.
    /// </summary>
    public GameObject[] soldierXOuts;
    public GameObject[] soldierDefibIcons;
    public UISprite[] statusIcons;
    public TextMesh[] soldierDoorLetters;
    public TextMesh[] soldierXTexts;
    /// <summary>
    /// True while defib icons are shown on downed soldiers. displaySoldierDown reads it to decide
    /// whether the icon is visible, and updateDefibIcons uses it to switch the icons off only once
    /// after defibrillators stop being available.
    /// </summary>
    public bool showingDefib = false;
    public TextMesh commandPanelText;
    /// <summary>
    /// Recoloured every frame by checkBreachButtonActive. In the tutorial, flashActiveSoldierMug
    /// runs afterwards and overrides the background with a pulse while the breach button is the
    /// flashing target.
    /// </summary>
    public UISprite breachButtonBackground;
    public TextMesh breachButtonText;
    /// <summary>
    /// Its text also acts as state. The QuitButton branch compares it with the localized,
    /// upper-cased quit string to tell the back action from the outside-door view apart from a real
    /// quit.
    /// </summary>
    public TextMesh quitButtonText;
    
    /// <summary>
    /// Hidden in Start. A press reverts the last step of whichever choice object the focused
    /// soldier's current tactic owns.
    /// </summary>
    public GameObject undoButton;
    /// <summary>
    /// Panel that moves between local x 300, off to the side, and x 5 when open; slideOutChoices
    /// and slideInChoices tween it.
    /// </summary>
    public GameObject sidebar;
    public GameObject cameraButton;
    public GameObject tacButton1;
    public GameObject tacButton2;
    public GameObject invButton1;
    public GameObject invButton2;
    public GameObject moveButton1;
    public GameObject moveButton2;
    public GameObject moveButton3;

    /// <summary>
    /// The slide-out menus come in three families: move, tactic and inventory. Each has a slider
    /// button, a tabs object hidden while its menu is open, and option buttons whose parent holders
    /// are tweened into place one after another.
    /// </summary>
    public GameObject choicesToggleButton;
    public GameObject slideInButton;
    public GameObject moveSlideOutButton;
    public GameObject moveSlideOutTabs;
    public GameObject tacSlideOutButton;
    public GameObject tacSlideOutTabs;
    public GameObject invSlideOutButton;
    public GameObject invSlideOutTabs;

    /// <summary>
    /// Slider sprites. updateTacSlideIcon and updateInvSlideIcon disable them when the current
    /// choice is unavailable, and choicesOut only reactivates a slider button whose sprite is
    /// enabled.
    /// </summary>
    public UISprite moveSlideOutSprite;
    public UISprite tacSlideOutSprite;
    public UISprite invSlideOutSprite;

    public TextMesh moveSliderText;
    public TextMesh tac1Text;
    public TextMesh tac2Text;
    public TextMesh tacSliderText;
    public TextMesh inv1Text;
    public TextMesh inv2Text;
    public TextMesh invSliderText;

    /// <summary>
    /// Cross-outs drawn over unavailable entries. The slide X-outs cover a whole slider, and the
    /// numbered ones cover single option buttons.
    /// </summary>
    public GameObject tacSlideXOut;
    public GameObject tacXOut1;
    public GameObject tacXOut2;
    public GameObject invSlideXOut;
    public GameObject invXOut1;
    public GameObject invXOut2;

    /// <summary>
    /// Caption shown under a crossed-out tactic, set to either the unavailable string or the
    /// cooldown string.
    /// </summary>
    public TextMesh tacSliderNotAvailableText;
    public TextMesh tac1NotAvailableText;

    /// <summary>
    /// True from the moment a sub-menu starts sliding out until its slide-in begins. Pressing the
    /// slider again while it is true re-selects the current option instead of opening the menu
    /// again.
    /// </summary>
    public bool moveOptionsOut = false;
    public bool tacticOptionsOut = false;
    public bool invOptionsOut = false;
    
    /// <summary>
    /// Movement choice per soldier. The move slider maps move to ChoiceButtonMove3, halfspeed to
    /// ChoiceButtonMove2 and hold to ChoiceButtonMove1.
    /// </summary>
    public enum MoveType {
        move,
        halfspeed,
        hold,
    }

    /// <summary>
    /// Camera view indicators. After each switch press exactly one is enabled, matching
    /// gameCamera.isometricMode.
    /// </summary>
    public UISprite isoBox;
    public UISprite topDownBox;

    /// <summary>
    /// Index of the soldier whose choices the menus show, shared by ButtonPressed and every
    /// slide-icon updater. -1 means none, and updateCommandPanelText stops after the header in that
    /// case. The icon updaters index the choice arrays with this value, so they need it to be 0 to
    /// 3.
    /// </summary>
    public int currentMan = -1;
    [System.NonSerialized]
    public bool behindShoulderMode = false;
    /// <summary>
    /// Set to true when the sidebar starts sliding out and back to false when slideInChoices sends
    /// it back.
    /// </summary>
    public bool choicesSlidOut = false;
    /// <summary>
    /// Set by slideInChoices so that each sub-menu's final slide-in callback calls slideInChoices
    /// again. It is cleared only when nothing else is open and the sidebar itself closes.
    /// </summary>
    public bool slidingAllIn = false;

    /// <summary>
    /// Pending picks. One is set when a tactic needs a specific item and the soldier carries both
    /// kinds, so the next inventory button press chooses the slot and starts that tactic instead of
    /// using the item. giveUpOnChoosingGrenade clears all three.
    /// </summary>
    public bool choosingThrowAndGoGrenade = false;
    public bool choosingStabilizeMedkit = false;
    public bool choosingCatchGrenade = false;

    /// <summary>
    /// Marks the quit popup as a defibrillator prompt for guyReviving, so that QuitYesButton
    /// revives that soldier instead of leaving the mission.
    /// </summary>
    public bool choosingToDefib = false;
    public PlayerCharacter guyReviving;

    /// <summary>
    /// Local x range of the health tick: -21 at zero health and 42 at full health. Half health
    /// gives -21 + 0.5 × 63 = 10.5.
    /// </summary>
    const float healthTickLocalXMin = -21.0f;
    const float healthTickLocalXMax = 42.0f;
    /// <summary>
    /// Matching range for the bomb progress tick, -10 to 93, plus the bar's x scale at full
    /// progress. Sixty percent progress puts the tick at 51.8 and scales the bar to 63.
    /// </summary>
    const float bombTickLocalXMin = -10.0f;
    const float bombTickLocalXMax = 93.0f;
    const float bombHealthBarMaxXScale = 105.0f;

    /// <summary>
    /// Per-soldier selections indexed by soldier number. soldierCurrTactic holds 0 or 1 for the
    /// first or final tactic, -1 for unavailable and -2 for on cooldown. soldierCurrInv holds 0 or
    /// 1 for item slot one or two, and -1 when nothing is carried. resetCurrChoices allocates all
    /// three with four entries.
    /// </summary>
    public MoveType[] soldierCurrMoves;
    public int[] soldierCurrTactic;
    public int[] soldierCurrInv;
    [System.NonSerialized]
    public int lastPortraitPressedInAction = -1;
    [System.NonSerialized]
    public int cutsceneDoor;
    /// <summary>
    /// Which tutorial target pulses: -1 none, 0 to 3 a soldier portrait, 5 the breach button.
    /// TutorialPortraitPressed only acts while this is not -1, and then clears it.
    /// </summary>
    [System.NonSerialized]public int currentlyFlashingSoldierMug = -1;
    /// <summary>
    /// Pointer graphic hidden in Awake; flashActiveSoldierMug moves it beside the flashing target.
    /// </summary>
    public GameObject funFinger;

    [System.NonSerialized]
    public OverlayElement verticalFinger;

    private int currSecondsNum = 100;

    /// <summary>
    /// Set in Start from the inventory's conDefibrillator entry and decremented by defibGuy.
    /// numDefibsUsed counts the revives made this mission.
    /// </summary>
    public int numDefibsAvailable;
    public int numDefibsUsed;

    #region New Bomb Health Bar
    /// <summary>
    /// Bomb defusal HUD with room for three bombs. hideAppropriateBombStuff hides the unused rows
    /// and UpdateBombHealthOverlays fills the rest.
    /// </summary>
    public GameObject bombHealthStuff;
    public Transform[] bombHealthTicks;
    public UISprite[] bombHealthBars;
    public TextMesh[] bombDefusedTexts;

    #endregion

    /// <summary>
    /// Runs before Start. It registers the static handle, picks one of three layouts and hides the
    /// tutorial pointer. Only the dpi layout moves and rescales controls, and it uses fixed local
    /// coordinates.
    /// </summary>
    void Awake()
    {
        tacOverlay = this;
        // Width is tested first, so a screen exactly 2048 wide takes the retina background even if
        // its dpi is also 100 or more. It then skips all of the repositioning below.
        if (Screen.width == 2048)
        {
            nylon.SetActive(false);
            nylonRetina.SetActive(true);
        }
        else if (Screen.dpi >= 100)
        {
            nylon.SetActive(false);
            nylon32.SetActive(true);
            foreach (GameObject g in toPushDown)
            {
                // Each pushed object drops 13 units in local y; for example, y 100 becomes 87.
                g.transform.localPosition -= new Vector3(0,13,0);
            }
            foreach(GameObject g in toEmbiggen)
            {
                g.transform.localScale *= 1.5f;
            }
            
            // The quit button's parent moves to x 67 and z 2 but keeps its y. The command panel
            // text moves to x 140 and keeps its y and z.
            quitButtonText.gameObject.transform.parent.transform.localPosition = new Vector3(67,quitButtonText.gameObject.transform.parent.transform.localPosition.y,2);
            commandPanelText.gameObject.transform.localPosition = new Vector3(140,commandPanelText.gameObject.transform.localPosition.y,commandPanelText.gameObject.transform.localPosition.z);

            // The undo and camera holders get fixed positions and scales for the enlarged layout.
            // These overwrite the scene values, so changing the scene layout does not change these
            // controls on high-dpi screens.
            undoButton.gameObject.transform.localPosition = new Vector3(50,-142,2);
            undoButton.gameObject.transform.localScale = new Vector3(59,58,1);
            cameraButton.transform.parent.localPosition = new Vector3(48,56,2);
            cameraButton.transform.parent.localScale = new Vector3(1.5f,1.5f,1);
        }
        funFinger.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        // LocStrings has to be initialised before any of the string lookups below.
        LocStrings.Init();
        gameManager = GameManager.m;
        // Reads gameManager.playerCharacters, so it has to follow the assignment above. It seeds
        // the move, tactic and item choices for all four soldiers.
        resetCurrChoices();
        // -1 hides the active-soldier tab until a soldier is focused.
        ToggleActiveSoldierMug(-1);
        doorEntryManager.startFrame = Time.frameCount;

        // Everything is switched off first. The loop below then turns the X-out and not-assigned
        // text back on for every soldier, so every portrait starts marked as having no door. That
        // loop runs over soldierXTexts' length and indexes soldierXOuts the same way, so the two
        // arrays must be the same length.
        foreach(GameObject g in soldierXOuts)
        {
            g.SetActive(false);
        }
        foreach(UISprite s in statusIcons)
        {
            s.gameObject.SetActive(false);
        }

        foreach(TextMesh t in soldierXTexts)
        {
            t.gameObject.SetActive(false);
        }
        foreach (TextMesh t in soldierDoorLetters)
        {
            t.gameObject.SetActive(false);
        }

        for (int i = 0; i < soldierXTexts.Length; ++i)
        {
            soldierXTexts[i].text = LocStrings.strings["doorNotAssigned"].ToUpper();
            soldierXTexts[i].gameObject.SetActive(true);
            soldierXOuts[i].SetActive(true);
        }

        // The panel starts in the door-choosing wording; the first breach later changes it.
        setCommandPanelTextChoosingDoors();
        quitPopup.SetActive(false);
        isQuitPopupUp = false;

        undoButton.SetActive(false);

        // Tutorial extras are created only when a TutorialManager instance exists. SetupTutorial
        // reads soldierPortraits, so loadSoldierPortraits must have filled it by then.
        if (TutorialManager.i != null)
        {
            SetupTutorial();
        }
        amountSilverText.text = "" + PlayerValues.silver;
        // The star total is recomputed from mission data and stored back into PlayerValues before
        // it is shown.
        PlayerValues.totalStars = MetroData.Instance.CreateMissionObject().GetTotalStars();
        amountStarsText.text = "" + PlayerValues.totalStars;

        var inv = MetroData.Instance.CreateInventoryObject();
        // The value HasItem returns for the defibrillator entry becomes the revive budget that
        // isDefibAvailable checks.
        numDefibsAvailable = inv.HasItem("conDefibrillator");
    }

    /// <summary>
    /// Tutorial-only setup. It shows the camera button, moves the tab to slot 4, builds a
    /// transparent flash overlay over each of the four portraits, and shows the first tutorial
    /// text.
    /// </summary>
    void SetupTutorial()
    {
        cameraButton.SetActive(true);
        // 4 is not below 4, so this skips the reorderer mapping and uses squadTabYs[4] directly.
        ToggleActiveSoldierMug(4);
        soldierFlashies = new UITexture[4];
        for (int man = 0; man < 4; ++man)
        {
            // Clears the not-assigned markers that Start just showed; the tutorial does not use
            // door assignment.
            soldierXTexts[man].text = "";
            soldierXOuts[man].SetActive(false);

            // Each overlay copies its portrait's parent, rotation and scale and sits 25 units
            // lower in local z. The clear colour keeps it invisible until flashActiveSoldierMug
            // pulses it.
            soldierFlashies[man] = UnityEngine.Object.Instantiate(Resources.Load("Portraits/MugOver", typeof(UITexture)), Vector3.zero, Quaternion.identity) as UITexture;
            soldierFlashies[man].transform.parent = soldierPortraits[man].transform.parent;
            soldierFlashies[man].transform.localPosition = soldierPortraits[man].transform.localPosition - new Vector3(0, 0, 25);
            soldierFlashies[man].transform.localEulerAngles = soldierPortraits[man].transform.localEulerAngles;
            soldierFlashies[man].transform.localScale = soldierPortraits[man].transform.localScale;
            soldierFlashies[man].color = Color.clear;
        }

        TutorialManager.i.SetText("tCamera");
    }

    /// <summary>
    /// Per-frame refresh after the other updates: state-specific work, breach button tint, defib
    /// icons during planning with no popup open, and finally the tutorial pulse. Because the pulse
    /// runs last, it overrides the breach tint when the breach button is the target.
    /// </summary>
    void LateUpdate()
    {
        // Only ExecutingMove does any work here; the other listed states and any unlisted state
        // fall through.
        switch (gameManager.state)
        {
            case GameManager.GameState.ChoosingForTactic:
                break;
            case GameManager.GameState.ExecutingMove:
                DisplayMoveExecution();
                break;
            case GameManager.GameState.GameOver:
                break;
            case GameManager.GameState.SelectingSoldier:
                break;

        }
        checkBreachButtonActive();

        if (gameManager.isPlanningPhase() && !isQuitPopupUp && !isGenericPopupUp)
        {
            updateDefibIcons();
        }
        if (TutorialManager.i != null)
        {
            flashActiveSoldierMug();
        }
    }

    /// <summary>
    /// Decides every frame whether breaching is allowed and paints both the main breach button and
    /// doorEntryManager's alternate one to match. Breaching is allowed when all soldiers have doors
    /// during door selection, when all are assigned while a tactic can be chosen, or when the
    /// tutorial waits for a breach; otherwise the controls are greyed. The label strings stay the
    /// same and only their rich-text colour changes.
    /// </summary>
    public void checkBreachButtonActive()
    {
        bool breachButtonActive = false;        
        if (GameManager.m.state == GameManager.GameState.SelectingDoors && gameManager.allSoldiersAssigned())
        {
            breachButtonActive = true;
        }
        else if (ableToSelectTactic() && gameManager.allSoldiersAssigned())
        {
            breachButtonActive = true;
        }
        else if (TutorialManager.i != null && TutorialManager.i.state == TutorialManager.TutorialState.WaitingToBreach)
        {
            breachButtonActive = true;
        }
        else
        {
            breachButtonActive = false;
        }

        if (breachButtonActive)
        {
            breachButtonBackground.color = new Color(0.984375f, 0.6796875f, 0.03515625f);
            breachButtonText.text = "<color=#" + LocalizedUILabel.ColorToHex(new Color(1, 1, 1)) + ">" + LocStrings.strings["breach"].ToUpper() + "</color>";
            // Unity's object truth test is false when the manager is missing or destroyed, so the
            // alternate controls are skipped in that case.
            if (doorEntryManager)
            {
                doorEntryManager.altBreachBg.color = breachButtonBackground.color;
                doorEntryManager.altBreachText.text = "<color=#" + LocalizedUILabel.ColorToHex(new Color(1, 1, 1)) + ">" + LocStrings.strings["teamIsReady"].ToUpper() + "</color>";
            }
        }
        else
        {
            breachButtonBackground.color = new Color(0.2734375f, 0.2734375f, 0.2734375f);
            breachButtonText.text = "<color=#" + LocalizedUILabel.ColorToHex(new Color(0.15625f, 0.15625f, 0.15625f)) + ">" + LocStrings.strings["breach"].ToUpper() + "</color>";
            if (doorEntryManager)
            {
                doorEntryManager.altBreachBg.color = breachButtonBackground.color;
                doorEntryManager.altBreachText.text = "<color=#" + LocalizedUILabel.ColorToHex(new Color(0.15625f, 0.15625f, 0.15625f)) + ">" + LocStrings.strings["teamIsReady"].ToUpper() + "</color>";
            }
        }
    }

    public void OnMouseOver(string buttonId)
    {
    }

    public void OnMouseOut(string buttonId)
    {
    }

    /// <summary>
    /// Single entry point for every overlay button, keyed by string id; soldier portraits use
    /// compound ids such as SoldierMugButton,2. The checks run in a fixed order: the reorder guard,
    /// then the two modal popups, then the replay chain, then the main chain. That order lets a
    /// popup block everything else and sends each id to only one handler.
    /// </summary>
    public void ButtonPressed(string buttonId)
    {
        // While the breaching reorder is resolving, every press is dropped, including popup
        // answers.
        if(BreachingReorderer.resolving)
            return;

        // Captured once at the start. The move, item and tactic branches below use it and expect a
        // soldier to be focused.
        PlayerCharacter pc = gameManager.currentlyFocusedOnSoldier;
        if (isQuitPopupUp)
        {
            if (buttonId == "QuitNoButton")
            {
                // No closes the popup in either use and clears choosingToDefib, so a later Yes
                // cannot revive the soldier from a prompt that was cancelled.
                isQuitPopupUp = false;
                choosingToDefib = false;
                quitPopup.SetActive(false);
                playButtonSound();
            }
            else if (buttonId == "QuitYesButton")
            {
                // Yes revives when defibPopup opened the popup; otherwise it abandons the mission.
                if (choosingToDefib == true)
                {
                    defibGuy();
                }
                else
                {
                    // A recording that is running or paused is stopped before the scene changes.
                    if (Everyplay.SharedInstance.IsSupported())
                    {
                        if (Everyplay.SharedInstance.IsPaused() || Everyplay.SharedInstance.IsRecording())
                        {
                            Debug.Log("Stopping the recording!");
                            Debug.Log("Is Everyplay Paused: " + Everyplay.SharedInstance.IsPaused());
                            Debug.Log("Is Everyplay Recording: " + Everyplay.SharedInstance.IsRecording());
                            Everyplay.SharedInstance.StopRecording();
                        }
                    }
                    // LoadScreen's static fields carry the destination across the scene load, so
                    // they are set before LoadingLand is loaded.
                    LoadScreen.missionLocation = "";
                    LoadScreen.levelToLoad = "MetroUI";
                    Application.LoadLevel("LoadingLand");
                }
                playButtonSound();
            }
            return;
        }
        else if (isGenericPopupUp)
        {
            if (buttonId == "OkButton")
            {
                isGenericPopupUp = false;
                genericPopUpStuff.SetActive(false);
                playButtonSound();
            }
            return;
        }
        
        // Replay ids have their own if-chain. Control then continues into the main chain below,
        // where no branch matches these ids.
        if (buttonId == "ReplayButton")
        {
            recordReplay = false;
            GameManager.m.instantReplay();
            playButtonSound();
        }
        else if (buttonId == "ReplayRecordButton")
        {
            recordReplay = true;
            GameManager.m.instantReplay();
            playButtonSound();
        }
        else if (buttonId == "ReplayUpload")
        {
            // The metadata names the level, the squad and four soldiers. playerCharacters is
            // indexed 0 to 3, so four soldiers must exist.
            if (Everyplay.SharedInstance.IsSupported())
            {
                Everyplay.SharedInstance.SetMetadata("level", PlayerValues.currMissionLocationFacebook());
                Everyplay.SharedInstance.SetMetadata("squadname", PlayerValues.currSquadInfo.teamName);
                Everyplay.SharedInstance.SetMetadata("sold1name", GameManager.m.playerCharacters[0].myInfo.FullName);
                Everyplay.SharedInstance.SetMetadata("sold2name", GameManager.m.playerCharacters[1].myInfo.FullName);
                Everyplay.SharedInstance.SetMetadata("sold3name", GameManager.m.playerCharacters[2].myInfo.FullName);
                Everyplay.SharedInstance.SetMetadata("sold4name", GameManager.m.playerCharacters[3].myInfo.FullName);
                Everyplay.SharedInstance.PlayLastRecording();
                Debug.Log("Playing recording.");
                Debug.Log("Is Everyplay Paused: " + Everyplay.SharedInstance.IsPaused());
                Debug.Log("Is Everyplay Recording: " + Everyplay.SharedInstance.IsRecording());
            }
        }

        // Breach has three routes: the first breach from door selection, the tutorial's scripted
        // breach, and the normal start of an action phase once every soldier has an assignment.
        if (buttonId == "BreachButton")
        {
            if (GameManager.m.state == GameManager.GameState.SelectingDoors)
            {
                // The first breach needs every door assigned and must be the first turn. It swaps
                // the door screen for the planning HUD, sets the between-turn countdown to 2,
                // labels the phase as planning #1, and moves the game to SelectingSoldier.
                if (GameManager.m.allSoldiersAssigned() && GameManager.m.isFirstTurn)
                {
                    cameraButton.SetActive(true);
                    GameManager.m.overlayCam.enabled = true;
                    hideDoorLetters();
                    tacOverlay.squadTabs[0].transform.parent.gameObject.SetActive(true);
                    cutsceneDoor = doorEntryManager.AssignSpawnPoints();
                    GameManager.m.betweenTurnCountdown = 2;
                    nextTurnIndicator.gameObject.SetActive(true);
                    tacOverlay.nextTurnIndicator.text = LocStrings.strings["nowPlanningPhase"].ToUpper() + " #1";

                    // Soldier name tags are switched on, over-shoulder objects hidden, and free
                    // camera movement and rotation allowed.
                    foreach (PlayerCharacter p in GameManager.m.playerCharacters)
                    {
                        p.myName.gameObject.SetActive(true);
                    }

                    GameManager.m.hideOverShoulderObjects();
                    tacOverlay.quitButtonText.text = LocStrings.strings["quit"].ToUpper();
                    tacOverlay.cameraButton.SetActive(true);
                    GameManager.m.gameCamera.allowCameraMovement = true;
                    GameManager.m.gameCamera.allowRotation = true;

                    GameManager.m.state = GameManager.GameState.SelectingSoldier;
                    // Door icons only matter during door selection, so they are hidden here.
                    foreach (GameManager.InsertionPoint ip in GameManager.m.levelManager.insertionPoints)
                    {
                        ip.doorIconDrawPoint.gameObject.SetActive(false);
                    }
                    
                }
            }
            else if (TutorialManager.i != null && TutorialManager.i.state == TutorialManager.TutorialState.WaitingToBreach)
            {
                // The tutorial breach switches the tutorial to InAction, starts the action phase,
                // closes the sidebar, and hides the pointer and its text.
                TutorialManager.i.state = TutorialManager.TutorialState.InAction;
                setCommandPanelTextActionPhase();
                gameManager.startActionPhase();
                slideInChoices();
                lastPortraitPressedInAction = -1;

                funFinger.SetActive(false);
                TutorialManager.i.DisableText();
                currentlyFlashingSoldierMug = -1;
            }
            else if (ableToSelectTactic() && GameManager.m.allSoldiersAssigned())
            {
                // On the first turn only startActionPhase runs. Later turns also retitle the
                // command panel, close the sidebar and forget the last pressed portrait.
                if (GameManager.m.isFirstTurn == true)
                {
                    playButtonSound();
                    GameManager.m.startActionPhase();
                }
                else
                {
                    playButtonSound();
                    setCommandPanelTextActionPhase();
                    gameManager.startActionPhase();
                    slideInChoices();
                    lastPortraitPressedInAction = -1;
                }
            }
        }
        //OUTSIDE DOOR/IN ACTION QUIT BUTTON
        else if (buttonId == "QuitButton")
        {
            // The quit label doubles as a mode. During door selection, while it shows anything
            // other than the localized quit text, the button backs out of the outside-door camera
            // and restores the quit label. Otherwise it opens the quit confirmation, except at
            // game over.
            if (tacOverlay.quitButtonText.text != LocStrings.strings["quit"].ToUpper() && GameManager.m.state == GameManager.GameState.SelectingDoors)
            {
                GameManager.m.overlayCam.enabled = true;
                cameraButton.SetActive(true);
                playButtonSound();
                GameManager.m.gameCamera.ToggleOutsideDoor(null, false);
                doorEntryManager.Hide();
                updateDoorLetters();

                tacOverlay.quitButtonText.text = LocStrings.strings["quit"].ToUpper();
            }
            else if (GameManager.m.state != GameManager.GameState.GameOver)
            {
                quitPopupActivate();
                playButtonSound();
            }
        }
        else if (buttonId == "UndoButton")
        {
            // Undo only works while choosing a tactic with a soldier focused. The branch matching
            // the soldier's variation casts the current tactic and reverts its last step, but only
            // when both the cast and its choice object are non-null. Variations without a branch,
            // such as HoldPosition, do nothing.
            if (ableToSelectTactic() && gameManager.currentlyFocusedOnSoldier != null)
            {
                if (gameManager.currentlyFocusedOnSoldier.tacticVariation == Character.TacticVariation.Move)
                {
                    // Move and MoveMoraleBoost both hold a MoveIndividual as the current tactic,
                    // so both revert through its cwp.
                    MoveIndividual mi = gameManager.currentTactic as MoveIndividual;
                    if (mi != null && mi.cwp != null)
                    {
                        playButtonSound();
                        mi.cwp.undoLastAction();
                    }
                }
                else if (gameManager.currentlyFocusedOnSoldier.tacticVariation == Character.TacticVariation.Sprint)
                {
                    Sprint sprint = gameManager.currentTactic as Sprint;
                    if (sprint != null && sprint.csp != null)
                    {
                        playButtonSound();
                        sprint.csp.undoLastAction();
                    }
                }
                else if (gameManager.currentlyFocusedOnSoldier.tacticVariation == Character.TacticVariation.HalfSpeed)
                {
                    MoveHalfSpeed moveH = gameManager.currentTactic as MoveHalfSpeed;
                    if (moveH != null && moveH.cwp != null)
                    {
                        playButtonSound();
                        moveH.cwp.undoLastAction();
                    }
                }
                else if (gameManager.currentlyFocusedOnSoldier.tacticVariation == Character.TacticVariation.MoveMoraleBoost)
                {
                    MoveIndividual mi = gameManager.currentTactic as MoveIndividual;
                    if (mi != null && mi.cwp != null)
                    {
                        playButtonSound();
                        mi.cwp.undoLastAction();
                    }
                }
                else if (gameManager.currentlyFocusedOnSoldier.tacticVariation == Character.TacticVariation.DrawFire)
                {
                    DrawFire drawFire = gameManager.currentTactic as DrawFire;
                    if (drawFire != null  && drawFire.cwp != null)
                    {
                        playButtonSound();
                        drawFire.cwp.undoLastAction();
                    }
                }
                else if (gameManager.currentlyFocusedOnSoldier.tacticVariation == Character.TacticVariation.Ghost)
                {
                    GhostMove ghost = gameManager.currentTactic as GhostMove;
                    if (ghost != null && ghost.csp != null)
                    {
                        playButtonSound();
                        ghost.csp.undoLastAction();
                    }
                }
                else if (gameManager.currentlyFocusedOnSoldier.tacticVariation == Character.TacticVariation.ThrowAndGo)
                {
                    // ThrowAndGo and CatchTactic expose undo() on their own choice objects instead
                    // of undoLastAction.
                    ThrowAndGo chooseTnG = gameManager.currentTactic as ThrowAndGo;
                    if (chooseTnG != null && chooseTnG.chooseTnG != null)
                    {
                        playButtonSound();
                        chooseTnG.chooseTnG.undo();
                    }
                }
                else if (gameManager.currentlyFocusedOnSoldier.tacticVariation == Character.TacticVariation.CatchTactic)
                {
                    CatchTactic choose2g = gameManager.currentTactic as CatchTactic;
                    if (choose2g != null && choose2g.ct2g != null)
                    {
                        playButtonSound();
                        choose2g.ct2g.undo();
                    }
                }
            }
        }
        else if (buttonId == "ChoicesSlideButton")
        {
            // Returns early so nothing else in the method runs; togglePressed only acts when the
            // sidebar is out.
            togglePressed();
            return;
        }
        else if (buttonId == "ChoiceButtonMoveSlider")
        {
            // The first press opens the move options. A press while they are open acts as a press
            // on the option already selected, through a recursive call.
            playButtonSound();
            if (!moveOptionsOut)
            {
                slideOutMoveOptions();
                return;
            }
            else
            {
                // For example, halfspeed re-presses ChoiceButtonMove2, which slides everything in
                // and keeps any half-speed tactic already in progress.
                switch (soldierCurrMoves[currentMan])
                {
                    case MoveType.move:
                        ButtonPressed("ChoiceButtonMove3");
                        return;
                    case MoveType.halfspeed:
                        ButtonPressed("ChoiceButtonMove2");
                        return;
                    case MoveType.hold:
                        ButtonPressed("ChoiceButtonMove1");
                        return;
                }
            }
        }
        else if (buttonId == "ChoiceButtonTacticSlider")
        {
            playButtonSound();
            if (!tacticOptionsOut)
            {
                slideOutTacticOptions();
                return;
            }
            else
            {
                // A soldierCurrTactic of -1 or -2 matches no case, so the press is ignored while
                // the options stay open.
                switch (soldierCurrTactic[currentMan])
                {
                    case 0:
                        ButtonPressed("ChoiceButtonTactic1");
                        break;
                    case 1:
                        ButtonPressed("ChoiceButtonTactic2");
                        break;
                }
                return;
            }
        }
        else if (buttonId == "ChoiceButtonInvSlider")
        {
            playButtonSound();
            if (!invOptionsOut)
            {
                slideOutInvOptions();
                return;
            }
            else
            {
                // -1 matches no case, so a soldier with no items gets no action.
                switch (soldierCurrInv[currentMan])
                {
                    case 0:
                        ButtonPressed("ChoiceButtonInv1");
                        break;
                    case 1:
                        ButtonPressed("ChoiceButtonInv2");
                        break;
                }
                return;
            }
        }
        else if (buttonId == "ChoiceButtonMove3")
        {
            // The restart is skipped when the soldier already moves at this speed and a tactic is
            // in progress, so reselecting the same speed keeps a partly drawn path.
            if (ableToSelectTactic())
            {
                playButtonSound();
                slideInChoices();
                if (pc.tacticVariation != Character.TacticVariation.Move || gameManager.currentTactic == null)
                {
                    soldierCurrMoves[currentMan] = MoveType.move;
                    GameManager.m.startChoosingForMoveIndividual();
                    pc.tacticVariation = Character.TacticVariation.Move;
                    ToggleActiveTacticVariation(currentMan);
                    updateCommandPanelText();
                }
            }
        }
        else if (buttonId == "ChoiceButtonMove2")
        {
            if (ableToSelectTactic())
            {
                playButtonSound();
                slideInChoices();
                if (pc.tacticVariation != Character.TacticVariation.HalfSpeed || gameManager.currentTactic == null)
                {
                    soldierCurrMoves[currentMan] = MoveType.halfspeed;
                    GameManager.m.startChoosingForMoveHalfSpeed();
                    pc.tacticVariation = Character.TacticVariation.HalfSpeed;
                    ToggleActiveTacticVariation(currentMan);
                    updateCommandPanelText();
                }
            }
        }
        else if (buttonId == "ChoiceButtonMove1")
        {
            if (ableToSelectTactic())
            {
                playButtonSound();
                slideInChoices();
                // Unlike the two speed buttons, this branch does not assign pc.tacticVariation
                // itself, although its check still compares against HoldPosition.
                if (pc.tacticVariation != Character.TacticVariation.HoldPosition || gameManager.currentTactic == null)
                {
                    soldierCurrMoves[currentMan] = MoveType.hold;
                    GameManager.m.startChoosingForHoldPosition();
                    ToggleActiveTacticVariation(currentMan);
                    updateCommandPanelText();
                }
            }
        }
        else if (buttonId == "ChoiceButtonInv1")
        {
            // Slot one has four uses: finishing a pending Throw and Go, Stabilize or Catch pick
            // with this slot, or, during normal tactic selection, using the item in it. Pending
            // picks set currItemSlot to 1 and cancel any current tactic before starting the chosen
            // one.
            if (choosingThrowAndGoGrenade)
            {
                playButtonSound();
                pc.currItemSlot = 1;
                if (gameManager.currentTactic != null)
                {
                    gameManager.currentTactic.cancel();
                }
                gameManager.startChoosingForThrowAndGo();
                slideInChoices();
                ToggleActiveTacticVariation(currentMan);
                updateCommandPanelText();
            }
            else if (choosingStabilizeMedkit)
            {
                playButtonSound();
                pc.currItemSlot = 1;
                if (gameManager.currentTactic != null)
                {
                    gameManager.currentTactic.cancel();
                }
                gameManager.startChoosingForStabilize();
                slideInChoices();
                ToggleActiveTacticVariation(currentMan);
                updateCommandPanelText();
            }
            else if (choosingCatchGrenade)
            {
                playButtonSound();
                pc.currItemSlot = 1;
                if (gameManager.currentTactic != null)
                {
                    gameManager.currentTactic.cancel();
                }
                // Catch choosing starts only when the selected item really is a Grenade, and a
                // flashbang passes true. If the item is not a Grenade, the menus still close and
                // refresh but no tactic starts.
                Grenade selectedGrenade = pc.SelectedItem as Grenade;
                if(selectedGrenade != null)
                {
                    if (selectedGrenade.behavior == Grenade.GrenadeBehavior.Flashbang)
                    {
                        gameManager.startChoosingForCatch(true);
                    }
                    else
                    {
                        gameManager.startChoosingForCatch(false);
                    }
                }
                slideInChoices();
                ToggleActiveTacticVariation(currentMan);
                updateCommandPanelText();
            }
            else if (ableToSelectTactic())
            {
                // Normal item use records slot 1 on the soldier and index 0 in soldierCurrInv
                // before HandleItemSelection reads it.
                playButtonSound();
                GameManager.m.playerCharacters[currentMan].currItemSlot = 1;
                soldierCurrInv[currentMan] = 0;
                slideInChoices();
                HandleItemSelection();
                updateCommandPanelText();
            }
        }
        else if (buttonId == "ChoiceButtonInv2")
        {
            // Mirror of slot one for slot two: currItemSlot 2 and soldierCurrInv index 1.
            if (choosingThrowAndGoGrenade)
            {
                playButtonSound();
                pc.currItemSlot = 2;
                if (gameManager.currentTactic != null)
                {
                    gameManager.currentTactic.cancel();
                }
                gameManager.startChoosingForThrowAndGo();
                slideInChoices();
                ToggleActiveTacticVariation(currentMan);
                updateCommandPanelText();
            }
            else if (choosingStabilizeMedkit)
            {
                playButtonSound();
                pc.currItemSlot = 2;
                if (gameManager.currentTactic != null)
                {
                    gameManager.currentTactic.cancel();
                }
                gameManager.startChoosingForStabilize();
                slideInChoices();
                ToggleActiveTacticVariation(currentMan);
                updateCommandPanelText();
            }
            else if (choosingCatchGrenade)
            {
                playButtonSound();
                pc.currItemSlot = 2;
                if (gameManager.currentTactic != null)
                {
                    gameManager.currentTactic.cancel();
                }
                Grenade selectedGrenade = pc.SelectedItem as Grenade;
                if(selectedGrenade != null)
                {
                    if (selectedGrenade.behavior == Grenade.GrenadeBehavior.Flashbang)
                    {
                        gameManager.startChoosingForCatch(true);
                    }
                    else
                    {
                        gameManager.startChoosingForCatch(false);
                    }
                }
                slideInChoices();
                ToggleActiveTacticVariation(currentMan);
                updateCommandPanelText();
            }
            else if (ableToSelectTactic())
            {
                playButtonSound();
                GameManager.m.playerCharacters[currentMan].currItemSlot = 2;
                soldierCurrInv[currentMan] = 1;
                slideInChoices();

                HandleItemSelection();
                updateCommandPanelText();
            }
        }
        else if (buttonId == "ChoiceButtonTactic1")
        {
            // The first tactic depends on the specialisation: Draw Fire, Stabilize, Sprint, Throw
            // and Go, Door Wedge, or Suppressing Fire for any specialisation not listed.
            if (ableToSelectTactic())
            {
                playButtonSound();
                soldierCurrTactic[currentMan] = 0;
                switch (pc.myInfo.enumeratedSpec)
                {
                    case CharacterInfo.EnumeratedSpec.FireteamLeader:
                        if (gameManager.currentTactic != null)
                        {
                            gameManager.currentTactic.cancel();
                        }
                        gameManager.startChoosingForDrawFire();
                        break;
                    case CharacterInfo.EnumeratedSpec.Medic:
                        // itemTwo is checked before itemOne, so when both slots hold medpacks
                        // currItemSlot ends at 1. Example: itemOne Medpack and itemTwo
                        // LargeMedpack set both flags and trigger the pick below.
                        bool foundMedpack = false;
                        bool foundLargeMedpack = false;
                        if (pc.itemTwo != null && pc.itemTwo.consumableType == EquipmentPiece.ConsumableType.Medpack)
                        {
                            foundMedpack = true;
                            pc.currItemSlot = 2;
                        }
                        else if (pc.itemTwo != null && pc.itemTwo.consumableType == EquipmentPiece.ConsumableType.LargeMedpack)
                        {
                            foundLargeMedpack = true;
                            pc.currItemSlot = 2;
                        }

                        if (pc.itemOne != null && pc.itemOne.consumableType == EquipmentPiece.ConsumableType.Medpack)
                        {
                            foundMedpack = true;
                            pc.currItemSlot = 1;
                        }
                        else if (pc.itemOne != null && pc.itemOne.consumableType == EquipmentPiece.ConsumableType.LargeMedpack)
                        {
                            foundLargeMedpack = true;
                            pc.currItemSlot = 1;
                        }

                        // With both medpack sizes the player has to choose. The tactic button is
                        // tinted and disabled, the pending flag is set, and the inventory menu
                        // opens; the return skips the close-and-refresh tail.
                        if (foundLargeMedpack && foundMedpack)
                        {
                            NGUI_TacOverlayButton button = tacButton1.GetComponent<NGUI_TacOverlayButton>();
                            button.MakeBackgroundOrange();
                            button.disabled = true;
                            choosingStabilizeMedkit = true;
                            slideOutInvOptions();
                            return;
                        }

                        if (gameManager.currentTactic != null)
                        {
                            gameManager.currentTactic.cancel();
                        }
                        gameManager.startChoosingForStabilize();
                        break;
                    case CharacterInfo.EnumeratedSpec.DirectAction:
                        if (gameManager.currentTactic != null)
                        {
                            gameManager.currentTactic.cancel();
                        }
                        gameManager.startChoosingForSprint();
                        break;

                    case CharacterInfo.EnumeratedSpec.Breacher:
                        // Without any grenade the press is ignored completely, including the tail.
                        if(pc.HasConsumableOfType(EquipmentPiece.ConsumableType.Grenade))
                        {
                            bool foundFlashbang = false;
                            bool foundFrag = false;
                            // Here itemOne is checked first, so with grenades in both slots
                            // currItemSlot ends at 2, the opposite of the medic scan above.
                            if (pc.itemOne != null && pc.itemOne.consumableType == EquipmentPiece.ConsumableType.Grenade)
                            {
                                Grenade g = pc.itemOne as Grenade;
                                if (g.behavior == Grenade.GrenadeBehavior.Flashbang)
                                {
                                    foundFlashbang = true;
                                }
                                else if(g.behavior == Grenade.GrenadeBehavior.Frag)
                                {
                                    foundFrag = true;
                                }
                                pc.currItemSlot = 1;
                            }
                            if (pc.itemTwo != null && pc.itemTwo.consumableType == EquipmentPiece.ConsumableType.Grenade)
                            {
                                Grenade g = pc.itemTwo as Grenade;
                                if (g.behavior == Grenade.GrenadeBehavior.Flashbang)
                                {
                                    foundFlashbang = true;
                                }
                                else if(g.behavior == Grenade.GrenadeBehavior.Frag)
                                {
                                    foundFrag = true;
                                }
                                pc.currItemSlot = 2;
                            }

                            // A frag together with a flashbang needs a pick through the inventory
                            // buttons. Two grenades of one kind go straight to Throw and Go with
                            // the slot chosen above.
                            if (foundFrag && foundFlashbang)
                            {
                                NGUI_TacOverlayButton button = tacButton1.GetComponent<NGUI_TacOverlayButton>();
                                button.MakeBackgroundOrange();
                                button.disabled = true;
                                choosingThrowAndGoGrenade = true;
                                slideOutInvOptions();
                                return;
                            }

                            if (gameManager.currentTactic != null)
                            {
                                gameManager.currentTactic.cancel();
                            }
                            gameManager.startChoosingForThrowAndGo();
                        }
                        else
                        {
                            return;
                        }
                        break;
                    case CharacterInfo.EnumeratedSpec.Intelligence:
                        if (gameManager.currentTactic != null)
                        {
                            gameManager.currentTactic.cancel();
                        }
                        gameManager.startChoosingForWedgeDoor();
                        break;
                    default:
                        //suppressing
                        if (pc.tacticVariation != Character.TacticVariation.Suppression)
                        {
                            AudioController.Play(GameManager.m.playerCharacters[0].voiceType + "PreSuppressing", .7f,.1f);
                            gameManager.startChoosingForSuppressingFire();
                        }
                        break;
                }
                // Common tail for every specialisation that did not return early: close the menus,
                // then refresh the option buttons and the panel text.
                slideInChoices();
                ToggleActiveTacticVariation(currentMan);
                updateCommandPanelText();
            }
        }
        else if (buttonId == "ChoiceButtonTactic2")
        {
            // Second, final tactic per specialisation. A specialisation not listed reaches the
            // tail with no tactic started.
            if (ableToSelectTactic())
            {
                playButtonSound();
                soldierCurrTactic[currentMan] = 1;
                switch (pc.myInfo.enumeratedSpec)
                {
                    case CharacterInfo.EnumeratedSpec.FireteamLeader:
                        if (gameManager.currentTactic != null)
                        {
                            gameManager.currentTactic.cancel();
                        }
                        gameManager.startChoosingForMoveMoraleBoost();
                        break;
                    case CharacterInfo.EnumeratedSpec.WeaponsSergeant:
                        if (gameManager.currentTactic != null)
                        {
                            gameManager.currentTactic.cancel();
                        }
                        gameManager.startChoosingForSurprise();
                        break;
                    case CharacterInfo.EnumeratedSpec.DirectAction:
                        if (gameManager.currentTactic != null)
                        {
                            gameManager.currentTactic.cancel();
                        }
                        gameManager.startChoosingForFirstShot();
                        break;
                    case CharacterInfo.EnumeratedSpec.Intelligence:
                        if (gameManager.currentTactic != null)
                        {
                            gameManager.currentTactic.cancel();
                        }
                        gameManager.startChoosingForGhostMove();
                        break;
                    case CharacterInfo.EnumeratedSpec.Medic:
                        if (gameManager.currentTactic != null)
                        {
                            gameManager.currentTactic.cancel();
                        }
                        gameManager.startChoosingForRegeneration();
                        break;
                    case CharacterInfo.EnumeratedSpec.Breacher:
                        // Same grenade scan as the Throw and Go branch: itemOne, then itemTwo,
                        // with the later grenade slot winning.
                        if (pc.HasConsumableOfType(EquipmentPiece.ConsumableType.Grenade))
                        {
                            bool foundFlashbang = false;
                            bool foundFrag = false;

                            if (pc.itemOne != null && pc.itemOne.consumableType == EquipmentPiece.ConsumableType.Grenade)
                            {
                                Grenade g = pc.itemOne as Grenade;
                                if (g.behavior == Grenade.GrenadeBehavior.Flashbang)
                                {
                                    foundFlashbang = true;
                                }
                                else if (g.behavior == Grenade.GrenadeBehavior.Frag)
                                {
                                    foundFrag = true;
                                }
                                pc.currItemSlot = 1;
                            }
                            if (pc.itemTwo != null && pc.itemTwo.consumableType == EquipmentPiece.ConsumableType.Grenade)
                            {
                                Grenade g = pc.itemTwo as Grenade;
                                if (g.behavior == Grenade.GrenadeBehavior.Flashbang)
                                {
                                    foundFlashbang = true;
                                }
                                else if (g.behavior == Grenade.GrenadeBehavior.Frag)
                                {
                                    foundFrag = true;
                                }
                                pc.currItemSlot = 2;
                            }

                            // Catch with both grenade kinds waits for an inventory pick and marks
                            // tacButton2 rather than tacButton1.
                            if (foundFrag && foundFlashbang)
                            {
                                NGUI_TacOverlayButton button = tacButton2.GetComponent<NGUI_TacOverlayButton>();
                                button.MakeBackgroundOrange();
                                button.disabled = true;
                                choosingCatchGrenade = true;
                                slideOutInvOptions();
                                return;
                            }

                            if (gameManager.currentTactic != null)
                            {
                                gameManager.currentTactic.cancel();
                            }
                            // With one grenade kind, SelectedItem is read after the scan has set
                            // currItemSlot, and its behaviour picks the flashbang flag.
                            Grenade g2 = pc.SelectedItem as Grenade;
                            if (g2.behavior == Grenade.GrenadeBehavior.Flashbang)
                            {
                                gameManager.startChoosingForCatch(true);
                            }
                            else
                            {
                                gameManager.startChoosingForCatch(false);
                            }
                        }
                        else
                        {
                            return;
                        }
                        break;
                }
                // Here the refresh runs before the slide-in, the reverse of the first-tactic tail.
                ToggleActiveTacticVariation(currentMan);
                updateCommandPanelText();
                slideInChoices();
            }
        }
        else if (buttonId == "PrePoport")
        {
            // Time scale is restored to 1 before leaving. The scene then goes to the menu from the
            // tutorial, or to the after-action report otherwise.
            Time.timeScale = 1;
            if (TutorialManager.i != null)
            {
                if (Everyplay.SharedInstance.IsSupported())
                {
                    if (Everyplay.SharedInstance.IsPaused() || Everyplay.SharedInstance.IsRecording())
                    {
                        Debug.Log("Is Everyplay Paused: " + Everyplay.SharedInstance.IsPaused());
                        Debug.Log("Is Everyplay Recording: " + Everyplay.SharedInstance.IsRecording());
                        Debug.Log("Stopping the recording!");
                        Everyplay.SharedInstance.StopRecording();
                    }
                }
                // The current levelToLoad is saved in levelComingFrom before it is replaced.
                LoadScreen.levelComingFrom = LoadScreen.levelToLoad;
                LoadScreen.missionLocation = "";
                LoadScreen.levelToLoad = "MetroUI";
                Application.LoadLevel("LoadingLand");
            }
            else
            {
                if (Everyplay.SharedInstance.IsSupported())
                {
                    if (Everyplay.SharedInstance.IsPaused() || Everyplay.SharedInstance.IsRecording())
                    {
                        Debug.Log("Stopping the recording!");
                        Debug.Log("Is Everyplay Paused: " + Everyplay.SharedInstance.IsPaused());
                        Debug.Log("Is Everyplay Recording: " + Everyplay.SharedInstance.IsRecording());
                        Everyplay.SharedInstance.StopRecording();
                    }
                }
                LoadScreen.levelComingFrom = LoadScreen.levelToLoad;
                LoadScreen.levelToLoad = "AfterActionReportUI";
                Application.LoadLevel("LoadingLand");
            }
        }
        else if (buttonId == "RestartMission")
        {
            playButtonSound();
            // Restart only works at game over. It restores the time scale and reloads LoadingLand
            // without changing LoadScreen's fields.
            if (gameManager.state == GameManager.GameState.GameOver)
            {
                Time.timeScale = 1;
                Application.LoadLevel("LoadingLand");
            }
        }
        else if (buttonId == "IsoSwitchButton" || buttonId == "AltSwitchButton")
        {
            playButtonSound();
            // Flips the camera mode, mirrors it in the two indicator boxes, stops any iTween
            // running on the camera object, then lets the camera move to the new view.
            GameManager.m.gameCamera.isometricMode = !GameManager.m.gameCamera.isometricMode;
            isoBox.enabled = GameManager.m.gameCamera.isometricMode;
            topDownBox.enabled = !isoBox.enabled;
            iTween.Stop(GameManager.m.gameCamera.gameObject);
            GameManager.m.gameCamera.TransitionCameraView();
        }
        else if (buttonId.Contains("SoldierMugButton,") || buttonId.Contains("PortraitHolder,"))
        {
            if (gameManager.doingInstantReplay)
            {
                return;
            }
            // Example: SoldierMugButton,2 splits into SoldierMugButton and 2, giving soldier 2. A
            // non-numeric suffix makes int.Parse throw a FormatException, and the number must be a
            // valid index into playerCharacters.
            int buttonFocus;
            string[] subid = buttonId.Split(',');
            buttonFocus = int.Parse(subid[1].ToString());
            // Pressing a dead soldier offers a revive when a defibrillator is available and
            // otherwise does nothing. It never focuses the dead soldier.
            if (GameManager.m.playerCharacters[buttonFocus].isDead())
            {
                if (isDefibAvailable())
                {
                    defibPopup(GameManager.m.playerCharacters[buttonFocus]);
                }
                return;
            }
            if (gameManager.state == GameManager.GameState.ExecutingMove)
            {
                // During execution, repeated presses on the same soldier are ignored. In
                // behind-shoulder mode the camera stays put and only the choice is remembered.
                if (lastPortraitPressedInAction == buttonFocus)
                {
                    return;
                }

                if (behindShoulderMode)
                {
                    playButtonSound();
                    lastPortraitPressedInAction = buttonFocus;
                }
                else
                {
                    playButtonSound();
                    // The pivot's running tween is stopped so that an earlier camera move does not
                    // keep moving it after IsoFocus.
                    iTween.Stop(GameManager.m.gameCamera.pivot.gameObject);
                    GameManager.m.gameCamera.IsoFocus(GameManager.m.playerCharacters[buttonFocus].transform.position);
                    lastPortraitPressedInAction = buttonFocus;
                }
            }
            else if (gameManager.state == GameManager.GameState.WaitForTutAction || (gameManager.state == GameManager.GameState.ChoosingForTactic && TutorialManager.i != null))
            {
                playButtonSound();
                TutorialPortraitPressed(buttonFocus);
                funFinger.SetActive(false);
            }
            else if (gameManager.isPlanningPhase())
            {
                // A different soldier is focused, the tab moved, and the option buttons and panel
                // rebuilt. Any open sub-menu collapses instantly, because its buttons were filled
                // for the previous soldier.
                if (currentMan != buttonFocus)
                {
                    playButtonSound();
                    gameManager.FocusOnSoldier(GameManager.m.playerCharacters[buttonFocus]);
                    currentMan = buttonFocus;
                    ToggleActiveSoldierMug(buttonFocus);
                    ToggleActiveTacticVariation(buttonFocus);

                    updateCommandPanelText();

                    if (moveButton1.transform.parent.gameObject.activeSelf || moveOptionsOut)
                    {
                        quickHideMoveOptions();
                    }
                    if (tacButton1.transform.parent.gameObject.activeSelf || tacticOptionsOut)
                    {
                        quickHideTacOptions();
                    }
                    if (invButton1.transform.parent.gameObject.activeSelf || invOptionsOut)
                    {
                        quickHideInvOptions();
                    }
                }
                else if(!choicesSlidOut)
                {
                    playButtonSound();
                    slideOutChoices();

                    if (moveButton1.transform.parent.gameObject.activeSelf || moveOptionsOut)
                    {
                        quickHideMoveOptions();
                    }
                    if (tacButton1.transform.parent.gameObject.activeSelf || tacticOptionsOut)
                    {
                        quickHideTacOptions();
                    }
                    if (invButton1.transform.parent.gameObject.activeSelf || invOptionsOut)
                    {
                        quickHideInvOptions();
                    }
                }
            }
            else if (gameManager.state == GameManager.GameState.SelectingDoors)
            {
                playButtonSound();
                // Each press cycles the door: -1, 0, 1 and so on, wrapping back to -1 on reaching
                // the number of insertion points. With three doors, 2 becomes 3, which equals the
                // length, so it becomes -1.
                doorEntryManager.doorAssignments[buttonFocus]++;
                if (doorEntryManager.doorAssignments[buttonFocus] == gameManager.levelManager.insertionPoints.Length)
                {
                    doorEntryManager.doorAssignments[buttonFocus] = -1;
                }
                updateDoorLetters();
            }
        }
    }

    /// <summary>
    /// Scripted tutorial selection. It accepts only the soldier the tutorial expects, and only
    /// while a mug is flashing. It confirms the previously focused soldier's personal tactic,
    /// focuses and centres the new one, and starts a path choice with a fixed goal cell and facing
    /// for this turn and soldier, spawning an arrow on that cell.
    /// </summary>
    public void TutorialPortraitPressed(int index)
    {
        if (index == TutorialManager.i.currentSoldierMan)
        {
            if (currentlyFlashingSoldierMug == -1)
                return;

            // The previous soldier's pending choice is confirmed before focus moves away.
            if (gameManager.currentlyFocusedOnSoldier != null && gameManager.currentlyFocusedOnSoldier.personalTactic != null)
            {
                gameManager.currentlyFocusedOnSoldier.personalTactic.choice.choiceConfirmed();
            }
            gameManager.currentlyFocusedOnSoldier = gameManager.playerCharacters[index];
            gameManager.footSquare.SetActive(true);
            gameManager.footSquare.transform.position = gameManager.currentlyFocusedOnSoldier.MyGridCell.position + new Vector3(0f, 0.1f, 0f);
            gameManager.gameCamera.CenterOverGuy(gameManager.currentlyFocusedOnSoldier.MyGridCell);
            currentlyFlashingSoldierMug = -1;
            ToggleActiveSoldierMug(index);

            // Turns other than 1 to 4 only move the focus and start no path.
            if (TutorialManager.i.tutorialTurn == 1)
            {
                // On turn 1 every soldier auto-rotates to 270. The goal Vector2 (x, y) becomes the
                // arrow position (x, 0, y).
                if (index == 0)
                {
                    gameManager.startChoosingForTutorialPath(new ChooseTutorialPath.TutorialPathSettings(){autoRotate = true,
                                                                                                goalCell = new Vector2(23, 10),
                                                                                                goalCellRotation = 270});
                    verticalFinger = OverlayManager.m.SpawnTutorialArrow(new Vector3(23, 0, 10));
                }
                else if (index == 1)
                {
                    gameManager.startChoosingForTutorialPath(new ChooseTutorialPath.TutorialPathSettings(){autoRotate = true,
                                                                                                goalCell = new Vector2(23, 12),
                                                                                                goalCellRotation = 270});
                    verticalFinger = OverlayManager.m.SpawnTutorialArrow(new Vector3(23, 0, 12));
                }
                else if (index == 2)
                {
                    gameManager.startChoosingForTutorialPath(new ChooseTutorialPath.TutorialPathSettings(){autoRotate = true,
                                                                                                goalCell = new Vector2(24, 11),
                                                                                                goalCellRotation = 270});
                    verticalFinger = OverlayManager.m.SpawnTutorialArrow(new Vector3(24, 0, 11));
                }
                else
                {
                    // Index 3 is also the fallback for any other index, and it shows the
                    // movement-mode tip as well.
                    gameManager.startChoosingForTutorialPath(new ChooseTutorialPath.TutorialPathSettings(){autoRotate = true,
                                                                                                goalCell = new Vector2(24, 10),
                                                                                                goalCellRotation = 270});
                    verticalFinger = OverlayManager.m.SpawnTutorialArrow(new Vector3(24, 0, 10));

                    TutorialManager.i.SetText("tMovementMode");
                }
            }
            else if (TutorialManager.i.tutorialTurn == 2)
            {
                if (index == 0)
                {
                    gameManager.startChoosingForTutorialPath(new ChooseTutorialPath.TutorialPathSettings(){autoRotate = true,
                                                                                                goalCell = new Vector2(18, 6),
                                                                                                goalCellRotation = 285});
                    verticalFinger = OverlayManager.m.SpawnTutorialArrow(new Vector3(18, 0, 6));
                }
                else if (index == 1)
                {
                    gameManager.startChoosingForTutorialPath(new ChooseTutorialPath.TutorialPathSettings(){autoRotate = true,
                                                                                                goalCell = new Vector2(18, 13),
                                                                                                goalCellRotation = 271});
                    verticalFinger = OverlayManager.m.SpawnTutorialArrow(new Vector3(18, 0, 13));
                }
                else if (index == 2)
                {
                    gameManager.startChoosingForTutorialPath(new ChooseTutorialPath.TutorialPathSettings(){autoRotate = true,
                                                                                                goalCell = new Vector2(23, 16),
                                                                                                goalCellRotation = 285});
                    verticalFinger = OverlayManager.m.SpawnTutorialArrow(new Vector3(23, 0, 16));
                }
                else
                {
                    gameManager.startChoosingForTutorialPath(new ChooseTutorialPath.TutorialPathSettings(){autoRotate = true,
                                                                                                goalCell = new Vector2(23, 8),
                                                                                                goalCellRotation = 270});
                    verticalFinger = OverlayManager.m.SpawnTutorialArrow(new Vector3(23, 0, 8));
                }
            }
            else if (TutorialManager.i.tutorialTurn == 3)
            {
                // Turn 3 paths do not auto-rotate, and soldier 0's settings leave goalCellRotation
                // at its default.
                if (index == 0)
                {
                    gameManager.startChoosingForTutorialPath(new ChooseTutorialPath.TutorialPathSettings(){goalCell = new Vector2(16,12)});
                    verticalFinger = OverlayManager.m.SpawnTutorialArrow(new Vector3(16, 0, 12));
                }
                else if (index == 1)
                {
                    gameManager.startChoosingForTutorialPath(new ChooseTutorialPath.TutorialPathSettings(){goalCell = new Vector2(15, 16),
                                                                                                goalCellRotation = 60});
                    verticalFinger = OverlayManager.m.SpawnTutorialArrow(new Vector3(15, 0, 16));
                }
                else if (index == 2)
                {
                    gameManager.startChoosingForTutorialPath(new ChooseTutorialPath.TutorialPathSettings(){goalCell = new Vector2(23, 21),
                                                                                                goalCellRotation = 270});
                    verticalFinger = OverlayManager.m.SpawnTutorialArrow(new Vector3(23, 0, 21));
                }
                else
                {
                    gameManager.startChoosingForTutorialPath(new ChooseTutorialPath.TutorialPathSettings(){goalCell = new Vector2(21, 12),
                                                                                                goalCellRotation = 320});
                    verticalFinger = OverlayManager.m.SpawnTutorialArrow(new Vector3(21, 0, 12));
                }
            }
            else if (TutorialManager.i.tutorialTurn == 4)
            {
                // Turn 4 adds one mid-path placement with its own rotation, taken from cell (x, y)
                // of grid 0, before the goal.
                List<CharacterPlacement> ml = new List<CharacterPlacement>();
                
                if (index == 0)
                {
                    ml.Add(new CharacterPlacement(GridManager.gridManager.grids[0][15, 14],270));
                    gameManager.startChoosingForTutorialPath(new ChooseTutorialPath.TutorialPathSettings(){goalCell = new Vector2(14,21),
                                                                                                goalCellRotation = 270,
                                                                                                midLineRotations = ml});
                    verticalFinger = OverlayManager.m.SpawnTutorialArrow(new Vector3(14, 0, 21));
                }
                else if (index == 1)
                {
                    ml.Add(new CharacterPlacement(GridManager.gridManager.grids[0][19, 23],270));
                    gameManager.startChoosingForTutorialPath(new ChooseTutorialPath.TutorialPathSettings(){goalCell = new Vector2(18,30),
                                                                                                goalCellRotation = 250,
                                                                                                midLineRotations = ml});
                    verticalFinger = OverlayManager.m.SpawnTutorialArrow(new Vector3(18, 0, 30));
                }
                else if (index == 2)
                {
                    ml.Add(new CharacterPlacement(GridManager.gridManager.grids[0][20, 20],0));
                    gameManager.startChoosingForTutorialPath(new ChooseTutorialPath.TutorialPathSettings(){goalCell = new Vector2(17, 21),
                                                                                                goalCellRotation = 270,
                                                                                                midLineRotations = ml});
                    verticalFinger = OverlayManager.m.SpawnTutorialArrow(new Vector3(17, 0, 21));
                }
                else
                {
                    ml.Add(new CharacterPlacement(GridManager.gridManager.grids[0][19, 12],0));
                    gameManager.startChoosingForTutorialPath(new ChooseTutorialPath.TutorialPathSettings(){goalCell = new Vector2(12, 15),
                                                                                                goalCellRotation = 300,
                                                                                                midLineRotations = ml});
                    verticalFinger = OverlayManager.m.SpawnTutorialArrow(new Vector3(12, 0, 15));
                }
            }
        }
    }

    /// <summary>
    /// Instantiates two sets of four portraits from the MugFlat prefab, each using the material
    /// named after the soldier's portrait value; portrait 3, for example, loads Portraits/Mug3. One
    /// set replaces soldierPortraits under the X-out holders and the other fills
    /// doorEntryManager.portraits, both with the same local pose. SetupTutorial and
    /// flashActiveSoldierMug read soldierPortraits, so this must run before them.
    /// </summary>
    public void loadSoldierPortraits()
    {
        soldierPortraits = new UITexture[4];
        for (int i = 0; i < 4; ++i)
        {
            var portraitObject = UnityEngine.Object.Instantiate(Resources.Load("Portraits/MugFlat", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
            UITexture sp = portraitObject.GetComponent<UITexture>();
            sp.material = Resources.Load("Portraits/Mug" + gameManager.playerCharacters[i].myInfo.portrait.ToString(), typeof(Material)) as Material;
            sp.transform.parent = soldierXOuts[i].transform.parent;
            sp.transform.localPosition = new Vector3(-5, 70, 12);
            sp.transform.localEulerAngles = Vector3.zero;
            sp.transform.localScale = new Vector3(100, 100, 100);
            soldierPortraits[i] = sp;
        }

        doorEntryManager.portraits = new UITexture[4];
        for (int i = 0; i < 4; ++i)
        {
            var portraitObject = UnityEngine.Object.Instantiate(Resources.Load("Portraits/MugFlat", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
            UITexture sp = portraitObject.GetComponent<UITexture>();
            sp.material = Resources.Load("Portraits/Mug" + gameManager.playerCharacters[i].myInfo.portrait.ToString(), typeof(Material)) as Material;
            sp.transform.parent = doorEntryManager.pieceOfShitXThings[i].transform.parent;
            sp.transform.localPosition = new Vector3(-5, 70, 12);
            sp.transform.localEulerAngles = Vector3.zero;
            sp.transform.localScale = new Vector3(100, 100, 100);
            doorEntryManager.portraits[i] = sp;
        }
    }

    /// <summary>
    /// Called every frame in the tutorial. The flashing soldier's portrait is white and its overlay
    /// pulses, the others are grey with clear overlays, and the pointer follows the target.
    /// </summary>
    public void flashActiveSoldierMug()
    {
        for (int i = 0; i < 4; ++i)
        {
            if (i == currentlyFlashingSoldierMug)
            {
                // PingPong with length 0.5 runs from 0 to 0.5 and back, so the overlay only lerps
                // halfway from half-transparent white toward clear.
                soldierFlashies[i].color = Color.Lerp(new Color(1, 1, 1, 0.5f), new Color(0, 0, 0, 0.0f), Mathf.PingPong(GarnotixTimer.time, .5f));
                soldierPortraits[i].color = Color.white;
                // The pointer swings 20 units, x moving between -180 and -160, and y steps 180 per
                // slot: soldier 3 at 260 and soldier 0 at -280.
                funFinger.transform.localPosition = new Vector3(-180+ (Mathf.PingPong(GarnotixTimer.time, 1f) * 20), 260 + 180 * (i - 3), 90);
            }
            else
            {
                soldierPortraits[i].color = Color.grey;
                soldierFlashies[i].color = Color.clear;
            }
        }
        // Target 5 matches no portrait in the loop, so all four turn grey while the breach button
        // pulses and the pointer sits at y -354.
        if (currentlyFlashingSoldierMug == 5)
        {
            //this isn't a mug, this is the button to breach boys
            breachButtonBackground.color = Color.Lerp(new Color(0.984375f, 0.6796875f, 0.03515625f), Color.grey, Mathf.PingPong(GarnotixTimer.time, 1f));
            funFinger.transform.localPosition = new Vector3(-180 + (Mathf.PingPong(GarnotixTimer.time, 1f) * 20), -354, 90);
        }
    }

    /// <summary>
    /// Tactic and item buttons respond only in these two states.
    /// </summary>
    private bool ableToSelectTactic()
    {
        return ((gameManager.state == GameManager.GameState.ChoosingForTactic
                || gameManager.state == GameManager.GameState.FocusedOnSoldier));
    }

    /// <summary>
    /// Starts the action for the item slot recorded in soldierCurrInv for the focused soldier.
    /// Grenades start grenade targeting, the listed consumables start item use, and other types
    /// only refresh the buttons. A missing item, or an index other than 0 or 1, returns early.
    /// </summary>
    public void HandleItemSelection()
    {
        PlayerCharacter pc = GameManager.m.currentlyFocusedOnSoldier;
        // Both slot branches either assign this from the item or return, so the initial
        // Defibrillator value never reaches the checks below.
        EquipmentPiece.ConsumableType consumableType = EquipmentPiece.ConsumableType.Defibrillator;

        // Starts as itemOne and is replaced by itemTwo for slot two; it is only used when the type
        // is Grenade.
        Grenade g = pc.itemOne as Grenade;
        if (soldierCurrInv[currentMan] == 0)
        {
            if (pc.itemOne == null)
            {
                return;
            }
            else
            {
                consumableType = pc.itemOne.consumableType;
            }
        }
        else if (soldierCurrInv[currentMan] == 1)
        {
            if (pc.itemTwo == null)
            {
                return;
            }
            else
            {
                g = pc.itemTwo as Grenade;
                consumableType = pc.itemTwo.consumableType;
            }
        }
        else
        {
            return;
        }

        if (consumableType == EquipmentPiece.ConsumableType.Grenade)
        {
            if (gameManager.currentTactic != null)
            {
                gameManager.currentTactic.cancel();
            }
            if (g.behavior == Grenade.GrenadeBehavior.Flashbang)
            { 
                gameManager.startChoosingForUseGrenade(true);
            }
            else
            {
                gameManager.startChoosingForUseGrenade(false); 
            }
        }
        else if (consumableType == EquipmentPiece.ConsumableType.EnergyDrink
                 || consumableType == EquipmentPiece.ConsumableType.Medpack
                 || consumableType == EquipmentPiece.ConsumableType.LargeMedpack
                 || consumableType == EquipmentPiece.ConsumableType.Sniper)
        {
            // Reselecting a consumable while already using one keeps the existing tactic.
            // Otherwise any current tactic is cancelled and item use starts.
            if (pc.tacticVariation != Character.TacticVariation.UseConsumable || gameManager.currentTactic == null)
            {
                if (gameManager.currentTactic != null)
                {
                    gameManager.currentTactic.cancel();
                }
                gameManager.startChoosingForUseItem();
            }
        }
        ToggleActiveTacticVariation(currentMan);
    }

    /// <summary>
    /// Moves the active-soldier tab to a slot height, or hides it for -1. Soldiers 0 to 3 map to
    /// slot 3 minus their reorderer location: location 3 gives slot 0 and location 0 gives slot 3.
    /// Values of 4 and up index squadTabYs directly.
    /// </summary>
    public void ToggleActiveSoldierMug(int activeIndex)
    {
        if (activeIndex == -1)
        {
            squadTabs[0].SetActive(false);
        }
        else
        {
            if (activeIndex < 4)
            {
                // The reorderer is initialised the first time a soldier is mapped while its
                // location table still has fewer than four entries.
                if (doorEntryManager.reorderer.portraitLocations.Length < 4)
                {
                    doorEntryManager.reorderer.Init();
                }
                activeIndex = 3 - doorEntryManager.reorderer.portraitLocations[activeIndex];
            }
            targetSquadTabY = squadTabYs[activeIndex];
            squadTabs[0].transform.localPosition = new Vector3(squadTabs[0].transform.localPosition.x, targetSquadTabY,
                                                               squadTabs[0].transform.localPosition.z);
            squadTabs[0].SetActive(true);
        }
    }

    /// <summary>
    /// Header, a coloured slash separator built with rich-text colour markup, then the phase name.
    /// The action-phase variant below differs only in the phase string.
    /// </summary>
    public void setCommandPanelTextChoosingDoors()
    {
        commandPanelText.text = LocStrings.strings["commandPanel"].ToUpper() + " ";
        
        commandPanelText.text += "<color=#" + LocalizedUILabel.ColorToHex(new Color(0.984375f, 0.6796875f, 0.03515625f)) + ">/</color> " + LocStrings.strings["choosingDoors"].ToUpper();
    }

    public void setCommandPanelTextActionPhase()
    {
        commandPanelText.text = LocStrings.strings["commandPanel"].ToUpper() + " ";
        commandPanelText.text += "<color=#" + LocalizedUILabel.ColorToHex(new Color(0.984375f, 0.6796875f, 0.03515625f)) + ">/</color> " + LocStrings.strings["actionPhase"].ToUpper();
    }
    /// <summary>
    /// Rebuilds the panel from the header every time. During a replay the replay label replaces
    /// everything; with no soldier only the header remains. Otherwise the upper-cased soldier name
    /// follows, plus a bracketed label for the tactic variation. A variation without a case, such
    /// as MoveMoraleBoost, gets no bracket.
    /// </summary>
    public void updateCommandPanelText()
    {
        commandPanelText.text = LocStrings.strings["commandPanel"].ToUpper() + " ";

        if (gameManager.doingInstantReplay)
        {
            commandPanelText.text += "<color=#" + LocalizedUILabel.ColorToHex(new Color(0.9453125f, 0.43359375f, 0.12890625f)) + ">/</color>";
            commandPanelText.text += " " + LocStrings.strings["instantReplay"].ToUpper();
            return;
        }

        if (currentMan >= 0)
        {
            commandPanelText.text += "<color=#" + LocalizedUILabel.ColorToHex(new Color(0.9453125f, 0.43359375f, 0.12890625f)) + ">/</color>";
            commandPanelText.text += " " + gameManager.playerCharacters[currentMan].myInfo.FullName.ToUpper();
            
        }
        else
        {
            return;
        }

        Character.TacticVariation variation = gameManager.playerCharacters[currentMan].tacticVariation;
        switch (variation)
        {
            case Character.TacticVariation.HoldPosition:
                commandPanelText.text += " (" + LocStrings.strings["holdingPosition"].ToUpper() + ")";
                break;
            case Character.TacticVariation.WedgeDoor:
                commandPanelText.text += " (" + LocStrings.strings["doorWedgeUse"].ToUpper() + ")";
                break;
            case Character.TacticVariation.Move:
                commandPanelText.text += " (" + LocStrings.strings["moving"].ToUpper() + ")";
                break;
            case Character.TacticVariation.HalfSpeed:
                commandPanelText.text += " (" + LocStrings.strings["movingHalfSpeed"].ToUpper() + ")";
                break;
            case Character.TacticVariation.Sprint:
                commandPanelText.text += " (" + LocStrings.strings["sprintUse"].ToUpper() + ")";
                break;
            case Character.TacticVariation.Ghost:
                commandPanelText.text += " (" + LocStrings.strings["ghostUse"].ToUpper() + ")";
                break;
            case Character.TacticVariation.DrawFire:
                commandPanelText.text += " (" + LocStrings.strings["drawFireUse"].ToUpper() + ")";
                break;
            case Character.TacticVariation.FirstShot:
                commandPanelText.text += " (" + LocStrings.strings["firstShotUse"].ToUpper() + ")";
                break;
            case Character.TacticVariation.Surprise:
                commandPanelText.text += " (" + LocStrings.strings["surpriseUse"].ToUpper() + ")";
                break;
            case Character.TacticVariation.Reload:
                commandPanelText.text += " (" + LocStrings.strings["reloading"].ToUpper() + ")";
                break;
            case Character.TacticVariation.ThrowAndGo:
                commandPanelText.text += " (" + LocStrings.strings["throwAndGoUse"].ToUpper() + ")";
                break;
            case Character.TacticVariation.CatchTactic:
                commandPanelText.text += " (" + LocStrings.strings["catchUse"].ToUpper() + ")";
                break;
            case Character.TacticVariation.Stabilize:
                commandPanelText.text += " (" + LocStrings.strings["stabilizeUse"].ToUpper() + ")";
                break;
            case Character.TacticVariation.Regeneration:
                commandPanelText.text += " (" + LocStrings.strings["regenerationUse"].ToUpper() + ")";
                break;
            case Character.TacticVariation.Suppression:
                commandPanelText.text += " (" + LocStrings.strings["suppressingFireUse"].ToUpper() + ")";
                break;
            case Character.TacticVariation.UseConsumable:
                // Consumable labels depend on the selected item's type, and a type without a case
                // adds nothing.
                switch (GameManager.m.playerCharacters[currentMan].SelectedItem.consumableType)
                {
                    case EquipmentPiece.ConsumableType.EnergyDrink:
                        commandPanelText.text += " (" + LocStrings.strings["energyDrinkUse"].ToUpper() + ")";
                        break;
                    case EquipmentPiece.ConsumableType.Medpack:
                        commandPanelText.text += " (" + LocStrings.strings["medpackUse"].ToUpper() + ")";
                        break;
                    case EquipmentPiece.ConsumableType.LargeMedpack:
                        commandPanelText.text += " (" + LocStrings.strings["largeMedpackUse"].ToUpper() + ")";
                        break;
                    case EquipmentPiece.ConsumableType.Sniper:
                        commandPanelText.text += " (" + LocStrings.strings["sniperUse"].ToUpper() + ")";
                        break;
                }
                break;
            case Character.TacticVariation.UseGrenade:
                // A selected item that is not a Grenade adds no label.
                Grenade g = GameManager.m.playerCharacters[currentMan].SelectedItem as Grenade;
                if (g != null)
                {
                    if (g.behavior == Grenade.GrenadeBehavior.Flashbang)
                    {
                        commandPanelText.text += " (" + LocStrings.strings["flashbangUse"].ToUpper() + ")";
                    }
                    else
                    {
                        commandPanelText.text += " (" + LocStrings.strings["fragGrenadeUse"].ToUpper() + ")";
                    }
                }
                break;
            case Character.TacticVariation.Unassigned:
                commandPanelText.text += " (" + LocStrings.strings["awaitingAssignment"].ToUpper() + ")";
                break;
        }
    }

    /// <summary>
    /// Rebuilds the tactic and item option buttons for one soldier: availability X-outs, icons,
    /// scales and captions per specialisation and carried items, then the squad bar. The three
    /// slider icons refreshed first use currentMan, not activeIndex.
    /// </summary>
    public void ToggleActiveTacticVariation(int activeIndex)
    {
        updateInvSlideIcon();
        updateMoveSlideIcon();
        updateTacSlideIcon();

        PlayerCharacter pc = gameManager.playerCharacters[activeIndex];
        // Unity's object test, false for a missing or destroyed character.
        if (!pc)
        {
            return;
        }

        // Tactic one starts enabled, and the specialisation branches below cross it out when it
        // cannot be used. Tactic two follows isFinalTacticAvailable, although some branches hide
        // it again.
        tactic1ButtonIcon.enabled = true;
        tac1Text.gameObject.SetActive(true);
        bool foundFinalTactic = pc.isFinalTacticAvailable;
        if (!foundFinalTactic)
        {
            tacXOut2.SetActive(true);
            tactic2ButtonIcon.enabled = false;
            tacButton2.GetComponent<NGUI_TacOverlayButton>().disable();
            tac2Text.gameObject.SetActive(false);
        }
        else
        {
            tacXOut2.SetActive(false);
            tactic2ButtonIcon.enabled = true;
            tacButton2.GetComponent<NGUI_TacOverlayButton>().disabled = false;
            tac2Text.gameObject.SetActive(true);
        }

        if (pc.itemTwo == null)
        {
            invXOut2.SetActive(true);
            inv2ButtonIcon.enabled = false;
            invButton2.GetComponent<NGUI_TacOverlayButton>().disable();
            inv2Text.gameObject.SetActive(false);
        }
        else
        {
            invXOut2.SetActive(false);
            inv2ButtonIcon.enabled = true;
            invButton2.GetComponent<NGUI_TacOverlayButton>().disabled = false;
            inv2Text.gameObject.SetActive(true);
        }

        // A missing first item deactivates the whole button object, whereas a missing second item
        // only disables its button component.
        if (pc.itemOne == null)
        {
            invXOut1.SetActive(true);
            inv1ButtonIcon.enabled = false;
            invButton1.SetActive(false);
            inv1Text.gameObject.SetActive(false);
        }
        else
        {
            invXOut1.SetActive(false);
            inv1ButtonIcon.enabled = true;
            invButton1.GetComponent<NGUI_TacOverlayButton>().disabled = false;
            inv1Text.gameObject.SetActive(true);
        }

        switch (pc.myInfo.enumeratedSpec)
        {
            case CharacterInfo.EnumeratedSpec.Breacher:
                tactic1ButtonIcon.spriteName = "BC_Icons_throw";
                tactic1ButtonIcon.gameObject.transform.localScale = new Vector3(81, 44, 1); //new Vector3(32,22,1)*2.5
                
                tactic2ButtonIcon.spriteName = "BC_Icons_catch";
                tactic2ButtonIcon.gameObject.transform.localScale = new Vector3(40, 55, 1); //new Vector3(16,22,1)*2.5
                tac2Text.text = LocStrings.strings["catch"].ToUpper();

                // A breacher without grenades loses both tactics even when the final tactic is
                // unlocked, because both the Throw and Go and the Catch branches in ButtonPressed
                // require a grenade.
                if(!pc.HasConsumableOfType(EquipmentPiece.ConsumableType.Grenade))
                {
                    tactic1ButtonIcon.enabled = false;
                    tac1Text.gameObject.SetActive(false);
                    tacXOut1.SetActive(true);

                    tac1NotAvailableText.text = LocStrings.strings["tacticUnavailable"];
                    
                    tactic2ButtonIcon.enabled = false;
                    tac2Text.gameObject.SetActive(false);
                    tacXOut2.SetActive(true);
                }
                else
                {
                    tacXOut1.SetActive(false);
                    tac1Text.text = LocStrings.strings["throwAndGo"].ToUpper();
                }
                break;
            case CharacterInfo.EnumeratedSpec.DirectAction:
                tacXOut1.SetActive(false);
                tactic1ButtonIcon.spriteName = "BC_Icons_sprint";
                tactic1ButtonIcon.gameObject.transform.localScale = new Vector3(75, 55, 1);     //Sprint is really 30, 22
                tac1Text.text = LocStrings.strings["sprint"].ToUpper();
                tactic2ButtonIcon.spriteName = "BC_Icon_firstShot";
                tactic2ButtonIcon.gameObject.transform.localScale = new Vector3(80, 40, 1);
                tac2Text.text = LocStrings.strings["firstShot"].ToUpper();
                break;
            case CharacterInfo.EnumeratedSpec.FireteamLeader:
                tacXOut1.SetActive(false);
                tac1Text.text = LocStrings.strings["drawFire"].ToUpper();
                tactic1ButtonIcon.spriteName = "BC_Icons_drawFire";
                tactic1ButtonIcon.gameObject.transform.localScale = new Vector3(80, 40, 1); //new Vector3(32,16,1)*2.5f
                tactic2ButtonIcon.spriteName = "BC_Icons_moralBoost";
                tactic2ButtonIcon.gameObject.transform.localScale = new Vector3(55, 55, 1);     //new Vector3(22,22,1)*2.5f
                
                tac2Text.text = LocStrings.strings["moraleBoost"].ToUpper();
                break;
            case CharacterInfo.EnumeratedSpec.Intelligence:
                tactic1ButtonIcon.spriteName = "BC_Icons_doorWedge";
                tactic1ButtonIcon.gameObject.transform.localScale = new Vector3(55, 55, 1);     //new Vector3(22,22,1)*2.5
                tac1Text.text = LocStrings.strings["doorWedge"].ToUpper();

                // Door wedge availability comes from TacticHelper. When the wedge is unavailable
                // and there is no final tactic either, the slider choice drops to -1 and is
                // redrawn.
                if (TacticHelper.isWedgeDoorAvailable(pc))
                {
                    tacXOut1.SetActive(false);
                }
                else
                {
                    tactic1ButtonIcon.enabled = false;
                    tac1Text.gameObject.SetActive(false);
                    tacXOut1.SetActive(true);
                    
                    tac1NotAvailableText.text = LocStrings.strings["tacticUnavailable"];
                    
                    if (!foundFinalTactic)
                    {
                        soldierCurrTactic[currentMan] = -1;
                        updateTacSlideIcon();
                    }
                }
                

                tactic2ButtonIcon.spriteName = "BC_Icons_ghost";
                tactic2ButtonIcon.gameObject.transform.localScale = new Vector3(38, 70, 1);     //new Vector3(15,28,1)*2.5
                tac2Text.text = LocStrings.strings["ghost"].ToUpper();
                break;
            case CharacterInfo.EnumeratedSpec.Medic:
                // Stabilize needs a medpack of either size and TacticHelper's approval; otherwise
                // the first tactic is crossed out.
                if ((!pc.HasConsumableOfType(EquipmentPiece.ConsumableType.Medpack)
                 && !pc.HasConsumableOfType(EquipmentPiece.ConsumableType.LargeMedpack))
                 || !TacticHelper.isStabilizeAvailable(pc))
                {
                    tactic1ButtonIcon.enabled = false;
                    tac1Text.gameObject.SetActive(false);
                    tacXOut1.SetActive(true);
                    
                    tac1NotAvailableText.text = LocStrings.strings["tacticUnavailable"];

                }
                else
                {
                    tacXOut1.SetActive(false);
                    tactic1ButtonIcon.spriteName = "BC_Icons_stabilize";
                    tactic1ButtonIcon.gameObject.transform.localScale = new Vector3(81, 45, 1);     //new Vector3(32,18,1)*2.5
                    
                    tac1Text.text = LocStrings.strings["stabilize"].ToUpper();                    
                }

                if (foundFinalTactic)
                {
                    tactic2ButtonIcon.spriteName = "BC_Icons_regeneration";
                    tactic2ButtonIcon.gameObject.transform.localScale = new Vector3(75, 55, 1);     //new Vector3(30,22,1)*2.5
                    
                    tac2Text.text = LocStrings.strings["regeneration"].ToUpper();
                }
                break;
            case CharacterInfo.EnumeratedSpec.WeaponsSergeant:
                // A positive first-tactic cooldown crosses out suppressing fire with the cooldown
                // caption instead of the unavailable one.
                if (pc.firstTacticCooldown <= 0)
                {
                    tacXOut1.SetActive(false);
                                        
                    tactic1ButtonIcon.spriteName = "UI_ICON_suppressingFire";
                    tactic1ButtonIcon.gameObject.transform.localScale = new Vector3(55, 55, 1); //UI_ICON_suppressingFire Size: (444 x 444)
                    
                    tac1Text.text = LocStrings.strings["suppress"].ToUpper();
                }
                else
                {
                    tactic1ButtonIcon.enabled = false;
                    tac1Text.gameObject.SetActive(false);
                    tacXOut1.SetActive(true);
                    tac1NotAvailableText.text = LocStrings.strings["tacticCooldown"];
                }

                if (foundFinalTactic)
                {
                    tactic2ButtonIcon.spriteName = "BC_Icons_surprise";
                    tactic2ButtonIcon.gameObject.transform.localScale = new Vector3(20, 55, 1);     //new Vector3(8,22,1)*2.5
                    // Surprise must be both unlocked and allowed by TacticHelper; when it is
                    // unlocked but not allowed, it is crossed out.
                    if (TacticHelper.isSurpriseAvailable(pc))
                    {
                        tac2Text.text = LocStrings.strings["surprise"].ToUpper();
                    }
                    else
                    {
                        tactic2ButtonIcon.enabled = false;
                        tac2Text.gameObject.SetActive(false);
                        tacXOut2.SetActive(true);
                    }
                }
                break;
        }
        // Item icons mirror the slot contents. A sniper keeps whatever scale the icon had before,
        // because that case sets no scale.
        if (GameManager.m.playerCharacters[activeIndex].itemOne != null)
        {
            inv1ButtonIcon.enabled = true;
            switch (GameManager.m.playerCharacters[activeIndex].itemOne.consumableType)
            {
                case EquipmentPiece.ConsumableType.Grenade:
                    Grenade temp = GameManager.m.playerCharacters[activeIndex].itemOne as Grenade;
                    if (temp != null)
                    {
                        if (temp.behavior == Grenade.GrenadeBehavior.Flashbang)
                        {
                            inv1ButtonIcon.gameObject.transform.localScale = new Vector3(35, 70, 1);    //new Vector3(14,28,1)*2.5
                            inv1ButtonIcon.spriteName = "BC_Icons_flashbang";
                            inv1Text.text = LocStrings.strings["flashbang"].ToUpper();
                        }
                        else
                        {
                            inv1ButtonIcon.gameObject.transform.localScale = new Vector3(47, 60, 1);        //Grenade is really 24,28
                            inv1ButtonIcon.spriteName = "BC_Icons_grenade";
                            inv1Text.text = LocStrings.strings["fragGrenade"].ToUpper();
                        }
                    }
                    break;
                case EquipmentPiece.ConsumableType.EnergyDrink:
                    inv1ButtonIcon.spriteName = "BC_Icons_energyDrink";
                    inv1Text.text = LocStrings.strings["energyDrink"].ToUpper();
                    inv1ButtonIcon.gameObject.transform.localScale = new Vector3(25, 68, 1);    //new Vector3(10,27,1)*2.5
                    break;
                case EquipmentPiece.ConsumableType.Medpack:
                    inv1ButtonIcon.gameObject.transform.localScale = new Vector3(51, 52, 1);    //new Vector3(20,21,1)*2.5
                    inv1ButtonIcon.spriteName = "BC_Icons_medPack";
                    inv1Text.text = LocStrings.strings["medpack"].ToUpper();
                    break;
                case EquipmentPiece.ConsumableType.LargeMedpack:
                    inv1ButtonIcon.gameObject.transform.localScale = new Vector3(71, 52, 1);        //new Vector3(28,21,1)*2.5
                    inv1ButtonIcon.spriteName = "BC_Icons_large_med";
                    inv1Text.text = LocStrings.strings["largeMedpack"].ToUpper();
                    break;
                case EquipmentPiece.ConsumableType.Sniper:
                    inv1ButtonIcon.spriteName = "BC_Icons_sniper";
                    inv1Text.text = LocStrings.strings["sniper"].ToUpper();
                    break;
            }
        }
        if (GameManager.m.playerCharacters[activeIndex].itemTwo != null)
        {
            inv2ButtonIcon.enabled = true;
            switch (GameManager.m.playerCharacters[activeIndex].itemTwo.consumableType)
            {
                case EquipmentPiece.ConsumableType.Grenade:
                    Grenade temp = GameManager.m.playerCharacters[activeIndex].itemTwo as Grenade;
                    if (temp != null)
                    {
                        if (temp.behavior == Grenade.GrenadeBehavior.Flashbang)
                        {
                            inv2ButtonIcon.gameObject.transform.localScale = new Vector3(35, 70, 1);    //new Vector3(14,28,1)*2.5
                            inv2ButtonIcon.spriteName = "BC_Icons_flashbang";
                            inv2Text.text = LocStrings.strings["flashbang"].ToUpper();
                        }
                        else
                        {
                            inv2ButtonIcon.gameObject.transform.localScale = new Vector3(47, 60, 1);    //Grenade is really 24,28
                            inv2ButtonIcon.spriteName = "BC_Icons_grenade";
                            inv2Text.text = LocStrings.strings["fragGrenade"].ToUpper();
                        }
                    }
                    break;
                case EquipmentPiece.ConsumableType.EnergyDrink:
                    inv2ButtonIcon.spriteName = "BC_Icons_energyDrink";
                    inv2Text.text = LocStrings.strings["energyDrink"].ToUpper();
                    inv2ButtonIcon.gameObject.transform.localScale = new Vector3(25, 68, 1);    //new Vector3(10,27,1)*2.5
                    break;
                case EquipmentPiece.ConsumableType.Medpack:
                    inv2ButtonIcon.gameObject.transform.localScale = new Vector3(51, 52, 1);    //new Vector3(20,21,1)*2.5
                    inv2ButtonIcon.spriteName = "BC_Icons_medPack";
                    inv2Text.text = LocStrings.strings["medpack"].ToUpper();
                    break;
                case EquipmentPiece.ConsumableType.LargeMedpack:
                    inv2ButtonIcon.gameObject.transform.localScale = new Vector3(71, 52, 1);        //new Vector3(28,21,1)*2.5
                    inv2ButtonIcon.spriteName = "BC_Icons_large_med";
                    inv2Text.text = LocStrings.strings["largeMedpack"].ToUpper();
                    break;
                case EquipmentPiece.ConsumableType.Sniper:
                    inv2ButtonIcon.spriteName = "BC_Icons_sniper";
                    inv2Text.text = LocStrings.strings["sniper"].ToUpper();
                    break;
            }
        }


        // Redraws the squad bar for all four soldiers, not only activeIndex.
        UpdateManBarTactics();
    }

    /// <summary>
    /// Redraws the assignment icon in each of the four soldier boxes. Dead soldiers get the down
    /// overlay, unassigned ones the position-not-set overlay, and the rest an icon with a fixed
    /// scale per variation. A variation with no case keeps the previous sprite.
    /// </summary>
    public void UpdateManBarTactics()
    {
        for (int i = 0; i < 4; ++i)
        {
            PlayerCharacter pc = gameManager.playerCharacters[i];
            if (pc.isDead())
            {
                displaySoldierDown(i);
                
                continue;
            }
            if (pc.tacticVariation == Character.TacticVariation.Unassigned)
            {
                soldierXTexts[i].gameObject.SetActive(true);
                soldierXTexts[i].text = LocStrings.strings["positionNotSet"].ToUpper();
                squadAssignmentIcons[i].enabled = false;
                soldierXOuts[i].SetActive(true);
                continue;
            }

            soldierXTexts[i].gameObject.SetActive(false);
            squadAssignmentIcons[i].enabled = true;
            soldierXOuts[i].SetActive(false);

            switch (pc.tacticVariation)
            {
                case Character.TacticVariation.HoldPosition:
                    squadAssignmentIcons[i].spriteName = "BC_Icons_hold";
                    squadAssignmentIcons[i].transform.localScale = new Vector3(15, 21, 1);
                    break;
                case Character.TacticVariation.Move:
                    squadAssignmentIcons[i].spriteName = "BC_Icons_fullSpeed";
                    squadAssignmentIcons[i].transform.localScale = new Vector3(21, 21, 1);  //new Vector3(11,11,1)*2
                    break;
                case Character.TacticVariation.HalfSpeed:
                    squadAssignmentIcons[i].spriteName = "BC_Icons_halfSpeed";
                    squadAssignmentIcons[i].transform.localScale = new Vector3(21, 21, 1); //new Vector3(11, 10, 1) 
                    break;

                case Character.TacticVariation.Sprint:
                    squadAssignmentIcons[i].spriteName = "BC_Icons_sprint";
                    squadAssignmentIcons[i].transform.localScale = new Vector3(21, 21, 1); // new Vector3(15, 13, 1) To preserve ratio
                    break;
                case Character.TacticVariation.Ghost:
                    squadAssignmentIcons[i].spriteName = "BC_Icons_ghost";
                    squadAssignmentIcons[i].transform.localScale = new Vector3(11, 21, 1); // new Vector3(12, 34, 1)
                    break;
                case Character.TacticVariation.Regeneration:
                    squadAssignmentIcons[i].spriteName = "BC_Icons_regeneration";
                    squadAssignmentIcons[i].transform.localScale = new Vector3(21, 21, 1); // new Vector3(15, 15, 1)
                    break;
                case Character.TacticVariation.CatchTactic:
                    squadAssignmentIcons[i].spriteName = "BC_Icons_catch";
                    squadAssignmentIcons[i].transform.localScale = new Vector3(17, 21, 1); // new Vector3(8, 11, 1)*2.2f.
                    break;
                case Character.TacticVariation.Reload:
                    squadAssignmentIcons[i].spriteName = "UI_Icon_reload";
                    squadAssignmentIcons[i].transform.localScale = new Vector3(15, 21, 1); // new Vector3(13, 14, 1)
                    break;
                case Character.TacticVariation.MoveMoraleBoost:
                    squadAssignmentIcons[i].spriteName = "BC_Icons_moralBoost";
                    squadAssignmentIcons[i].transform.localScale = new Vector3(22, 21, 1); // new Vector3(13, 15, 1)
                    break;
                case Character.TacticVariation.DrawFire:
                    squadAssignmentIcons[i].spriteName = "BC_Icons_drawFire";
                    squadAssignmentIcons[i].transform.localScale = new Vector3(23, 18, 1); // new Vector3(14, 12, 1)
                    break;
                case Character.TacticVariation.FirstShot:
                    squadAssignmentIcons[i].spriteName = "BC_Icon_firstShot";
                    squadAssignmentIcons[i].transform.localScale = new Vector3(22, 11, 1);  //new Vector3(16, 10, 1)
                    break;
                case Character.TacticVariation.Surprise:
                    squadAssignmentIcons[i].spriteName = "BC_Icons_surprise";
                    squadAssignmentIcons[i].transform.localScale = new Vector3(10, 21, 1); // new Vector3(8, 22, 1)
                    break;
                case Character.TacticVariation.Stabilize:
                    squadAssignmentIcons[i].spriteName = "BC_Icons_stabilize";
                    squadAssignmentIcons[i].transform.localScale = new Vector3(21, 21, 1); // new Vector3(19, 20, 1)
                    break;
                case Character.TacticVariation.Suppression:
                    squadAssignmentIcons[i].spriteName = "UI_ICON_suppressingFire";
                    squadAssignmentIcons[i].transform.localScale = new Vector3(15,21,1); // new Vector3(13, 13, 1)
                    break;
                case Character.TacticVariation.ThrowAndGo:
                    squadAssignmentIcons[i].spriteName = "BC_Icons_throw";
                    squadAssignmentIcons[i].transform.localScale = new Vector3(21, 21, 1);  //"new Vector3(10, 22, 1)
                    break;
                case Character.TacticVariation.WedgeDoor:
                    squadAssignmentIcons[i].spriteName = "BC_Icons_doorWedge";
                    squadAssignmentIcons[i].transform.localScale = new Vector3(21, 21, 1);  //new Vector3(10, 10, 1)
                    break;
                case Character.TacticVariation.UseConsumable:
                    // UseConsumable reads SelectedItem, so the soldier must have an item selected.
                    switch (GameManager.m.playerCharacters[i].SelectedItem.consumableType)
                    {
                        case EquipmentPiece.ConsumableType.EnergyDrink:
                            squadAssignmentIcons[i].spriteName = "BC_Icons_energyDrink";
                            squadAssignmentIcons[i].transform.localScale = new Vector3(10, 22, 1);   //new Vector3(9, 19, 1)
                            break;
                        case EquipmentPiece.ConsumableType.Medpack:
                            squadAssignmentIcons[i].spriteName = "BC_Icons_medPack";
                            squadAssignmentIcons[i].transform.localScale = new Vector3(20, 21, 1);   //new Vector3(18, 18, 1)
                            break;
                        case EquipmentPiece.ConsumableType.LargeMedpack:
                            squadAssignmentIcons[i].spriteName = "BC_Icons_large_med";
                            squadAssignmentIcons[i].transform.localScale = new Vector3(25, 19, 1);   //new Vector3(23, 17, 1)
                            break;
                        case EquipmentPiece.ConsumableType.Sniper:
                            squadAssignmentIcons[i].spriteName = "BC_Icons_sniper";
                            squadAssignmentIcons[i].transform.localScale = new Vector3(15, 21, 1);   //new Vector3(12, 15, 1)
                            break;
                    }
                    break;
                case Character.TacticVariation.UseGrenade:
                    // UseGrenade picks the slot from soldierCurrInv: index 1 means itemTwo, and
                    // anything else means itemOne.
                    Grenade g = GameManager.m.playerCharacters[i].itemOne as Grenade;
                    if (soldierCurrInv[i] == 1)
                    {
                        g = GameManager.m.playerCharacters[i].itemTwo as Grenade;
                    }
                    if (g != null)
                    {
                        if (g.behavior == Grenade.GrenadeBehavior.Flashbang)
                        {
                            squadAssignmentIcons[i].spriteName = "BC_Icons_flashbang";
                            squadAssignmentIcons[i].transform.localScale = new Vector3(11, 21, 1);  //new Vector3(6, 14, 1)
                        }
                        else
                        {
                            squadAssignmentIcons[i].spriteName = "BC_Icons_grenade";
                            squadAssignmentIcons[i].transform.localScale = new Vector3(15, 18, 1);   //new Vector3(12, 14, 1)
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Redraws four health displays from visualHealth. A soldier is drawn as down only when dead
    /// and visualHealth has reached 0; until then the normal path keeps drawing their bar.
    /// </summary>
    public void UpdateSoldierHealthOverlays()
    {
        for (int i = 0; i < 4; ++i)
        {
            PlayerCharacter pc = gameManager.playerCharacters[i];
            Vector3 temp = squadHealthTicks[i].localPosition;
            if (pc.isDead() && pc.visualHealth == 0)
            {
                soldierPortraits[i].color = Color.gray;
                
                displaySoldierDown(i);

                squadAssignmentIcons[i].enabled = false;
                
                squadHealthBars[i].color = new Color(0.87109375f, 0.01953125f, 0);

                squadHealthTicks[i].localPosition = new Vector3(healthTickLocalXMin, temp.y, temp.z);
                squadHealthSexyLines[i].localScale = new Vector3(2, 1, 1);
                continue;
            }
                PlayerCharacter pc2 = GameManager.m.playerCharacters[i];
                soldierPortraits[i].color = Color.white;
                // The X-out stays only during planning for an unassigned soldier. In any other
                // phase, or once assigned, it is hidden.
                if (!gameManager.isPlanningPhase() || pc2.tacticVariation != Character.TacticVariation.Unassigned)
                {
                    soldierXTexts[i].gameObject.SetActive(false);
                    soldierXOuts[i].SetActive(false);
                }
            // Example: 30 of 100 gives 0.3. The bands are below 0.25, 0.25 up to 0.75, and 0.75 or
            // above, and each gets its own colour.
            float healthRatio = (float)pc.visualHealth / pc.maxHealth;
            if (healthRatio < .75f)
            {
                if (healthRatio < .25f)
                {
                    squadHealthBars[i].color = new Color(0.87109375f, 0.01953125f, 0);         //DFF05FF
                }
                else
                {
                    squadHealthBars[i].color = new Color(0.92578125f, 1, 0);
                }
            }
            else
            {
                squadHealthBars[i].color = new Color(0.55859375f, 0.87890625f, 0);            //8FE000FF
            }
            // The line's y scale runs from 1 at zero health to 65 at full health; 0.3 gives 1 +
            // 0.3 × 64 = 20.2.
            squadHealthSexyLines[i].localScale = new Vector3(2, Mathf.Lerp(1, 65, healthRatio), 1);

            // Tick x for the same example: -21 + 0.3 × 63 = -2.1.
            squadHealthTicks[i].localPosition = new Vector3(healthTickLocalXMin + (healthRatio * (healthTickLocalXMax - healthTickLocalXMin)), temp.y, temp.z);
        }
    }

    /// <summary>
    /// Shows the bomb HUD only in a defusal mission. Rows from bombs.Length up to 2 are hidden, so
    /// with one bomb rows 1 and 2 go. bombs must hold no more than three entries to fit the three
    /// rows.
    /// </summary>
    public void hideAppropriateBombStuff()
    {
        if (GameManager.m.doingBombDefusal())
        {
            bombHealthStuff.SetActive(true);
            for (int i = GameManager.m.bombs.Length; i < 3; ++i)
            {
                bombHealthBars[i].transform.parent.gameObject.SetActive(false);
            }
            UpdateBombHealthOverlays();
        }
        else
        {
            bombHealthStuff.SetActive(false);
        }
    }

    /// <summary>
    /// For each bomb, a finished defusal swaps the bar and tick for the defused text; otherwise the
    /// bar shows progress.
    /// </summary>
    public void UpdateBombHealthOverlays()
    {
        for (int i = 0; i < GameManager.m.bombs.Length; ++i)
        {
            Bomb bomb = GameManager.m.bombs[i];
            Vector3 temp = bombHealthTicks[i].localPosition;
            if (bomb.visualTimeLeftToDefuse <= 0)
            {
                bombHealthBars[i].gameObject.SetActive(false);
                bombHealthTicks[i].gameObject.SetActive(false);
                bombDefusedTexts[i].gameObject.SetActive(true);
            }
            else
            {
                bombHealthBars[i].gameObject.SetActive(true);
                bombHealthTicks[i].gameObject.SetActive(true);
                bombDefusedTexts[i].gameObject.SetActive(false);
                

                // Progress grows as the time left to defuse runs down: a total of 10 with 4 left
                // gives 0.6. The same three colour bands as health apply, so little progress shows
                // the low-health colour.
                float valRatio = 1 - (bomb.visualTimeLeftToDefuse / bomb.timeToDefuseTotal);
                if (valRatio < .75f)
                {
                    if (valRatio < .25f)
                    {
                        bombHealthBars[i].color = new Color(0.87109375f, 0.01953125f, 0); //DFF05FF
                    }
                    else
                    {
                        bombHealthBars[i].color = new Color(0.92578125f, 1, 0);
                    }
                }
                else
                {
                    bombHealthBars[i].color = new Color(0.55859375f, 0.87890625f, 0); //8FE000FF
                }
                // At 0.6 the tick sits at -10 + 0.6 × 103 = 51.8 and the bar's x scale becomes 63.
                bombHealthTicks[i].localPosition = new Vector3(bombTickLocalXMin + (valRatio * (bombTickLocalXMax - bombTickLocalXMin)), temp.y, temp.z);
                
                bombHealthBars[i].transform.localScale = new Vector3(valRatio * bombHealthBarMaxXScale, bombHealthBars[i].transform.localScale.y, bombHealthBars[i].transform.localScale.z);
            }
        }
    }

    /// <summary>
    /// Clears any pending item pick, marks the sidebar as out, and tweens it to x 5 over 0.3
    /// seconds regardless of time scale. choicesOut runs when it arrives.
    /// </summary>
    public void slideOutChoices()
    {
        giveUpOnChoosingGrenade();
        choicesSlidOut = true;
        iTween.MoveTo(sidebar, iTween.Hash("position", new Vector3(5, 9.39232f, -212), "time", (float)0.3,
                                            "easetype", iTween.EaseType.easeOutQuad, "isLocal", true,
                                            "ignoretimescale",true,
                                            "oncomplete","choicesOut",
                                            "oncompletetarget",this.gameObject));
    }

    /// <summary>
    /// Arrival callback. The move slider and the close button always appear; the tactic and
    /// inventory sliders appear only if their sprites are enabled, which the slide-icon updaters
    /// turn off when nothing is available.
    /// </summary>
    public void choicesOut()
    {
        moveSlideOutButton.SetActive(true);
        slideInButton.SetActive(true);
        if (tacSlideOutSprite.enabled)
        {
            tacSlideOutButton.SetActive(true);
        }
        if (invSlideOutSprite.enabled)
        {
            invSlideOutButton.SetActive(true);
        }
    }

    public void toggleOut()
    {
        choicesToggleButton.SetActive(true);
    }

    /// <summary>
    /// Makes both tactic buttons clickable and white again and clears all three pending picks,
    /// including the medkit one.
    /// </summary>
    public void giveUpOnChoosingGrenade()
    {
        NGUI_TacOverlayButton temp = tacButton1.GetComponent<NGUI_TacOverlayButton>();
        temp.disabled = false;
        temp.MakeBackgroundWhite();
        choosingThrowAndGoGrenade = false;

        NGUI_TacOverlayButton temp2 = tacButton2.GetComponent<NGUI_TacOverlayButton>();
        temp2.disabled = false;
        temp2.MakeBackgroundWhite();
        choosingCatchGrenade = false;
        choosingStabilizeMedkit = false;
    }

    /// <summary>
    /// Closes the menus in two passes. The first call starts the slide-in of every open or visible
    /// sub-menu and leaves slidingAllIn set, and each sub-menu's last slide-in callback calls this
    /// method again. Once no sub-menu is open and the sidebar is out, all option buttons are hidden
    /// and the sidebar tweens to x 300. Example: with the tactic menu open, the first call starts
    /// its slide-in, and the call from tacOption1In closes the sidebar.
    /// </summary>
    public void slideInChoices()
    {
        giveUpOnChoosingGrenade();
        slidingAllIn = true;
        bool notSlidingAnyActionsIn = true;
        
        // A holder that is still active counts as open even after its flag was cleared, so a
        // slide-in already under way also holds off the final close.
        if (moveOptionsOut || moveButton1.transform.parent.gameObject.activeSelf)
        {
            slideInMoveOptions();
            notSlidingAnyActionsIn = false;
        }
        if (tacticOptionsOut || tacButton1.transform.parent.gameObject.activeSelf)
        {
            slideInTacOptions();
            notSlidingAnyActionsIn = false;
        }
        if (invOptionsOut || invButton1.transform.parent.gameObject.activeSelf)
        {
            slideInInvOptions();
            notSlidingAnyActionsIn = false;
        }
        if (notSlidingAnyActionsIn && choicesSlidOut)
        {
            slidingAllIn = false;
            moveSlideOutButton.SetActive(false);
            tacSlideOutButton.SetActive(false);
            invSlideOutButton.SetActive(false);

            slideInButton.SetActive(false);

            moveButton1.SetActive(false);
            moveButton2.SetActive(false);
            moveButton3.SetActive(false);

            tacButton1.SetActive(false);
            tacButton2.SetActive(false);
            invButton1.SetActive(false);
            choicesSlidOut = false;
            iTween.MoveTo(sidebar, iTween.Hash("position", new Vector3(300, 9.39232f, -212), "time", (float)0.3,
                                                "easetype", iTween.EaseType.easeOutQuad, "isLocal", true,
                                                "ignoretimescale", true));
        }
    }

    /// <summary>
    /// Only closes. With the sidebar already in, the press does nothing and plays no sound.
    /// </summary>
    public void togglePressed()
    {
        if (choicesSlidOut)
        {
            playButtonSound();
            slideInChoices();
        }
    }

    /// <summary>
    /// Starts a three-step cascade. Holder one starts at the slider's x and tweens to -304 in 0.1
    /// seconds; its callback moveOption1Out starts holder two from holder one's x toward -406, and
    /// the chain continues to -508. Each button is activated only after its holder arrives.
    /// </summary>
    public void slideOutMoveOptions()
    {
        if (!moveOptionsOut)
        {
            moveSlideOutTabs.SetActive(false);
            moveOptionsOut = true;
            moveButton1.transform.parent.gameObject.SetActive(true);
            Vector3 temp = moveButton1.transform.parent.localPosition;
            moveButton1.transform.parent.localPosition = new Vector3(moveSlideOutButton.transform.parent.localPosition.x, temp.y, temp.z);
            Vector3 back1 = new Vector3(-304, temp.y, temp.z);
            
            iTween.MoveTo(moveButton1.transform.parent.gameObject, iTween.Hash("position", back1, "time", (float)0.1,
                                                                               "easetype", iTween.EaseType.easeOutQuad,
                                                                               "isLocal", true,
                                                                               "ignoretimescale",true,
                                                                               "oncomplete","moveOption1Out",
                                                                               "oncompletetarget",this.gameObject));
        }
    }

    public void moveOption1Out()
    {
        moveButton1.SetActive(true);
        moveButton2.transform.parent.gameObject.SetActive(true);
        Vector3 temp = moveButton2.transform.parent.localPosition;
        Vector3 temp2 = moveButton1.transform.parent.localPosition;
        moveButton2.transform.parent.localPosition = new Vector3(temp2.x, temp.y, temp.z);
        Vector3 back2 = new Vector3(-406, temp.y, temp.z);
        iTween.MoveTo(moveButton2.transform.parent.gameObject, iTween.Hash("position", back2, "time", (float)0.1,
                                                                           "easetype", iTween.EaseType.easeOutQuad,
                                                                           "isLocal", true,
                                                                           "ignoretimescale",true,
                                                                           "oncomplete","moveOption2Out",
                                                                           "oncompletetarget",this.gameObject));
    }

    public void moveOption2Out()
    {
        moveButton2.SetActive(true);
        moveButton3.transform.parent.gameObject.SetActive(true);
        Vector3 temp = moveButton3.transform.parent.localPosition;
        Vector3 temp2 = moveButton2.transform.parent.localPosition;
        moveButton3.transform.parent.localPosition = new Vector3(temp2.x, temp.y, temp.z);
        Vector3 back3 = new Vector3(-508, temp.y, temp.z);
        iTween.MoveTo(moveButton3.transform.parent.gameObject, iTween.Hash("position", back3, "time", (float)0.1,
                                                                           "easetype", iTween.EaseType.easeOutQuad,
                                                                           "isLocal", true,
                                                                           "ignoretimescale",true,
                                                                           "oncomplete","moveOption3Out",
                                                                           "oncompletetarget",this.gameObject));
    }

    public void moveOption3Out()
    {
        moveButton3.SetActive(true);
    }
    
    /// <summary>
    /// Instant version used when switching soldiers: it deactivates every move button and holder at
    /// once, with no tween.
    /// </summary>
    public void quickHideMoveOptions()
    {
        moveSlideOutTabs.SetActive(true);
        moveOptionsOut = false;
        moveButton1.SetActive(false);
        moveButton2.SetActive(false);
        moveButton3.SetActive(false);
        moveButton1.transform.parent.gameObject.SetActive(false);
        moveButton2.transform.parent.gameObject.SetActive(false);
        moveButton3.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reverse cascade. Holder three tweens back to -406, then moveOption3In hides it and moves
    /// holder two to -304, moveOption2In hides that and returns holder one to the slider's x, and
    /// moveOption1In hides it. A holder that is not active is skipped by calling the next step
    /// directly.
    /// </summary>
    public void slideInMoveOptions()
    {   
        if (moveOptionsOut)
        {
            moveOptionsOut = false;

            if (moveButton3.transform.parent.gameObject.activeSelf)
            {
                Vector3 temp = moveButton3.transform.parent.localPosition;
                Vector3 back3 = new Vector3(-406, temp.y, temp.z);
                iTween.MoveTo(moveButton3.transform.parent.gameObject, iTween.Hash("position", back3, "time", (float)0.1,
                                                                                "easetype", iTween.EaseType.easeOutQuad,
                                                                                "isLocal", true,
                                                                                "ignoretimescale",true,
                                                                                "oncomplete", "moveOption3In",
                                                                                "oncompletetarget", this.gameObject));
                //Hide buttons immediately
                moveButton1.SetActive(false);
                moveButton2.SetActive(false);
                moveButton3.SetActive(false);
            }
            else
            {
                moveOption3In();
            }
        }
    }

    public void moveOption3In()
    {
        if (moveButton2.transform.parent.gameObject.activeSelf)
        {
            moveButton3.SetActive(false);
            moveButton3.transform.parent.gameObject.SetActive(false);
            Vector3 temp = moveButton2.transform.parent.localPosition;
            Vector3 back2 = new Vector3(-304, temp.y, temp.z);
            iTween.MoveTo(moveButton2.transform.parent.gameObject, iTween.Hash("position", back2, "time", (float)0.1,
                                                                               "easetype", iTween.EaseType.easeOutQuad,
                                                                               "isLocal", true,
                                                                               "ignoretimescale",true,
                                                                               "oncomplete", "moveOption2In",
                                                                               "oncompletetarget", this.gameObject));
        }
        else
        {
            moveOption2In();
        }
    }

    public void moveOption2In()
    {
        moveButton2.SetActive(false);
        moveButton2.transform.parent.gameObject.SetActive(false);
        Vector3 temp = moveButton1.transform.parent.localPosition;
        Vector3 back1 = new Vector3(moveSlideOutButton.transform.parent.localPosition.x, temp.y, temp.z);
        iTween.MoveTo(moveButton1.transform.parent.gameObject, iTween.Hash("position", back1, "time", (float)0.1,
                                                                           "easetype", iTween.EaseType.easeOutQuad,
                                                                           "isLocal", true,
                                                                           "ignoretimescale",true,
                                                                           "oncomplete", "moveOption1In",
                                                                           "oncompletetarget", this.gameObject));
    }

    /// <summary>
    /// Last step of the reverse cascade. The tabs return, the slider icon is redrawn for the
    /// current choice, and if a full close is under way slideInChoices continues it.
    /// </summary>
    public void moveOption1In()
    {
        moveButton1.SetActive(false);
        moveButton1.transform.parent.gameObject.SetActive(false);
        moveSlideOutTabs.SetActive(true);
        updateMoveSlideIcon();
        if (slidingAllIn)
        {
            slideInChoices();
        }
    }
    
    /// <summary>
    /// Draws the slider face from soldierCurrMoves[currentMan], so currentMan must be 0 to 3.
    /// </summary>
    public void updateMoveSlideIcon()
    {
        switch (soldierCurrMoves[currentMan])
        {
            case MoveType.move:
                moveSlideOutSprite.spriteName = "BC_Icons_fullSpeed";
                moveSlideOutSprite.transform.localScale = new Vector3(71, 59.7f, 1);    //13*2.2727272727273f,
                moveSliderText.text = LocStrings.strings["normalSpeed"].ToUpper();
                break;
            case MoveType.halfspeed:
                moveSlideOutSprite.spriteName = "BC_Icons_halfSpeed";
                moveSlideOutSprite.transform.localScale = new Vector3(59.7f, 59.7f, 1); //11*2.2727272727273f,
                moveSliderText.text = LocStrings.strings["halfSpeed"].ToUpper();
                break;
            case MoveType.hold:
                moveSlideOutSprite.spriteName = "BC_Icons_hold";
                moveSlideOutSprite.transform.localScale = new Vector3(35.6f, 70, 1);    //(7 * 5.09285999f,
                moveSliderText.text = LocStrings.strings["hold"].ToUpper();
                break;
        }
    }

    /// <summary>
    /// Same cascade as the move menu, with two holders going to -304 and -406.
    /// </summary>
    public void slideOutTacticOptions()
    {
        if (!tacticOptionsOut)
        {
            tacSlideOutTabs.SetActive(false);
            tacticOptionsOut = true;
            tacButton1.transform.parent.gameObject.SetActive(true);
            Vector3 temp = tacButton1.transform.parent.localPosition;
            tacButton1.transform.parent.localPosition = new Vector3(tacSlideOutButton.transform.parent.localPosition.x, temp.y, temp.z);
            Vector3 back1 = new Vector3(-304, temp.y, temp.z);
            iTween.MoveTo(tacButton1.transform.parent.gameObject, iTween.Hash("position", back1, "time", (float)0.1,
                                                                              "easetype", iTween.EaseType.easeOutQuad,
                                                                              "isLocal", true,
                                                                              "ignoretimescale",true,
                                                                              "oncomplete", "tacOption1Out",
                                                                              "oncompletetarget", this.gameObject));
        }
    }

    /// <summary>
    /// The caption's active flag, set by ToggleActiveTacticVariation, decides whether the arriving
    /// button is disabled; a hidden caption means the tactic is unavailable.
    /// </summary>
    public void tacOption1Out()
    {
        tacButton1.SetActive(true);
        if (!tac1Text.active)
        {
            tacButton1.GetComponent<NGUI_TacOverlayButton>().disable();
        }
        else
        {
            tacButton1.GetComponent<NGUI_TacOverlayButton>().disabled = false;
        }
        tacButton2.transform.parent.gameObject.SetActive(true);
        Vector3 temp = tacButton2.transform.parent.localPosition;
        Vector3 temp2 = tacButton1.transform.parent.localPosition;
        tacButton2.transform.parent.localPosition = new Vector3(temp2.x, temp.y, temp.z);
        Vector3 back2 = new Vector3(-406, temp.y, temp.z);
        iTween.MoveTo(tacButton2.transform.parent.gameObject, iTween.Hash("position", back2, "time", (float)0.1,
                                                                          "easetype", iTween.EaseType.easeOutQuad,
                                                                          "isLocal", true,
                                                                          "ignoretimescale",true,
                                                                          "oncomplete", "tacOption2Out",
                                                                          "oncompletetarget", this.gameObject));
    }

    public void tacOption2Out()
    {
        tacButton2.SetActive(true);
        if (!tac2Text.active)
        {
            tacButton2.GetComponent<NGUI_TacOverlayButton>().disable();
        }
        else
        {
            tacButton2.GetComponent<NGUI_TacOverlayButton>().disabled = false;
        }
    }

    public void quickHideTacOptions()
    {
        tacSlideOutTabs.SetActive(true);
        tacticOptionsOut = false;
        tacButton1.SetActive(false);
        tacButton2.SetActive(false);
        tacButton1.transform.parent.gameObject.SetActive(false);
        tacButton2.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Here the buttons are hidden at the start, before any tween. Holder two returns to -304
    /// before holder one returns to the slider.
    /// </summary>
    public void slideInTacOptions()
    {
        if (tacticOptionsOut)
        {
            tacButton1.SetActive(false);
            tacButton2.SetActive(false);
            tacticOptionsOut = false;
            if (tacButton2.transform.parent.gameObject.activeSelf)
            {
                Vector3 temp = tacButton2.transform.parent.localPosition;
                Vector3 back2 = new Vector3(-304, temp.y, temp.z);
                iTween.MoveTo(tacButton2.transform.parent.gameObject, iTween.Hash("position", back2, "time", (float)0.1,
                                                                                  "easetype", iTween.EaseType.easeOutQuad,
                                                                                  "isLocal", true,
                                                                                  "ignoretimescale",true,
                                                                                  "oncomplete", "tacOption2In",
                                                                                  "oncompletetarget", this.gameObject));
            }
            else
            {
                tacOption2In();
            }
        }
    }

    public void tacOption2In()
    {
        tacButton2.transform.parent.gameObject.SetActive(false);
        Vector3 temp = tacButton1.transform.parent.localPosition;
        Vector3 back1 = new Vector3(tacSlideOutButton.transform.parent.localPosition.x, temp.y, temp.z);
        iTween.MoveTo(tacButton1.transform.parent.gameObject, iTween.Hash("position", back1, "time", (float)0.1,
                                                                          "easetype", iTween.EaseType.easeOutQuad,
                                                                          "isLocal", true,
                                                                          "ignoretimescale",true,
                                                                          "oncomplete", "tacOption1In",
                                                                          "oncompletetarget", this.gameObject));
    }

    public void tacOption1In()
    {
        tacButton1.transform.parent.gameObject.SetActive(false);
        tacSlideOutTabs.SetActive(true);
        updateTacSlideIcon();
        if (slidingAllIn)
        {
            slideInChoices();
        }
    }
    
    /// <summary>
    /// Recomputes soldierCurrTactic[currentMan] from availability, then draws the slider: -2 shows
    /// the cooldown X-out, -1 the unavailable X-out, and 0 or 1 the tactic's icon and caption. A
    /// breacher without grenades always becomes -1. A medic or intelligence soldier whose first
    /// tactic is unavailable falls back to 1 if the final tactic is unlocked, otherwise -1. A
    /// weapons sergeant on cooldown becomes 1 or -2.
    /// </summary>
    public void updateTacSlideIcon()
    {
        PlayerCharacter pc = gameManager.playerCharacters[currentMan];
        if (pc.myInfo.isBreacher())
        {
            if (!pc.HasConsumableOfType(EquipmentPiece.ConsumableType.Grenade))
            {
                soldierCurrTactic[currentMan] = -1;
            }
        }
        else if (pc.myInfo.isMedic())
        {
            if ((!pc.HasConsumableOfType(EquipmentPiece.ConsumableType.Medpack)
                && !pc.HasConsumableOfType(EquipmentPiece.ConsumableType.LargeMedpack))
                || !TacticHelper.isStabilizeAvailable(pc))
            {
                if (!pc.isFinalTacticAvailable)
                {
                    soldierCurrTactic[currentMan] = -1;
                }
                else
                {
                    soldierCurrTactic[currentMan] = 1;
                }
            }
        }
        else if (pc.myInfo.isIntelligence())
        {
            if (!TacticHelper.isWedgeDoorAvailable(pc))
            {
                if (!pc.isFinalTacticAvailable)
                {
                    soldierCurrTactic[currentMan] = -1;
                }
                else
                {
                    soldierCurrTactic[currentMan] = 1;
                }
            }
        }
        else if (pc.myInfo.isWeaponsSergeant() && pc.firstTacticCooldown > 0)
        {
            if (pc.isFinalTacticAvailable)
            {
                soldierCurrTactic[currentMan] = 1;
            }
            else
            {
                soldierCurrTactic[currentMan] = -2;
            }
        }
        
        if(soldierCurrTactic[currentMan] == -2)
        {
            tacSlideOutButton.SetActive(false);
            tacSliderText.gameObject.SetActive(false);
            tacSlideOutSprite.enabled = false;
            tacSlideXOut.SetActive(true);
            tacSliderNotAvailableText.text = LocStrings.strings["tacticCooldown"];
        }
        else if(soldierCurrTactic[currentMan] != -1)
        {
            // Only the sprite and caption are re-enabled here; the slider button object itself
            // reappears the next time choicesOut runs.
            tacSliderText.gameObject.SetActive(true);
            tacSlideOutSprite.enabled = true;
            tacSlideXOut.SetActive(false);
        }
        else
        {
            tacSlideOutButton.SetActive(false);
            tacSliderText.gameObject.SetActive(false);
            tacSlideOutSprite.enabled = false;
            tacSlideXOut.SetActive(true);
            tacSliderNotAvailableText.text = LocStrings.strings["tacticUnavailable"];
        }
        switch (soldierCurrTactic[currentMan])
        {
            case 0:
                switch (pc.myInfo.enumeratedSpec)
                {
                    case CharacterInfo.EnumeratedSpec.Breacher:
                        tacSlideOutSprite.spriteName = "BC_Icons_throw"; //new Vector3(10,22,1)
                        tacSlideOutSprite.gameObject.transform.localScale = new Vector3(81, 44, 1);  //new Vector3(32,22,1)*2.5
                        tacSliderText.text = LocStrings.strings["throwAndGo"].ToUpper();
                        break;
                    case CharacterInfo.EnumeratedSpec.DirectAction:
                        tacSlideOutSprite.spriteName = "BC_Icons_sprint";
                        tacSlideOutSprite.gameObject.transform.localScale = new Vector3(75, 55, 1);     //new Vector3(30,22,1)*2.5
                        tacSliderText.text = LocStrings.strings["sprint"].ToUpper();
                        break;
                    case CharacterInfo.EnumeratedSpec.FireteamLeader:
                        tacSlideOutSprite.spriteName = "BC_Icons_drawFire";
                        tacSliderText.text = LocStrings.strings["drawFire"].ToUpper();
                        tacSlideOutSprite.gameObject.transform.localScale = new Vector3(80,40,1);//new Vector3(32, 16, 1)
                        break;
                    case CharacterInfo.EnumeratedSpec.Intelligence:
                        tacSlideOutSprite.spriteName = "BC_Icons_doorWedge";
                        tacSlideOutSprite.gameObject.transform.localScale = new Vector3(55,55,1); //new Vector3(22,22,1)
                        tacSliderText.text = LocStrings.strings["doorWedge"].ToUpper();
                        break;
                    case CharacterInfo.EnumeratedSpec.Medic:
                        tacSlideOutSprite.spriteName = "BC_Icons_stabilize";
                        tacSlideOutSprite.gameObject.transform.localScale = new Vector3(81,45,1);    //new Vector3(32,18,1)*2.5,
                        tacSliderText.text = LocStrings.strings["stabilize"].ToUpper();
                        break;
                    case CharacterInfo.EnumeratedSpec.WeaponsSergeant:
                        tacSlideOutSprite.spriteName = "UI_ICON_suppressingFire";
                        tacSlideOutSprite.gameObject.transform.localScale = new Vector3(55,55,1);     //new Vector3(13, 13, 1)
                        tacSliderText.text = LocStrings.strings["suppress"].ToUpper();
                        break;
                }
                break;
            case 1:
                switch (pc.myInfo.enumeratedSpec)
                {
                    case CharacterInfo.EnumeratedSpec.Breacher:
                        tacSlideOutSprite.spriteName = "BC_Icons_catch";
                        tacSlideOutSprite.gameObject.transform.localScale = new Vector3(40, 55, 1);  //new Vector3(16,22,1)*2.5
                        tacSliderText.text = LocStrings.strings["catch"].ToUpper();
                        break;
                    case CharacterInfo.EnumeratedSpec.DirectAction:
                        tacSlideOutSprite.spriteName = "BC_Icon_firstShot";
                        
                        tacSlideOutSprite.gameObject.transform.localScale = new Vector3(80,40,1);//new Vector3(32,16,1)*2.5
                        tacSliderText.text = LocStrings.strings["firstShot"].ToUpper();
                        break;
                    case CharacterInfo.EnumeratedSpec.FireteamLeader:
                        tacSlideOutSprite.spriteName = "BC_Icons_moralBoost";
                        tacSlideOutSprite.gameObject.transform.localScale = new Vector3(55, 55, 1); //new Vector3(22,22,1)*2.5
                        tacSliderText.text = LocStrings.strings["moraleBoost"].ToUpper();
                        break;
                    case CharacterInfo.EnumeratedSpec.Intelligence:
                        tacSlideOutSprite.spriteName = "BC_Icons_ghost";
                        tacSlideOutSprite.gameObject.transform.localScale = new Vector3(38, 70, 1);  //new Vector3(15,28,1)*2.5
                        tacSliderText.text = LocStrings.strings["ghost"].ToUpper();
                        break;
                    case CharacterInfo.EnumeratedSpec.Medic:
                        tacSlideOutSprite.spriteName = "BC_Icons_regeneration";
                        tacSlideOutSprite.gameObject.transform.localScale = new Vector3(75, 55, 1);  //new Vector3(30,22,1)*2.5
                        tacSliderText.text = LocStrings.strings["regeneration"].ToUpper();
                        break;
                    case CharacterInfo.EnumeratedSpec.WeaponsSergeant:
                        tacSlideOutSprite.spriteName = "BC_Icons_surprise";
                        tacSlideOutSprite.gameObject.transform.localScale = new Vector3(20, 55, 1);     //new Vector3(8, 22, 1)
                        tacSliderText.text = LocStrings.strings["surprise"].ToUpper();
                        break;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Inventory cascade with the same positions as the tactic menu, but 0.05 seconds per step and
    /// no easetype, so iTween's default ease applies.
    /// </summary>
    public void slideOutInvOptions()
    {
        if (!invOptionsOut)
        {
            invSlideOutTabs.SetActive(false);
            invOptionsOut = true;
            invButton1.transform.parent.gameObject.SetActive(true);

            Vector3 temp = invButton1.transform.parent.localPosition;
            invButton1.transform.parent.localPosition = new Vector3(invSlideOutButton.transform.parent.localPosition.x, temp.y, temp.z);
            
            Vector3 back1 = new Vector3(-304, temp.y, temp.z);
            iTween.MoveTo(invButton1.transform.parent.gameObject, iTween.Hash("position", back1, "time", (float)0.05,
                                                                              "isLocal", true,
                                                                              "ignoretimescale",true,
                                                                              "oncomplete", "invOption1Out",
                                                                              "oncompletetarget", this.gameObject));
        }
    }

    /// <summary>
    /// Uses the caption's active flag, as tacOption1Out does, to disable the button of an empty
    /// slot.
    /// </summary>
    public void invOption1Out()
    {
        invButton1.SetActive(true);
        if (!inv1Text.active)
        {
            invButton1.GetComponent<NGUI_TacOverlayButton>().disable();
        }
        else
        {
            invButton1.GetComponent<NGUI_TacOverlayButton>().disabled = false;
        }
        invButton2.transform.parent.gameObject.SetActive(true);

        Vector3 temp = invButton2.transform.parent.localPosition;
        Vector3 temp2 = invButton1.transform.parent.localPosition;
        invButton2.transform.parent.localPosition = new Vector3(temp2.x, temp.y, temp.z);
        Vector3 back2 = new Vector3(-406, temp.y, temp.z);
        iTween.MoveTo(invButton2.transform.parent.gameObject, iTween.Hash("position", back2, "time", (float)0.05,
                                                                          "isLocal", true,
                                                                          "ignoretimescale",true,
                                                                          "oncomplete", "invOption2Out",
                                                                          "oncompletetarget", this.gameObject));
    }

    public void invOption2Out()
    {
        invButton2.SetActive(true);
        if (!inv2Text.active)
        {
            invButton2.GetComponent<NGUI_TacOverlayButton>().disable();
        }
        else
        {
            invButton2.GetComponent<NGUI_TacOverlayButton>().disabled = false;
        }
    }

    public void quickHideInvOptions()
    {
        invSlideOutTabs.SetActive(true);
        invOptionsOut = false;
        invButton1.SetActive(false);
        invButton2.SetActive(false);
        invButton1.transform.parent.gameObject.SetActive(false);
        invButton2.transform.parent.gameObject.SetActive(false);
    }

    public void slideInInvOptions()
    {
        if (invOptionsOut)
        {
            invButton1.SetActive(false);
            invButton2.SetActive(false);
            invOptionsOut = false;
            if (invButton2.transform.parent.gameObject.activeSelf)
            {
                Vector3 temp = invButton2.transform.parent.localPosition;
                Vector3 back2 = new Vector3(-304, temp.y, temp.z);
                iTween.MoveTo(invButton2.transform.parent.gameObject, iTween.Hash("position", back2, "time", (float)0.05,
                                                                                  "isLocal", true,
                                                                                  "ignoretimescale",true,
                                                                                  "oncomplete", "invOption2In",
                                                                                  "oncompletetarget", this.gameObject));
            }
            else
            {
                invOption2In();
            }
        }
    }

    public void invOption2In()
    {
        invButton2.transform.parent.gameObject.SetActive(false);
        Vector3 temp = invButton1.transform.parent.localPosition;
        Vector3 back1 = new Vector3(invSlideOutButton.transform.parent.localPosition.x, temp.y, temp.z);
        iTween.MoveTo(invButton1.transform.parent.gameObject, iTween.Hash("position", back1, "time", (float)0.05,
                                                                          "isLocal", true,
                                                                          "ignoretimescale",true,
                                                                          "oncomplete", "invOption1In",
                                                                          "oncompletetarget", this.gameObject));
    }

    public void invOption1In()
    {
        invButton1.transform.parent.gameObject.SetActive(false);
        invSlideOutTabs.SetActive(true);
        updateInvSlideIcon();
        if (slidingAllIn)
        {
            slideInChoices();
        }
    }
    
    /// <summary>
    /// Resets the slider to visible, then draws slot 0 or 1 from itemOne or itemTwo, or hides the
    /// slider behind its X-out for -1. Index 0 dereferences itemOne and index 1 itemTwo, so the
    /// index must point at a filled slot, as resetCurrChoices sets it.
    /// </summary>
    public void updateInvSlideIcon()
    {
        Character pc = gameManager.playerCharacters[currentMan];
        invSliderText.gameObject.SetActive(true);
        invSlideOutSprite.enabled = true;
        invSlideXOut.SetActive(false);

        switch (soldierCurrInv[currentMan])
        {
            case 0:
                switch (pc.itemOne.consumableType)
                {
                    case EquipmentPiece.ConsumableType.Grenade:
                        Grenade temp = pc.itemOne as Grenade;
                        if (temp != null)
                        {
                            if (temp.behavior == Grenade.GrenadeBehavior.Flashbang)
                            {
                                invSlideOutSprite.spriteName = "BC_Icons_flashbang";
                                invSliderText.text = LocStrings.strings["flashbang"].ToUpper();
                                invSlideOutSprite.gameObject.transform.localScale = new Vector3(35, 70, 1);  //new Vector3(14,28,1)*2.5
                            }
                            else
                            {
                                invSlideOutSprite.spriteName = "BC_Icons_grenade"; // new Vector3(12, 14, 1)
                                invSliderText.text = LocStrings.strings["fragGrenade"].ToUpper();
                                invSlideOutSprite.gameObject.transform.localScale = new Vector3(47, 60, 1);     //Grenade is really at 24,28
                            }
                        }
                        break;
                    case EquipmentPiece.ConsumableType.EnergyDrink:
                        invSlideOutSprite.spriteName = "BC_Icons_energyDrink";
                        invSliderText.text = LocStrings.strings["energyDrink"].ToUpper();
                        invSlideOutSprite.gameObject.transform.localScale = new Vector3(25, 68, 1);  //new Vector3(10,27,1)*2.5
                        break;
                    case EquipmentPiece.ConsumableType.Medpack:
                        invSlideOutSprite.spriteName = "BC_Icons_medPack";
                        invSliderText.text = LocStrings.strings["medpack"].ToUpper();
                        invSlideOutSprite.gameObject.transform.localScale = new Vector3(51, 52, 1);  //new Vector3(20,21,1)*2.5
                        break;
                    case EquipmentPiece.ConsumableType.LargeMedpack:
                        invSlideOutSprite.spriteName = "BC_Icons_large_med";
                        invSliderText.text = LocStrings.strings["largeMedpack"].ToUpper();
                        invSlideOutSprite.gameObject.transform.localScale = new Vector3(71, 52, 1);      //new Vector3(28,21,1)*2.5
                        break;
                    // The sniper case sets no scale, so the icon keeps its previous size.
                    case EquipmentPiece.ConsumableType.Sniper:
                        invSlideOutSprite.spriteName = "BC_Icons_sniper";
                        invSliderText.text = LocStrings.strings["sniper"].ToUpper();
                        break;
                }
                break;
            case 1:
                switch (pc.itemTwo.consumableType)
                {
                    case EquipmentPiece.ConsumableType.Grenade:
                        Grenade temp = pc.itemTwo as Grenade;
                        if (temp != null)
                        {
                            if (temp.behavior == Grenade.GrenadeBehavior.Flashbang)
                            {
                                invSlideOutSprite.spriteName = "BC_Icons_flashbang";
                                invSliderText.text = LocStrings.strings["flashbang"].ToUpper();
                                invSlideOutSprite.gameObject.transform.localScale = new Vector3(35, 70, 1);  //new Vector3(14,28,1)*2.5
                            }
                            else
                            {
                                invSlideOutSprite.spriteName = "BC_Icons_grenade";
                                invSliderText.text = LocStrings.strings["fragGrenade"].ToUpper();
                                invSlideOutSprite.gameObject.transform.localScale = new Vector3(47, 60, 1);  //Grenade is really at 24,28
                            }
                        }
                        break;
                    case EquipmentPiece.ConsumableType.EnergyDrink:
                        invSlideOutSprite.spriteName = "BC_Icons_energyDrink";
                        invSliderText.text = LocStrings.strings["energyDrink"].ToUpper();
                        invSlideOutSprite.gameObject.transform.localScale = new Vector3(25, 68, 1);  //new Vector3(10,27,1)*2.5
                        break;
                    case EquipmentPiece.ConsumableType.Medpack:
                        invSlideOutSprite.spriteName = "BC_Icons_medPack";
                        invSliderText.text = LocStrings.strings["medpack"].ToUpper();
                        invSlideOutSprite.gameObject.transform.localScale = new Vector3(51, 52, 1);  //new Vector3(20,21,1)*2.5
                        break;
                    case EquipmentPiece.ConsumableType.LargeMedpack:
                        invSlideOutSprite.spriteName = "BC_Icons_large_med";
                        invSliderText.text = LocStrings.strings["largeMedpack"].ToUpper();
                        invSlideOutSprite.gameObject.transform.localScale = new Vector3(71,52,1);        //new Vector3(28,21,1)*2.5
                        break;
                    case EquipmentPiece.ConsumableType.Sniper:
                        invSlideOutSprite.spriteName = "BC_Icons_sniper";
                        invSliderText.text = LocStrings.strings["sniper"].ToUpper();
                        break;
                }
                break;
            case -1:
                invSlideOutButton.SetActive(false);
                invSliderText.gameObject.SetActive(false);
                invSlideOutSprite.enabled = false;
                invSlideXOut.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Fresh choices for four soldiers: full-speed move, first tactic, and the first filled item
    /// slot. An intelligence soldier who cannot wedge a door starts on the final tactic if it is
    /// unlocked, otherwise on -1. Example: an empty itemOne with a filled itemTwo gives
    /// soldierCurrInv 1, and two empty slots give -1.
    /// </summary>
    public void resetCurrChoices()
    {
        soldierCurrMoves = new MoveType[4];
        soldierCurrTactic = new int[4];
        soldierCurrInv = new int[4];
        for (int i = 0; i < 4; ++i)
        {
            soldierCurrMoves[i] = MoveType.move;
            soldierCurrTactic[i] = 0;

            PlayerCharacter pc = gameManager.playerCharacters[i];
            if(pc.myInfo.isIntelligence() == true && TacticHelper.isWedgeDoorAvailable(pc) == false)
            {
                if (pc.isFinalTacticAvailable)
                {
                    soldierCurrTactic[i] = 1;
                }
                else
                {
                    soldierCurrTactic[i] = -1;
                }
            }

            if (gameManager.playerCharacters[i].itemOne != null)
            {
                soldierCurrInv[i] = 0;
            }
            else if (gameManager.playerCharacters[i].itemTwo != null)
            {
                soldierCurrInv[i] = 1;
            }
            else
            {
                soldierCurrInv[i] = -1;
            }
        }
    }

    public void SetInfoText(string text)
    {
    }

    private void DisplayMoveExecution()
    {
        SetInfoText(LocStrings.strings["executingMove"]);
    }

    /// <summary>
    /// Wraps NGUITools.EncodeColor's hex string in square brackets, the inline colour markup NGUI
    /// labels read.
    /// </summary>
    public static string ColorToNGUITag(Color color)
    {
        return "[" + NGUITools.EncodeColor(color) + "]";
    }

    /// <summary>
    /// Leaves the over-shoulder view; name tags come back only for living soldiers.
    /// </summary>
    public void turnOffBehindShoulderMode()
    {
        behindShoulderMode = false;
        gameManager.hideOverShoulderObjects();
        foreach (Character c in GameManager.m.playerCharacters)
        {
            if (!c.isDead())
            {
                c.myName.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Snaps both the shoulder camera and its goto marker to the current soldier's internal pivot
    /// position and rotation, so the camera starts exactly at its target. Every name tag is hidden,
    /// dead or alive, and currentMan must index a soldier.
    /// </summary>
    public void turnOnBehindShoulderMode()
    {
        behindShoulderMode = true;
        gameManager.showOverShoulderObjects();
        Transform cam = gameManager.gameCamera.broCamera.transform;
        Vector3 newPos = GameManager.m.playerCharacters[currentMan].internalCameraPivot.position;
        gameManager.gameCamera.broCameraGoto.position = newPos;
        cam.position = newPos;
        Transform cam2 = gameManager.gameCamera.broCamera.transform;
        Quaternion newRot = GameManager.m.playerCharacters[currentMan].internalCameraPivot.rotation;
        gameManager.gameCamera.broCameraGoto.rotation = newRot;
        cam2.rotation = newRot;
        
        foreach (Character c in GameManager.m.playerCharacters)
        {
            c.myName.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Door letters come from the assignments: 0 shows A and 1 shows B, because 65 is the character
    /// code of A. -1 shows the not-assigned overlay instead.
    /// </summary>
    public void updateDoorLetters()
    {
        for (int i = 0; i < 4; ++i)
        {
            if (doorEntryManager.doorAssignments[i] == -1)
            {
                soldierDoorLetters[i].gameObject.SetActive(false);
                soldierXTexts[i].text = LocStrings.strings["doorNotAssigned"].ToUpper();
                soldierXTexts[i].gameObject.SetActive(true);
                soldierXOuts[i].SetActive(true);
            }
            else
            {
                soldierXTexts[i].gameObject.SetActive(false);
                soldierXOuts[i].SetActive(false);
                soldierDoorLetters[i].gameObject.SetActive(true);
                soldierDoorLetters[i].text = ((char) (65 + doorEntryManager.doorAssignments[i])).ToString();
            }
        }
    }

    /// <summary>
    /// Clears all four door markers and X-outs once doors are no longer being chosen.
    /// </summary>
    public void hideDoorLetters()
    {
        for (int i = 0; i < 4; ++i)
        {
            soldierXTexts[i].gameObject.SetActive(false);
            soldierXOuts[i].SetActive(false);
            soldierDoorLetters[i].gameObject.SetActive(false);
        }
    }

    public void playButtonSound()
    {
        AudioController.Play("UI_Click",.7f,.1f);
    }

    /// <summary>
    /// Reuses the quit popup as a revive prompt. The flag is hidden, choosingToDefib and
    /// guyReviving record the target, and the question fills {soldierName} and {numDefibs} before
    /// upper-casing, so the inserted name is upper-cased too. Setting isQuitPopupUp makes
    /// ButtonPressed send the next press to QuitYesButton or QuitNoButton.
    /// </summary>
    public void defibPopup(PlayerCharacter pC)
    {
        isQuitPopupUp = true;

        quitFlag.gameObject.SetActive(false);

        choosingToDefib = true;
        guyReviving = pC;

        quitPopup.SetActive(true);
        string terriblePopupString = LocStrings.strings["useDefibQuestion"];
        terriblePopupString = terriblePopupString.Replace("{soldierName}", pC.myInfo.FullName);
        terriblePopupString = terriblePopupString.Replace("{numDefibs}", numDefibsAvailable + "");
        terriblePopupString = terriblePopupString.ToUpper();
        questionText.text = "<color=#fe9600ff>" + terriblePopupString + "</color>";
        yesDescription.text = LocStrings.strings["revive"].ToUpper() + " " + pC.myInfo.FullName.ToUpper();
        noDescription.text = LocStrings.strings["dontRevive"].ToUpper() + " " + pC.myInfo.FullName.ToUpper();
    }

    /// <summary>
    /// Spends one defibrillator, closes the popup, and revives at a quarter of maximum health; a
    /// maxHealth of 100 gives 25.
    /// </summary>
    public void defibGuy()
    {
        numDefibsAvailable--;
        numDefibsUsed++;
        
        choosingToDefib = false;

        isQuitPopupUp = false;
        quitPopup.SetActive(false);

        guyReviving.instantRevive(guyReviving.maxHealth*.25f);
    }

    /// <summary>
    /// Never available during an instant replay; otherwise any positive count is enough.
    /// </summary>
    public bool isDefibAvailable()
    {
        if(gameManager.doingInstantReplay)
        {
            return false;
        }
        
        return numDefibsAvailable > 0;
    }

    /// <summary>
    /// Marks a soldier box as down. The defib icon follows showingDefib, the assignment icon is
    /// hidden, and the X-out shows the soldier-down text.
    /// </summary>
    public void displaySoldierDown(int soldierIndex)
    {
        if (showingDefib)
        {
            soldierDefibIcons[soldierIndex].SetActive(true);
        }
        else
        {
            soldierDefibIcons[soldierIndex].SetActive(false);
        }
        squadAssignmentIcons[soldierIndex].enabled = false;
        soldierXTexts[soldierIndex].gameObject.SetActive(true);
        soldierXTexts[soldierIndex].text = LocStrings.strings["soldierDown"].ToUpper();
        soldierXOuts[soldierIndex].SetActive(true);
    }
    
    /// <summary>
    /// Called every planning frame. While a defibrillator is available, dead soldiers show the icon
    /// and living ones hide it. When none remain, stopShowingDefibIcons runs only once, because it
    /// clears showingDefib.
    /// </summary>
    public void updateDefibIcons()
    {
        if (isDefibAvailable())
        {
            showingDefib = true;

            for (int i = 0; i < 4; ++i)
            {
                if (gameManager.playerCharacters[i].isDead())
                {
                    displaySoldierDown(i);
                }
                else
                {
                    soldierDefibIcons[i].SetActive(false);
                }
            }
        }
        else if(showingDefib)
        {
            stopShowingDefibIcons();
        }
    }

    public void stopShowingDefibIcons()
    {
        // The flag is cleared before the redraw so that displaySoldierDown hides the icons.
        showingDefib = false;

        for (int i = 0; i < 4; ++i)
        {
            if (gameManager.playerCharacters[i].isDead())
            {
                displaySoldierDown(i);
            }
            else
            {
                soldierDefibIcons[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// The flag sprite depends on the squad index: one sprite below 4, another at exactly 5, and a
    /// third for any other index, including 4.
    /// </summary>
    public void quitPopupActivate()
    {
        isQuitPopupUp = true;
        
        quitFlag.gameObject.SetActive(true);
        if (PlayerValues.CurrentlySelectedSquadIndex < 4)
        {
            quitFlag.spriteName = "BC_Sprites_flag_usa";
        }
        else if (PlayerValues.CurrentlySelectedSquadIndex == 5)
        {
            quitFlag.spriteName = "BC_Sprites_flag_uk";
        }
        else
        {
            quitFlag.spriteName = "BC_Sprites_flag_canada";
        }

        quitPopup.SetActive(true);
        questionText.text = "<color=#fe9600ff>" + LocStrings.strings["quitQuestion"].ToUpper() + "</color>";
        yesDescription.text = LocStrings.strings["quitYesDesc"].ToUpper();
        noDescription.text = LocStrings.strings["quitNoDesc"].ToUpper();
    }

    /// <summary>
    /// Box y = 250 - (3 - location) × 176.6, so location 3 gives 250 and location 0 gives -279.8.
    /// </summary>
    public void repositionSoldierBoxes()
    {
        for (int i = 0; i < soldierBoxes.Length; ++i)
        {
            float temp = 250 - ((3 - doorEntryManager.reorderer.portraitLocations[i]) * 176.6f);
            soldierBoxes[i].localPosition = new Vector3(soldierBoxes[i].localPosition.x, temp, soldierBoxes[i].localPosition.z);
        }
    }

    /// <summary>
    /// Splits a time in seconds into minutes, seconds and centiseconds, zero-pads each to two
    /// digits, and writes them to both clock displays. Example: 75.456 gives 1 minute with 15.456
    /// left, then 15 seconds and round(45.6) = 46 centiseconds, shown as 01, 15 and 46.
    /// </summary>
    public void setTimeRemainingText(float timeLeftInSecs)
    {
        // Zero or negative time shows all zeros in red.
        if (timeLeftInSecs <= 0f)
        {
            txtTimeRemainingMillisecs.text = "00";
            txtTimeRemainingMinutes.text = "00";
            txtTimeRemainingSeconds.text = "00";

            TimeCentisecs.text = "00";
            TimeMinutes.text = "00";
            TimeSeconds.text = "00";

            makeTimeRemainingRed();
            return;
        }

        int someTempMinutes = Mathf.FloorToInt(timeLeftInSecs / 60);
        timeLeftInSecs -= someTempMinutes * 60;
        int someTempSecs = Mathf.FloorToInt(timeLeftInSecs);
        int someTempCentiSecs = Mathf.RoundToInt((timeLeftInSecs - someTempSecs)*100);
        // Rounding can reach 100; for example, a remainder of 0.996 gives 99.6, which rounds up.
        // The value is clamped to 99 rather than carried into the seconds.
        if (someTempCentiSecs >= 100)
        {
            someTempCentiSecs = 99;
        }
        if (someTempCentiSecs >= 10)
        {
            txtTimeRemainingMillisecs.text = "" + someTempCentiSecs;
            TimeCentisecs.text = "" + someTempCentiSecs;
        }
        else
        {
            txtTimeRemainingMillisecs.text = "0" + someTempCentiSecs;
            TimeCentisecs.text = "0" + someTempCentiSecs;
        }
        // Only values under 10 get a leading zero, so 100 minutes or more print as three digits.
        if (someTempMinutes >= 10)
        {
            txtTimeRemainingMinutes.text = "" + someTempMinutes;
            TimeMinutes.text = "" + someTempMinutes;
        }
        else
        {
            txtTimeRemainingMinutes.text = "0" + someTempMinutes;
            TimeMinutes.text = "0" + someTempMinutes;
        }
        if (someTempSecs >= 10)
        {
            txtTimeRemainingSeconds.text = "" + someTempSecs;
            TimeSeconds.text = "" + someTempSecs;
        }
        else
        {
            txtTimeRemainingSeconds.text = "0" + someTempSecs;
            TimeSeconds.text = "0" + someTempSecs;
        }

        // After the minute subtraction timeLeftInSecs holds only the remainder, so together with
        // zero minutes this means ten seconds or less in total.
        if (timeLeftInSecs <= 10 && someTempMinutes <= 0)
        {
            makeTimeRemainingRed();
        }
    }

    /// <summary>
    /// The meshes get red rich-text tags around their current text, so this must run after the
    /// digits are written; the labels are tinted through their colour instead.
    /// </summary>
    public void makeTimeRemainingRed()
    {
        txtTimeRemainingSeconds.text = "<color='red'>" + txtTimeRemainingSeconds.text + "</color>";
        txtTimeRemainingMinutes.text = "<color='red'>" + txtTimeRemainingMinutes.text + "</color>";
        txtTimeRemainingMillisecs.text = "<color='red'>" + txtTimeRemainingMillisecs.text + "</color>";
        txtTimeRemainingColon1.text = "<color='red'>:</color>";
        txtTimeRemainingColon2.text = "<color='red'>:</color>";

        TimeSeconds.color = new Color(1f,0f,0f,1f);
        TimeMinutes.color = new Color(1f, 0f, 0f, 1f);
        TimeCentisecs.color = new Color(1f, 0f, 0f, 1f);
        colon1.color = new Color(1f, 0f, 0f, 1f);
        colon2.color = new Color(1f, 0f, 0f, 1f);
    }

    /// <summary>
    /// Shows the generic popup with the title in rich-text colour and the description as given. The
    /// flag sprite follows the same squad-index rule as quitPopupActivate, and ButtonPressed then
    /// accepts only OkButton.
    /// </summary>
    public void makePopUp(string title, string description)
    {
        isGenericPopupUp = true;

        genericPopUpTitle.text = "<color=#fe9600ff>" + title + "</color>";
        genericPopUpDescription.text = description;

        genericPopUpStuff.SetActive(true);

        popupFlag.gameObject.SetActive(true);
        if (PlayerValues.CurrentlySelectedSquadIndex < 4)
        {
            popupFlag.spriteName = "BC_Sprites_flag_usa";
        }
        else if (PlayerValues.CurrentlySelectedSquadIndex == 5)
        {
            popupFlag.spriteName = "BC_Sprites_flag_uk";
        }
        else
        {
            popupFlag.spriteName = "BC_Sprites_flag_canada";
        }


    }

}
