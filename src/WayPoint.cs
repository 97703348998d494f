/*
 * Detects cars entering this waypoint's trigger and advances their race progress, treating cars
 * tagged AI_Car and Player alike. Entering the active waypoint adds to the car's collected count.
 * At a finish line, enough collected waypoints turn into a lap, which may end the race through
 * RaceMode. Entering any waypoint sets the car's score and next target, and a player's marker also
 * moves.
 */
using UnityEngine;

public class WayPoint : MonoBehaviour
{
    public int number;
    public WayPoint nextWaypoint;
    public bool finishLine;

    // Start is called before the first frame update
    void Start()
    {

        if (nextWaypoint == null)
        {
            // The default successor is the next list entry, which relies on WayPointMaster
            // numbering in OnEnable. The last waypoint needs nextWaypoint assigned, since number +
            // 1 is past the list's end.
            nextWaypoint = WayPointMaster.singleton.waypointList[number + 1];
        }
    }


    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("AI_Car"))
        {
            other.GetComponent<AI_Car>().timeSpentOnWaypoint = 0;
            // Set for any waypoint touched, even out of order.
            other.GetComponent<AI_Car>().nrOfLastWayPoint = this.number;

            //passed a waypoint
            if (other.GetComponent<AI_Car>().activeWayPoint == this.transform)
            {
                // Only the expected waypoint counts toward a lap.
                other.GetComponent<AI_Car>().collectedWayPoints++;

                //if waypoint is a finish LINE
                if (finishLine)
                {
                    //certain amount of waypoints to count for a lap(so that the player cant cut corners)
                    float collectedWayPoints = other.GetComponent<AI_Car>().collectedWayPoints;

                    // For example, 20 waypoints with a percent of 0.8 need 16 collected before the
                    // finish line counts a lap.
                    float threshold = WayPointMaster.singleton.waypointList.Count * GameMaster.singleton.neccessaryWayPointPercent;
                    if (collectedWayPoints >= threshold)
                    {
                        other.GetComponent<AI_Car>().collectedLaps++;

                        if (GameMaster.singleton.raceMode)
                        {
                            // With lapsToFinish 2, the third counted lap finishes the race.
                            if (other.GetComponent<AI_Car>().collectedLaps > GameMaster.singleton.lapsToFinish)
                            {
                                RaceMode.singleton.OnFinish(other.GetComponent<AI_Car>());
                            }
                        }
                    }
                    // Reset on every finish-line crossing, whether the lap counted or not, so each
                    // lap needs its own set.
                    other.GetComponent<AI_Car>().collectedWayPoints = 0;
                }
            }
                // Score is laps * 100 + waypoint number, e.g. 2 laps at waypoint 7 gives 207.
                // Score and the new target are set on any waypoint entered.
                other.GetComponent<AI_Car>().score = other.GetComponent<AI_Car>().collectedLaps * 100 + this.number;
                other.GetComponent<AI_Car>().activeWayPoint = nextWaypoint.transform;
            
        }
            else if (other.CompareTag("Player"))
        {
            // Player cars follow the same rules as the AI branch, without the timer reset.
            other.GetComponent<SimpleController>().nrOfLastWayPoint = this.number;

            //passed a waypoint
            if (other.GetComponent<SimpleController>().activeWayPoint == this.transform)
            {
                other.GetComponent<SimpleController>().collectedWayPoints++;

                //if waypoint is a finish LINE
                if (finishLine)
                {
                    //certain amount of waypoints to count for a lap(so that the player cant cut corners)
                    float collectedWayPoints = other.GetComponent<SimpleController>().collectedWayPoints;

                    float threshold = WayPointMaster.singleton.waypointList.Count * GameMaster.singleton.neccessaryWayPointPercent;
                    if (collectedWayPoints >= threshold)
                    {
                        other.GetComponent<SimpleController>().collectedLaps++;
                        if (GameMaster.singleton.raceMode)
                        {
                            if (other.GetComponent<SimpleController>().collectedLaps > GameMaster.singleton.lapsToFinish)
                            {
                                RaceMode.singleton.OnFinish(other.GetComponent<SimpleController>());
                            }
                        }
                    }
                    other.GetComponent<SimpleController>().collectedWayPoints = 0;
                }
            }
                other.GetComponent<SimpleController>().score = other.GetComponent<SimpleController>().collectedLaps * 100 + this.number;
                other.GetComponent<SimpleController>().activeWayPoint = nextWaypoint.transform;
                // A finished player has no PlayerUI any more.
                if (other.GetComponent<PlayerUI>() != null)
                    other.GetComponent<PlayerUI>().ChangeMarker(nextWaypoint);
            
        }
    }
}
