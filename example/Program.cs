// The start. It plays the engine's part, as Unity would (Unity itself is the stand-in in stubs/): it loads the main
// menu and the race scene by creating their objects, runs the frames, plays the keyboard and the gamepads, and
// prints what the game's own UI shows.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using XInputDotNetPure;

public static class Program
{
    public const float Frame = 0.05f;
    public static MainMenu menu;
    public static Button startButton, padButton;
    public static Text levelText, trackText;
    public static WayPoint[] wayPoints;

    // Any scene that the menu loads is this race track.
    static Program() => SceneManager.sceneLoaded += (scene, mode) => BuildRace();

    // dotnet run --project example -- [cars] [players] [laps]
    static void Main(string[] args)
    {
        BuildMenu();
        StandIn.RunFrame(Frame);
        InputField[] fields = { menu.carsInput, menu.playerInput, menu.lapsInput };
        for (int i = 0; i < args.Length && i < fields.Length; i++)
            Type(fields[i], args[i]);
        PlugPads((int)menu.playerSlider.value - 1);
        StandIn.RunFrame(Frame);
        StandIn.RunFrame(Frame);
        Console.WriteLine($"Menu: cars {menu.carsInput.text}, players {menu.playerInput.text}, laps {menu.lapsInput.text}");
        GameObject[] icons = { menu.icon_Player1_Keyboard, menu.icon_Player1_Gamepad, menu.icon_Player2_Gamepad, menu.icon_Player3_Gamepad, menu.icon_Player4_Gamepad };
        Console.WriteLine("Controller icons: " + string.Join(", ", icons.Where(icon => icon.activeSelf).Select(icon => icon.name)));
        Console.WriteLine($"Track: {levelText.text}; music: {trackText.text}");
        Console.WriteLine("Player 1 pad toggle " + (padButton.interactable ? "can" : "can't") + " be clicked");
        Console.WriteLine("Start " + (startButton.interactable ? "can" : "can't") + " be clicked");
        if (!startButton.interactable)
            return;

        startButton.onClick.Invoke();
        StandIn.RunFrame(Frame);
        StandIn.RunFrame(Frame);
        SimpleController car = GameMaster.singleton.playerCars[0];
        PlayerUI hud = car.GetComponent<PlayerUI>();
        int frames = 0;
        for (; frames < 300 / Frame && GameMaster.singleton.carList.Any(other => !other.finished); frames++)
        {
            if (!car.finished)
                Drive(car);
            StandIn.RunFrame(Frame);
            if (frames % 100 == 99 && !car.finished)
                Console.WriteLine($"{(frames + 1) * Frame:0}s: place {hud.cornerPlacement.text}{hud.cornerUI.text}");
        }
        Console.WriteLine($"Race over after {frames * Frame:0}s");
        if (!car.finished)
            Console.WriteLine("Player 1 did not finish");
        foreach (GameObject board in RaceMode.singleton.RankingUIsToUpdate)
            foreach (Text row in board.transform.GetComponentsInChildren<Text>())
                Console.WriteLine(row.text);
    }

    // What a person does at a field: types, then ends the edit.
    public static void Type(InputField field, string text)
    {
        field.text = text;
        field.onEndEdit.Invoke(text);
    }

    public static void PlugPads(int count)
    {
        for (int i = 0; i < 4; i++)
            GamePad.SetState((PlayerIndex)i, new GamePadState { IsConnected = i < count });
    }

    // Player 1 at the keyboard: gas held, steering toward the car's next waypoint.
    public static void Drive(SimpleController car)
    {
        Vector3 toTarget = (car.activeWayPoint.position - car.transform.position).normalized;
        int steer = Vector3.Dot(car.transform.forward, toTarget) > 0.995f ? 0 : Math.Sign(Vector3.Dot(car.transform.right, toTarget));
        StandIn.axes["Vertical"] = 1;
        StandIn.axes["Horizontal"] = steer;
        StandIn.keys.Clear();
        StandIn.keys.Add(KeyCode.W);
        if (steer != 0)
            StandIn.keys.Add(steer > 0 ? KeyCode.D : KeyCode.A);
    }

