/*
 * Tests drive the game the way a player would, through its menu. Each test starts from Menu or
 * Race: StandIn.Reset clears what earlier tests left, pads are plugged in, the menu is built,
 * values are typed, start is clicked, and frames are run before the test reads singletons such as
 * GameMaster, RaceMode and CarSpawner. Input comes from what the test writes into StandIn.axes,
 * StandIn.keys, StandIn.buttonsDown and GamePad.SetState before it runs frames. All of this lives
 * in statics and singletons, so the assembly attribute below makes the tests run one at a time.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using XInputDotNetPure;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test loads the game as the example does: the menu, typed numbers, start, and frames of the stand-in.
public class GameTests
{
    /// <summary>
    /// Runs count frames, each one by passing Program.Frame to StandIn.RunFrame; a count of zero
    /// runs none.
    /// </summary>
    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            StandIn.RunFrame(Program.Frame);
    }

    /// <summary>
    /// The order matters: Reset clears the previous test's state before pads and menu are set up,
    /// pads are plugged in before the menu is built, and one frame runs before the menu is returned
    /// to the caller.
    /// </summary>
    static MainMenu Menu(int pads = 0)
    {
        StandIn.Reset();
        Program.PlugPads(pads);
        Program.BuildMenu();
        Frames(1);
        return Program.menu;
    }

    /// <summary>
    /// Checks interactable before invoking, so clicking a disabled button fails the test instead of
    /// running a handler a player could not reach.
    /// </summary>
    static void Click(Button button)
    {
        Assert.True(button.interactable);
        button.onClick.Invoke();
    }

    // Player 1's car, once the race has started.
    static SimpleController Race(string cars, string players = "1", string laps = "1", int mode = 0)
    {
        // Three pads are plugged in so that the player counts used by Race's callers do not hold
        // back the start button.
        MainMenu menu = Menu(3);
        menu.enableGameMode(mode);
        Program.Type(menu.carsInput, cars);
        Program.Type(menu.playerInput, players);
        Program.Type(menu.lapsInput, laps);
        // Two frames run before Click, which asserts that the start button is interactable.
        Frames(2);
        Click(Program.startButton);
        // Two more frames run after the click, before playerCars is read.
        Frames(2);
        return GameMaster.singleton.playerCars[0];
    }

    /// <summary>
    /// Stops at the first frame where done is true, or after 6000 frames; the final assert fails
    /// the test on that limit.
    /// </summary>
    static void RunUntil(Func<bool> done, SimpleController driven = null)
    {
        for (int i = 0; i < 6000 && !done(); i++)
        {
            // Drive is only called while the car is unfinished;
            // FinishersAreRankedOnThePlayersBoard shows that a finished player car has aiDrive
            // set.
            if (driven != null && !driven.finished)
                Program.Drive(driven);
            StandIn.RunFrame(Program.Frame);
        }
        Assert.True(done());
    }

    // Moves the car through the given waypoints' gates, a frame each.
    static void Pass(SimpleController car, params int[] wayPoints)
    {
        // Waypoints are passed in the order given, with one frame after each move so that the gate
        // there can register the car.
        foreach (int i in wayPoints)
        {
            car.transform.position = Program.wayPoints[i].transform.position;
            Frames(1);
        }
    }

    /// <summary>
    /// Returns the text of every Text under ranking board i, one entry per row, in child order.
    /// </summary>
    static string[] Board(int i) => RaceMode.singleton.RankingUIsToUpdate[i].transform.GetComponentsInChildren<Text>().Select(row => row.text).ToArray();

    [Fact]
    public void CarsFieldAndSliderStayInStepAndThatManyBotsRace()
    {
        MainMenu menu = Menu();
        Program.Type(menu.carsInput, "99");
        // "99" is held at 20 and the field is rewritten to match; the non-number "lots" leaves the
        // slider where it was.
        Assert.Equal(20, menu.carsSlider.value);
        Assert.Equal("20", menu.carsInput.text);
        Program.Type(menu.carsInput, "lots");
        Assert.Equal(20, menu.carsSlider.value);
        // Moving the slider writes its value back into the field.
        menu.carsSlider.value = 4;
        Assert.Equal("4", menu.carsInput.text);
        Frames(1);
        Click(Program.startButton);
        Frames(2);
        Assert.Equal(4, GameMaster.singleton.amountOfStartingCars);
        Assert.Equal(4, CarSpawner.singleton.botList.Count(bot => bot.CompareTag("AI_Car") && bot.aiDrive));
        // Four bots plus the one player gives five cars in carList.
        Assert.Equal(5, GameMaster.singleton.carList.Count);
    }

    [Fact]
    public void PlayersSpawnWithTheirSetupAndOnlyTheFirstIsHeard()
    {
        Race("0", "2");
        Assert.Equal(2, GameMaster.singleton.amountOfPlayers);
        SimpleController[] cars = GameMaster.singleton.playerCars.ToArray();
        Assert.Equal(new[] { "Player 1", "Player 2" }, cars.Select(car => car.myPlayer.playerName));
        // Player 1 uses the keyboard and player 2 a gamepad; the red channels 1 and 0 tell their
        // colours apart.
        Assert.Equal(new[] { false, true }, cars.Select(car => car.myPlayer.gamePad));
        Assert.Equal(new[] { 1f, 0f }, cars.Select(car => car.GetComponentInChildren<Renderer>().material.color.r));
        PlayerSetup[] setups = cars.Select(car => car.transform.parent.GetComponent<PlayerSetup>()).ToArray();
        // Player 1's listener, audio enabler, trigger and car audio are expected on, and player
        // 2's all off.
        foreach (bool heard in new[] { true, false })
        {
            PlayerSetup setup = setups[heard ? 0 : 1];
            Assert.Equal(heard, setup.playerAudioListener.enabled);
            Assert.Equal(heard, setup.playerAudioEnabler.enabled);
            Assert.Equal(heard, setup.triggerCollider.enabled);
            Assert.Equal(heard, setup.playerController.myAudio.enabled);
        }
    }

    [Fact]
    public void ControllerIconsFollowThePlayerCount()
    {
        MainMenu menu = Menu();
        GameObject[] icons = { menu.icon_Player1_Keyboard, menu.icon_Player1_Gamepad, menu.icon_Player2_Gamepad, menu.icon_Player3_Gamepad, menu.icon_Player4_Gamepad };
        // Each string is indexed by player count minus one, and each character is one icon in the
        // order of the icons array. With one player the keyboard and pad 1 icons show; with two or
        // more, pads 1 up to the player count show.
        string[] shown = { "11000", "01100", "01110", "01111" };
        for (int players = 4; players >= 1; players--)
        {
            Program.Type(menu.playerInput, players.ToString());
            Assert.Equal(players.ToString(), menu.playerInput.text);
            Assert.Equal(shown[players - 1], string.Concat(icons.Select(icon => icon.activeSelf ? 1 : 0)));
        }
    }

    [Fact]
    public void TheRaceEndsAfterTheLapsSetInTheMenu()
    {
        SimpleController car = Race("0", "1", "2");
        // Typing "2" laps stores 1 in lapsToFinish, yet the car only finishes once collectedLaps
        // reaches 2.
        Assert.Equal(1, GameMaster.singleton.lapsToFinish);
        RunUntil(() => car.collectedLaps == 1, car);
        Assert.False(car.finished);
        RunUntil(() => car.finished, car);
        Assert.Equal(2, car.collectedLaps);
    }

    [Fact]
    public void ModeAndSceneChoiceReachTheRace()
    {
        MainMenu menu = Menu();
        // From the start, two steps forward reach "Harbour" and two steps back return to
        // "TestScene". After mode 2, one step forward gives "Sandbox"; after mode 1, one step back
        // labels the level "City chase".
        menu.ChangeSelectedScene(true);
        menu.ChangeSelectedScene(true);
        Assert.Equal("Harbour", menu.sceneToLoad);
        menu.ChangeSelectedScene(false);
        menu.ChangeSelectedScene(false);
        Assert.Equal("TestScene", menu.sceneToLoad);
        menu.enableGameMode(2);
        menu.ChangeSelectedScene(true);
        Assert.Equal("Sandbox", menu.sceneToLoad);
        menu.enableGameMode(1);
        menu.ChangeSelectedScene(false);
        Frames(1);
        Assert.Equal("City chase", Program.levelText.text);
        Click(Program.startButton);
        Frames(2);
        // Mode 1 sets only chaseMode, and a RaceMode singleton still exists.
        Assert.Equal((false, true, false), (GameMaster.singleton.raceMode, GameMaster.singleton.chaseMode, GameMaster.singleton.sandBoxMode));
        Assert.True(RaceMode.singleton != null);
    }

    [Fact]
    public void StartWaitsForEnoughGamepads()
    {
        MainMenu menu = Menu(1);
        Program.Type(menu.playerInput, "3");
        Frames(2);
        // playersXes[2] is the third player's mark; it stays shown and start stays disabled while
        // too few pads are plugged in.
        Assert.True(Program.startButton.GetComponent<ClickWhenPlayersReady>().playersXes[2].GetComponent<Image>().enabled);
        Assert.False(Program.startButton.interactable);
        Program.PlugPads(2);
        Frames(2);
        Assert.False(Program.startButton.GetComponent<ClickWhenPlayersReady>().playersXes[2].GetComponent<Image>().enabled);
        Assert.True(Program.startButton.interactable);
    }

    [Fact]
    public void ReadinessAndPadNumbering()
    {
        MainMenu menu = Menu();
        Frames(2);
        Assert.True(Program.startButton.interactable);
        // With one player the start button is ready and the pad button is disabled; it becomes
        // usable at two and three players.
        Assert.False(Program.padButton.interactable);
        foreach (string players in new[] { "2", "3" })
        {
            Program.Type(menu.playerInput, players);
            Frames(1);
            Assert.True(Program.padButton.interactable);
        }
        Player[] setup = GameMaster.singleton.setupPlayers;
        // The first click moves player 1 to a gamepad, numbering the four setup players' pads 1 to
        // 4. The second click returns player 1 to the keyboard, and the others are renumbered from
        // 1.
        Click(Program.padButton);
        Assert.True(setup[0].gamePad);
        Assert.Equal(new[] { 1, 2, 3, 4 }, setup.Select(player => player.gamePadNr));
        Click(Program.padButton);
        Assert.False(setup[0].gamePad);
        Assert.Equal(new[] { 1, 2, 3 }, setup.Skip(1).Select(player => player.gamePadNr));
    }

    [Fact]
    public void StoredVolumesReachTheMixer()
    {
        // Stored before Menu builds the menu. The crash volume was never stored and is expected at
        // 0.
        PlayerPrefs.SetFloat("Volume_Master", -20);
        MainMenu menu = Menu();
        Assert.True(menu.masterMixer.GetFloat("Volume_Master", out float master) && master == -20);
        Assert.True(menu.masterMixer.GetFloat("Volume_Crash", out float crash) && crash == 0);
    }

    [Fact]
    public void InputDrivesAndSteersTheCarAndItsWheels()
    {
        SimpleController car = Race("0");
        // Full throttle and full right steer for ten frames: the car moves along +z, turns toward
        // +x, and its wheel yaws positive.
        StandIn.axes["Vertical"] = 1;
        StandIn.axes["Horizontal"] = 1;
        Frames(10);
        Assert.True(car.speed > 0 && car.transform.position.z > 0);
        Assert.True(car.transform.forward.x > 0);
        Assert.True(car.GetComponentInChildren<Wheel>().transform.localRotation.y > 0);
    }

    [Fact]
    public void DrivingRules()
    {
        SimpleController car = Race("0");
        // Steering without throttle is expected to leave the heading unchanged.
        StandIn.axes["Horizontal"] = 1;
        Frames(3);
        Assert.Equal(Vector3.forward, car.transform.forward);
        StandIn.axes["Horizontal"] = 0;
        StandIn.axes["Vertical"] = 1;
        // At 25 along z with full throttle, one frame is expected to keep the speed at 25, to
        // three decimals.
        car.rigid.velocity = new Vector3(0, 0, 25);
        Frames(1);
        Assert.Equal(25, car.rigid.velocity.z, 3);
        // With Vertical still at 1, a VerticalNeg of 0.5 is expected to give verticalInput -0.5.
        StandIn.axes["VerticalNeg"] = 0.5f;
        Frames(1);
        Assert.Equal(-0.5f, car.verticalInput);
        StandIn.axes.Clear();
        car.rigid.velocity = new Vector3();
        // Lifted five units, the car is not grounded; throttle then adds no z speed while it
        // falls.
        car.transform.position += Vector3.up * 5;
        Frames(1);
        Assert.False(car.grounded);
        StandIn.axes["Vertical"] = 1;
        Frames(1);
        Assert.Equal(0, car.rigid.velocity.z);
        Assert.True(car.rigid.velocity.y < 0);
    }

    [Fact]
    public void EachPlayerDrivesWithKeysOrAGamepad()
    {
        SimpleController keyboard = Race("0", "2"), pad = GameMaster.singleton.playerCars[1];
        // With W, S and A held, the keyboard player is expected to read -1 on both axes.
        StandIn.keys.UnionWith(new[] { KeyCode.W, KeyCode.S, KeyCode.A });
        // Marks the state connected, sets pad index One (the pad player 2 drives with), runs two
        // frames and returns that car's vertical input.
        float Press(GamePadState state)
        {
            state.IsConnected = true;
            GamePad.SetState(PlayerIndex.One, state);
            Frames(2);
            return pad.verticalInput;
        }
        Assert.Equal(1, Press(new GamePadState { Triggers = { Right = 1 } }));
        Assert.Equal((-1f, -1f), (keyboard.verticalInput, keyboard.horizontalInput));
        Assert.True(pad.rigid.velocity.z > 0);
        // Examples: A with left 0.1 gives 1, right 1 with left 0.5 gives -0.5, and right 1 with B
        // gives -1.
        Assert.Equal(1, Press(new GamePadState { Buttons = { A = ButtonState.Pressed }, Triggers = { Left = 0.1f } }));
        Assert.Equal(-0.5f, Press(new GamePadState { Triggers = { Right = 1, Left = 0.5f } }));
        Assert.Equal(-1, Press(new GamePadState { Triggers = { Right = 1 }, Buttons = { B = ButtonState.Pressed } }));
        Press(new GamePadState { ThumbSticks = { Left = { X = -0.7f } } });
        Assert.Equal(-0.7f, pad.horizontalInput);
    }

    [Fact]
    public void BotsDriveFromWaypointToWaypointToTheFinish()
    {
        Race("2");
        RunUntil(() => CarSpawner.singleton.botList.All(bot => bot.finished));
        // Each bot finishes one lap, and its timeSpentOnWaypoint lies strictly between 0 and 5
        // seconds.
        Assert.All(CarSpawner.singleton.botList, bot => Assert.True(bot.collectedLaps == 1 && bot.timeSpentOnWaypoint > 0 && bot.timeSpentOnWaypoint < 5));
        Assert.Equal(2, RaceMode.singleton.finishedCars.Count);
    }

    [Fact]
    public void WaypointsCountInOrderAndLapsAfterEnoughOfThem()
    {
        SimpleController car = Race("0");
        // The track has eight waypoints, numbered 0 to 7 in list order.
        Assert.Equal(Enumerable.Range(0, 8), Program.wayPoints.Select(point => point.number));
        // After gates 0 and 2 the expected counts are 0 waypoints, 0 laps and score 2, and the
        // active waypoint becomes 3.
        Pass(car, 0, 2);
        Assert.Equal((0, 0, 2), (car.collectedWayPoints, car.collectedLaps, car.score));
        Assert.Equal(Program.wayPoints[3].transform, car.activeWayPoint);
        // Reaching 0 again completes the lap, giving score 100 and a finish since one lap was
        // typed.
        Pass(car, 3, 4, 5, 6, 7, 0);
        Assert.Equal((1, 100), (car.collectedLaps, car.score));
        Assert.True(car.finished);
        // A second lap after finishing does not add a second entry to finishedCars.
        Pass(car, 1, 2, 3, 4, 5, 6, 7, 0);
        Assert.Single(RaceMode.singleton.finishedCars);
    }

    [Fact]
    public void OutsideRaceModeALapDoesNotFinish()
    {
        // Mode 2 counts the lap without finishing it, and the corner text shows "Lap: 2" with no
        // lap total.
        SimpleController car = Race("0", mode: 2);
        Pass(car, 0, 1, 2, 3, 4, 5, 6, 7, 0);
        Assert.Equal(1, car.collectedLaps);
        Assert.False(car.finished);
        Frames(10);
        Assert.Equal(("1", "/1 Lap: 2"), (car.GetComponent<PlayerUI>().cornerPlacement.text, car.GetComponent<PlayerUI>().cornerUI.text));
    }

    [Fact]
    public void HudShowsPlaceArrowAndMarker()
    {
        SimpleController car = Race("2");
        PlayerUI hud = car.GetComponent<PlayerUI>();
        Frames(10);
        // With two bots, player 1 starts in place 3 of 3, on lap 1 of 1.
        Assert.Equal(("3", "/3 Lap: 1/1"), (hud.cornerPlacement.text, hud.cornerUI.text));
        Pass(car, 0);
        // The arrow points at the next waypoint raised three units, while the marker sits on the
        // waypoint itself.
        Vector3 toTarget = Program.wayPoints[1].transform.position + Vector3.up * 3 - hud.wayPointArrow.transform.position;
        Assert.Equal(toTarget.normalized, hud.wayPointArrow.transform.forward);
        Assert.Equal(Program.wayPoints[1].transform.position, hud.wayPointMarker.transform.position);
        // Console output is captured to check that passing gates after finishing writes nothing,
        // while the active waypoint still moves on to 2.
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        Pass(car, 1, 2, 3, 4, 5, 6, 7, 0, 1);
        Assert.True(car.finished);
        Assert.Equal(Program.wayPoints[2].transform, car.activeWayPoint);
        Assert.Equal("", log.ToString());
    }

    [Fact]
    public void TiedCarsShareAPlace()
    {
        SimpleController car = Race("1");
        SimpleController bot = CarSpawner.singleton.botList[0];
        foreach (SimpleController stopped in new[] { car, bot })
        {
            // With both cars stopped at the origin they share place 1; moving the bot one unit
            // forward puts the player second.
            stopped.carIsStopped = true;
            stopped.verticalInput = stopped.horizontalInput = 0;
            stopped.rigid.velocity = new Vector3();
            stopped.transform.position = new Vector3();
        }
        Frames(10);
        Assert.Equal(1, car.GetComponent<PlayerUI>().placement);
        bot.transform.position = Vector3.forward;
        Frames(10);
        Assert.Equal(2, car.GetComponent<PlayerUI>().placement);
    }

    [Fact]
    public void ChaseModeShowsNoPlacement()
    {
        SimpleController car = Race("1", mode: 1);
        Frames(10);
        // In chase mode the corner text is left null.
        Assert.Null(car.GetComponent<PlayerUI>().cornerUI.text);
    }

    [Fact]
    public void FinishersAreRankedOnThePlayersBoard()
    {
        SimpleController car = Race("2");
        RunUntil(() => GameMaster.singleton.carList.All(other => other.finished), car);
        string[] rows = Board(0);
        Assert.Equal(3, rows.Length);
        Assert.Single(rows, row => row.Contains(". Player 1 : Time: 00:"));
        Assert.Equal(2, rows.Count(row => row.Contains(". Bot : Time: 00:")));
        // Once finished, the player's car is driven by AI and has no PlayerUI.
        Assert.True(car.aiDrive);
        Assert.Null(car.GetComponent<PlayerUI>());
    }

    [Fact]
    public void BoardsStopAtTenRows()
    {
        SimpleController first = Race("12", "2");
        RaceMode race = RaceMode.singleton;
        // 125.5 seconds appears as "02:05.50": 2 minutes and 5.50 seconds.
        race.timeSinceStart = 125.5f;
        race.OnFinish(first);
        Assert.Equal(new[] { "1. Player 1 : Time: 02:05.50" }, Board(0));
        Assert.False(first.GetComponent<PlayerUI>().wayPointArrow.activeSelf);
        // Nine more bot finishes fill board 0 to ten rows. Player 2 then finishes 11th: board 1
        // shows that row as its tenth, and board 0 stays at ten.
        foreach (AI_Car bot in CarSpawner.singleton.botList.Take(9))
            race.OnFinish(bot);
        Assert.Equal(10, Board(0).Length);
        race.OnFinish(GameMaster.singleton.playerCars[1]);
        Assert.Equal(10, Board(1).Length);
        Assert.Equal("11. Player 2 : Time: 02:05.50", Board(1)[9]);
        Assert.Equal(10, Board(0).Length);
    }

    [Fact]
    public void CancelPausesAndResumes()
    {
        Race("0");
        PauseMenu pause = RaceMode.singleton.transform.parent.GetComponentInChildren<PauseMenu>();
        // Each added "Cancel" is a single press. The first pauses the race: timeScale 0, pause
        // menu shown, race time held over five frames. The second press resumes it.
        StandIn.buttonsDown.Add("Cancel");
        Frames(1);
        float time = RaceMode.singleton.timeSinceStart;
        Frames(5);
        Assert.Equal((0f, true, time), (Time.timeScale, pause.pauseMenu.activeSelf, RaceMode.singleton.timeSinceStart));
        StandIn.buttonsDown.Add("Cancel");
        Frames(2);
        Assert.Equal((1f, false), (Time.timeScale, pause.pauseMenu.activeSelf));
        Assert.True(RaceMode.singleton.timeSinceStart > time);
    }

    [Fact]
    public void TrackNameShowsTheMusic()
    {
        Menu();
        Assert.Equal("Neon Drive", Program.trackText.text);
    }

    [Fact]
    public void HittingABuildingPlaysTheCrashSound()
    {
        SimpleController car = Race("0");
        // A tagged four-unit box six units ahead; the car drives into it until the crash sound
        // plays, and its pitch is expected between 0.8 and 1.2.
        GameObject building = new GameObject("Building") { tag = "Building" };
        building.AddComponent<BoxCollider>().size = new Vector3(4, 4, 4);
        building.transform.position = car.transform.position + Vector3.forward * 6;
        StandIn.axes["Vertical"] = 1;
        RunUntil(() => car.myAudio.isPlaying);
        Assert.InRange(car.myAudio.pitch, 0.8f, 1.2f);
    }
}
