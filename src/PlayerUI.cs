/*
 * Tracks one player car's race progress for its on-screen display. Every frame it points an arrow
 * at the controller's active waypoint, and it moves an optional marker when WayPoint reports a new
 * target. Every checkPlacementEverySeconds it recomputes the car's place among GameMaster.carList.
 * CornerUIUpdate writes placement and lap text into the corner labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerUI : MonoBehaviour
{
    public SimpleController playerController;
    public int reachedWayPoints;
    public int lapsCount;
    public int lastVisitedWayPointNr;
    public WayPoint activeWayPoint;
    public GameObject wayPointMarker;
    public GameObject wayPointArrow;
    public Text cornerUI;
    public Text cornerPlacement;
    public Canvas playerCanvas;

    public int placement;
    public float checkPlacementEverySeconds = 0.5f;
    private float distanceToWaypointBot;
    private float distanceToWaypointPlayer;


    // Start is called before the first frame update
    void Start()
    {
        if (WayPointMaster.singleton != null)
        {
            if (activeWayPoint == null)
                activeWayPoint = WayPointMaster.singleton.waypointList[0];
        }
        playerController = GetComponent<SimpleController>();
        // The coroutine reschedules itself after each check, so placement refreshes every 0.5 s by
        // default until this component is destroyed or its GameObject is deactivated.
        StartCoroutine(WaitForCheckPlacement(checkPlacementEverySeconds));

    }

    // Update is called once per frame
    void Update()
    {
        if (wayPointArrow != null && playerController.activeWayPoint != null)
        {
            // Aims three units above the waypoint.
            wayPointArrow.transform.LookAt(playerController.activeWayPoint.position + (Vector3.up * 3));
        }
    }

    public void ChangeMarker(WayPoint newWayPoint)
    {
        if (wayPointMarker != null && GameMaster.singleton.wayPointMarker)
        {
            wayPointMarker.transform.position = newWayPoint.transform.position;
        }
    }

    public void LapFinished()
    {
        // A lap counts only after enough waypoints were reached, and the count resets either way.
        if (reachedWayPoints >= GameMaster.singleton.amountOfWayPointsNeededForLap)
        {
            lapsCount++;
            
        }
        reachedWayPoints = 0;
        if(cornerUI != null)
            CornerUIUpdate();
    }

    public void CheckForPlacement()
    {
        // Starts at 1 and adds one for each car that CompareTo ranks ahead; the car itself
        // compares as 0 and adds nothing. For example, two cars ahead gives placement 3.
        placement = 1;

        for (int i = 0; i < GameMaster.singleton.carList.Count; i++)
        {
            if(playerController.CompareTo(GameMaster.singleton.carList[i]) < 0)
            {
                placement++;
            }
        }
        if(cornerUI != null)
            CornerUIUpdate();
    }

    public void CornerUIUpdate()
    {
        // Overwrites lapsCount with the controller's collectedLaps, which WayPoint maintains.
        lapsCount = playerController.collectedLaps;
        if(GameMaster.singleton.raceMode)
        {
            cornerPlacement.text = placement.ToString();
            // For example, 4 bots, 2 players, lapsCount 0 and lapsToFinish 2 give "/6 Lap: 1/3"
            // next to the placement.
            cornerUI.text = "/" + (CarSpawner.singleton.botList.Count + GameMaster.singleton.amountOfPlayers) + " Lap: " + (lapsCount + 1) + "/" + (GameMaster.singleton.lapsToFinish + 1);
        }
        if(GameMaster.singleton.sandBoxMode)
        {
            cornerPlacement.text = placement.ToString();
            cornerUI.text = "/" + (CarSpawner.singleton.botList.Count + GameMaster.singleton.amountOfPlayers) + " Lap: " + (lapsCount + 1);
        }
    }

    System.Collections.IEnumerator WaitForCheckPlacement(float timeToWait)
    {
        yield return new WaitForSeconds(timeToWait);
        CheckForPlacement();
        StartCoroutine(WaitForCheckPlacement(timeToWait));
    }
}