    public static void BuildMenu()
    {
        GameObject scene = new GameObject("Main menu");
        scene.SetActive(false);
        GameMaster master = Add<GameMaster>(scene, "Game master");
        master.wayPointMarker = true;
        Color[] colors = { new Color(1, 0, 0), new Color(0, 0, 1), new Color(0, 1, 0), new Color(1, 1, 0) };
        // Player 1 starts on the keyboard, so the others take pads 1 to 3.
        master.setupPlayers = Enumerable.Range(0, 4).Select(i => new Player { playerNr = i + 1, playerName = "Player " + (i + 1), playerColor = colors[i], gamePad = i > 0, gamePadNr = Math.Max(i, 1) }).ToArray();
        Add<GamepadManager>(scene, "Gamepads");

        menu = Add<MainMenu>(scene, "Menu");
        menu.masterMixer = new AudioMixer();
        (menu.carsSlider, menu.carsInput) = NumberField(scene, "Cars", 0, 20, 3);
        (menu.playerSlider, menu.playerInput) = NumberField(scene, "Players", 1, 4, 1);
        (menu.lapsSlider, menu.lapsInput) = NumberField(scene, "Laps", 1, 10, 3);
        menu.icon_Player1_Keyboard = New("Player 1 keyboard", scene);
        menu.icon_Player1_Gamepad = New("Player 1 gamepad", scene);
        menu.icon_Player2_Gamepad = New("Player 2 gamepad", scene, false);
        menu.icon_Player3_Gamepad = New("Player 3 gamepad", scene, false);
        menu.icon_Player4_Gamepad = New("Player 4 gamepad", scene, false);
        menu.sceneSelectionRace = new[] { "TestScene", "Harbour" };
        menu.sceneSelectionChase = new[] { "City chase" };
        menu.sceneSelectionSandBox = new[] { "Sandbox" };
        menu.GameModes = new[] { true, false, false };

        startButton = Add<Button>(scene, "Start");
        startButton.onClick.AddListener(menu.ClickToLoad);
        ClickWhenPlayersReady ready = startButton.gameObject.AddComponent<ClickWhenPlayersReady>();
        ready.myButton = startButton;
        ready.playerSlider = menu.playerSlider;
        ready.playersXes = Enumerable.Range(0, 4).Select(i =>
        {
            HideWhenTooLittleGamepdas needsPad = Add<HideWhenTooLittleGamepdas>(scene, $"Player {i + 1} needs a pad");
            needsPad.gameObject.AddComponent<Image>();
            needsPad.playerNr = i;
            return needsPad;
        }).ToArray();
        padButton = Add<Button>(scene, "Player 1 pad toggle");
        padButton.onClick.AddListener(() => menu.toggleGamepadOnPlayer(0));
        OnlyClickableWhenSlider onlyWithPlayers = padButton.gameObject.AddComponent<OnlyClickableWhenSlider>();
        onlyWithPlayers.myButton = padButton;
        onlyWithPlayers.mySlider = menu.playerSlider;

        levelText = Add<Text>(scene, "Level");
        levelText.gameObject.AddComponent<LevelSelectText>().myText = levelText;
        trackText = Add<Text>(scene, "Track name");
        TrackNameUI trackName = trackText.gameObject.AddComponent<TrackNameUI>();
        trackName.myText = trackText;
        trackName.bgmSource = trackText.gameObject.AddComponent<AudioSource>();
        trackName.bgmSource.clip = new AudioClip { name = "Neon Drive", length = 180 };
        scene.SetActive(true);
    }

