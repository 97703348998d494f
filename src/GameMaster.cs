using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the menu's settings and carries them into the race scene; kept across scene loads.
/// </summary>
public class GameMaster : MonoBehaviour
{
    public static GameMaster singleton;

    public Player[] setupPlayers;

    public int amountOfStartingCars;
    public int amountOfPlayers;
    public int lapsToFinish;
    public bool raceMode;
    public bool chaseMode;
    public bool sandBoxMode;

    public bool wayPointMarker;
    public int amountOfWayPointsNeededForLap;
    // The share of a lap's waypoints a car must pass before the finish line counts the lap.
    public float neccessaryWayPointPercent = 0.5f;

    public List<SimpleController> playerCars;
    public List<SimpleController> carList;

    void Awake()
    {
        if (singleton == null)
        {
            singleton = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(this);
        }
    }
}
