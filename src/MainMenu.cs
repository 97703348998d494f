/*
 * Runs the main menu. It restores saved mixer volumes and keeps three slider and text-field pairs
 * (cars, players, laps) in step. It also tracks the chosen game mode and scene, and copies every
 * choice into GameMaster before loading a scene. A slider change writes its value into its field,
 * and an edited field is parsed and written back to its slider, which refreshes the field again.
 * The player slider also swaps the controller icons, and LevelSelectText reads sceneToLoad for
 * display.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public class MainMenu : MonoBehaviour
{
    public static MainMenu singleton;

    public AudioMixer masterMixer;
    
    public Slider carsSlider;
    public InputField carsInput;

    public Slider playerSlider;
    public InputField playerInput;
    public GameObject icon_Player1_Keyboard;
    public GameObject icon_Player1_Gamepad;
    public GameObject icon_Player2_Gamepad;
    public GameObject icon_Player3_Gamepad;
    public GameObject icon_Player4_Gamepad;

    public Slider lapsSlider;
    public InputField lapsInput;

    public string sceneToLoad = "TestScene";
    public string[] sceneSelectionRace;
    public string[] sceneSelectionChase;
    public string[] sceneSelectionSandBox;

    public bool[] GameModes;

    public int indexOfSelection;

    void Awake()
    {
        // The first instance becomes the shared one. On a later instance, Destroy(this) removes
        // only that component, not its GameObject.
        if (singleton == null)
        {
            singleton = this;
        }
        else
        {
            Destroy(this);
        }
       
        // A missing PlayerPrefs key reads as 0, so a volume that was never saved sets its mixer
        // parameter to 0.
        masterMixer.SetFloat("Volume_Master", PlayerPrefs.GetFloat("Volume_Master"));
        masterMixer.SetFloat("Volume_BGM", PlayerPrefs.GetFloat("Volume_BGM"));
        masterMixer.SetFloat("Volume_Engine", PlayerPrefs.GetFloat("Volume_Engine"));
        masterMixer.SetFloat("Volume_Crash", PlayerPrefs.GetFloat("Volume_Crash"));
    }

    // Start is called before the first frame update
    void Start()
    {
        // Listeners are added here, after Awake, and each delegate ignores the event argument and
        // rereads its own control.
        carsSlider.onValueChanged.AddListener(delegate { carsSliderChangeCheck(); });
        carsInput.onEndEdit.AddListener(delegate { carsInputFieldChangeCheck(); });


        playerSlider.onValueChanged.AddListener(delegate { playerSliderChangeCheck(); });
        playerInput.onEndEdit.AddListener(delegate { playerInputFieldChangeCheck(); });


        lapsSlider.onValueChanged.AddListener(delegate { lapsSliderChangeCheck(); });
        lapsInput.onEndEdit.AddListener(delegate { lapsInputFieldChangeCheck(); });
    }

    public void LoadLevel(string levelName)
    {
        // Slider values are floored, so a cars value of 3.9 becomes 3.
        GameMaster.singleton.amountOfStartingCars = Mathf.FloorToInt(carsSlider.value);
        GameMaster.singleton.amountOfPlayers = Mathf.FloorToInt(playerSlider.value);
        // Stored one lower than shown: a laps slider at 3 gives lapsToFinish 2. WayPoint ends the
        // race once collectedLaps passes 2, which happens on the third lap.
        GameMaster.singleton.lapsToFinish = Mathf.FloorToInt(lapsSlider.value - 1);
        // GameModes needs at least three entries, in the order race, chase, sandbox.
        GameMaster.singleton.raceMode = GameModes[0];
        GameMaster.singleton.chaseMode = GameModes[1];
        GameMaster.singleton.sandBoxMode = GameModes[2];

        SceneManager.LoadScene(levelName);
    }

    public void ClickToLoad()
    {
        LoadLevel(sceneToLoad);
    }

    /// <summary>
    /// Leaves only the chosen index true; an index outside the array clears every mode.
    /// </summary>
    public void enableGameMode(int gameModeIndex)
    {
        for (int i = 0; i < GameModes.Length; i++)
        {
            if (i == gameModeIndex)
                GameModes[i] = true;
            else
                GameModes[i] = false;
        }
    }

    /// <summary>
    /// indexOfSelection is shared by all three lists and clamped to the active one, so stepping
    /// past either end stays on the first or last scene. After a mode switch the old index carries
    /// over until the next step clamps it, e.g. from index 3 a forward step in a two-scene list
    /// lands on 1.
    /// </summary>
    public void ChangeSelectedScene(bool forward)
    {
        if(GameModes[0])
        {
            indexOfSelection += forward ? 1 : -1;
            indexOfSelection = Mathf.Clamp(indexOfSelection, 0, sceneSelectionRace.Length - 1);
            sceneToLoad = sceneSelectionRace[indexOfSelection];
        }
        if (GameModes[1])
        {
            indexOfSelection += forward ? 1 : -1;
            indexOfSelection = Mathf.Clamp(indexOfSelection, 0, sceneSelectionChase.Length - 1);
            sceneToLoad = sceneSelectionChase[indexOfSelection];
        }
        if (GameModes[2])
        {
            indexOfSelection += forward ? 1 : -1;
            indexOfSelection = Mathf.Clamp(indexOfSelection, 0, sceneSelectionSandBox.Length - 1);
            sceneToLoad = sceneSelectionSandBox[indexOfSelection];
        }
    }
    //Cars
    public void carsSliderChangeCheck()
    {
        carsInput.text = carsSlider.value.ToString();
    }

    public void carsInputFieldChangeCheck()
    {
        // Text that is not a number puts the slider's value back in the field. Setting the slider
        // value sends the change back through onValueChanged.
        if (float.TryParse(carsInput.text, out float cars))
            carsSlider.value = Mathf.FloorToInt(cars);
        else
            carsSliderChangeCheck();
    }

    //PLayers
    public void playerSliderChangeCheck()
    {
        // The icons react only to the exact values 1 to 4; any other value leaves them as they
        // were.
        playerInput.text = playerSlider.value.ToString();
        if (playerSlider.value == 1)
        {
            icon_Player1_Gamepad.SetActive(true);
            // The keyboard icon shows only for a single player, matching SimpleController, which
            // reads the default input axes when amountOfPlayers is 1 or less.
            icon_Player1_Keyboard.SetActive(true);
            icon_Player2_Gamepad.SetActive(false);
            icon_Player3_Gamepad.SetActive(false);
            icon_Player4_Gamepad.SetActive(false);
        }
        if (playerSlider.value == 2)
        {
            icon_Player1_Gamepad.SetActive(true);
            icon_Player1_Keyboard.SetActive(false);
            icon_Player2_Gamepad.SetActive(true);
            icon_Player3_Gamepad.SetActive(false);
            icon_Player4_Gamepad.SetActive(false);
        }
        if (playerSlider.value == 3)
        {
            icon_Player1_Gamepad.SetActive(true);
            icon_Player1_Keyboard.SetActive(false);
            icon_Player2_Gamepad.SetActive(true);
            icon_Player3_Gamepad.SetActive(true);
            icon_Player4_Gamepad.SetActive(false);
        }
        if (playerSlider.value == 4)
        {
            icon_Player1_Gamepad.SetActive(true);
            icon_Player1_Keyboard.SetActive(false);
            icon_Player2_Gamepad.SetActive(true);
            icon_Player3_Gamepad.SetActive(true);
            icon_Player4_Gamepad.SetActive(true);
        }
    }

    public void playerInputFieldChangeCheck()
    {
        // Same parse and floor as the cars field, so "2.9" becomes 2 players.
        if (float.TryParse(playerInput.text, out float players))
            playerSlider.value = Mathf.FloorToInt(players);
        else
            playerSliderChangeCheck();
    }

    /// <summary>
    /// Flips the gamepad flag of one setup slot, and only slot 0 also renumbers pads. With player 1
    /// on a gamepad, slots 0 to 3 take pads 1 to 4. On keyboard, slots 1 to 3 shift down to pads 1
    /// to 3 and slot 0 keeps its old number. For slot 0, setupPlayers needs at least four entries.
    /// </summary>
    public void toggleGamepadOnPlayer(int playerNr)
    {
        GameMaster.singleton.setupPlayers[playerNr].gamePad = !GameMaster.singleton.setupPlayers[playerNr].gamePad;
        if(playerNr == 0 && GameMaster.singleton.setupPlayers[playerNr].gamePad)
        {
            GameMaster.singleton.setupPlayers[0].gamePadNr = 1;
            GameMaster.singleton.setupPlayers[1].gamePadNr = 2;
            GameMaster.singleton.setupPlayers[2].gamePadNr = 3;
            GameMaster.singleton.setupPlayers[3].gamePadNr = 4;
        }
        if (playerNr == 0 && !GameMaster.singleton.setupPlayers[playerNr].gamePad)
        {
            GameMaster.singleton.setupPlayers[1].gamePadNr = 1;
            GameMaster.singleton.setupPlayers[2].gamePadNr = 2;
            GameMaster.singleton.setupPlayers[3].gamePadNr = 3;
        }
       
    }

    //LAPS
    public void lapsSliderChangeCheck()
    {
        lapsInput.text = lapsSlider.value.ToString();
    }

    public void lapsInputFieldChangeCheck()
    {
        // A typed "3" sets the slider to 3, which LoadLevel later stores as lapsToFinish 2.
        if (float.TryParse(lapsInput.text, out float laps))
            lapsSlider.value = Mathf.FloorToInt(laps);
        else
            lapsSliderChangeCheck();
    }
}