    // The track: a closed loop of eight waypoints, the finish line on the first, with the cars in rows behind it.
    public static void BuildRace()
    {
        GameObject scene = new GameObject("Race");
        scene.SetActive(false);
        GameObject prefabs = New("Prefabs", scene, false);
        Add<BoxCollider>(scene, "Ground", new Vector3(60, -0.8f, 20)).size = new Vector3(300, 2, 300);

        WayPointMaster track = Add<WayPointMaster>(scene, "Waypoints");
        wayPoints = Enumerable.Range(0, 8).Select(i =>
        {
            double angle = i * Math.PI / 4;
            WayPoint point = Add<WayPoint>(track.gameObject, "Waypoint " + i, new Vector3(60 - 60 * (float)Math.Cos(angle), 0, 20 + 60 * (float)Math.Sin(angle)));
            BoxCollider gate = point.gameObject.AddComponent<BoxCollider>();
            gate.isTrigger = true;
            gate.size = new Vector3(12, 4, 12);
            return point;
        }).ToArray();
        wayPoints[0].finishLine = true;
        wayPoints[7].nextWaypoint = wayPoints[0];

        RaceMode race = Add<RaceMode>(scene, "Race mode");
        race.RankingsUI = New("Rankings", prefabs);
        race.PlacementPrefab = Add<Text>(prefabs, "Row").gameObject;

        GameObject setup = New("Player setup", prefabs);
        PlayerSetup parts = setup.AddComponent<PlayerSetup>();
        parts.playerAudioEnabler = setup.AddComponent<EnableAudioSources>();
        parts.triggerCollider = setup.AddComponent<SphereCollider>();
        parts.triggerCollider.isTrigger = true;
        parts.playerController = Car<SimpleController>(setup, "Car", "Player");
        parts.playerController.myAudio.enabled = false;
        Add<Wheel>(parts.playerController.gameObject, "Front wheel left");
        Add<Wheel>(parts.playerController.gameObject, "Front wheel right");
        parts.playerCam = Add<Camera>(parts.playerController.gameObject, "Camera");
        parts.playerAudioListener = parts.playerCam.gameObject.AddComponent<AudioListener>();
        parts.playerCanvas = Add<Canvas>(setup, "Canvas");
        PlayerUI hud = parts.playerController.gameObject.AddComponent<PlayerUI>();
        hud.playerCanvas = parts.playerCanvas;
        hud.cornerPlacement = Add<Text>(parts.playerCanvas.gameObject, "Placement");
        hud.cornerUI = Add<Text>(parts.playerCanvas.gameObject, "Cars and lap");
        hud.wayPointArrow = New("Arrow", parts.playerController.gameObject);
        hud.wayPointMarker = New("Marker", setup);
        Add<PlayerSpawner>(scene, "Player spawner", new Vector3(-9, 0, 0)).playerSetupPrefab = setup;

        AI_Car bot = Car<AI_Car>(prefabs, "Bot", "AI_Car");
        bot.myPlayer.playerName = "Bot";
        Add<CarSpawner>(scene, "Car spawner", new Vector3(-9, 0, 6)).botPrefab = bot.gameObject;

        PauseMenu pause = Add<PauseMenu>(scene, "Pause");
        pause.pauseMenu = New("Pause menu", pause.gameObject, false);
        scene.SetActive(true);
    }

    static T Car<T>(GameObject parent, string name, string tag) where T : SimpleController, new()
    {
        T car = Add<T>(parent, name);
        car.gameObject.tag = tag;
        car.carIsStopped = false;
        car.acceleration = 20;
        car.topSpeed = 20;
        car.maxSteer = 1.5f;
        car.rigid = car.gameObject.AddComponent<Rigidbody>();
        car.gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 1, 4);
        car.gameObject.AddComponent<Renderer>();
        car.centerOfMass = New("Center of mass", car.gameObject).transform;
        car.myAudio = car.gameObject.AddComponent<AudioSource>();
        car.myAudio.clip = new AudioClip { name = "Crash", length = 1 };
        return car;
    }

    static (Slider, InputField) NumberField(GameObject scene, string name, float min, float max, float value)
    {
        Slider slider = Add<Slider>(scene, name + " slider");
        slider.minValue = min;
        slider.maxValue = max;
        slider.wholeNumbers = true;
        slider.value = value;
        InputField field = Add<InputField>(scene, name + " field");
        field.text = value.ToString();
        return (slider, field);
    }

    static GameObject New(string name, GameObject parent, bool active = true, Vector3 position = default)
    {
        GameObject created = new GameObject(name);
        created.transform.parent = parent.transform;
        created.transform.localPosition = position;
        created.SetActive(active);
        return created;
    }

    static T Add<T>(GameObject parent, string name, Vector3 position = default) where T : Component, new()
    {
        return New(name, parent, true, position).AddComponent<T>();
    }
}
