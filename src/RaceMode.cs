/*
 * Times the race and records finishers in order. WayPoint calls OnFinish when a car's laps exceed
 * lapsToFinish. OnFinish stamps the finish time and adds a line to every ranking panel already
 * shown. For a human player, it also hands the car to the AI and opens that player's own panel,
 * listing everyone who has finished so far.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RaceMode : MonoBehaviour
{
    public static RaceMode singleton;
    public List<SimpleController> finishedCars;
    public int lapsToFinish;
    public float timeSinceStart;
    float minutes, seconds;

    public GameObject RankingsUI;
    public GameObject PlacementPrefab;

    public List<GameObject> RankingUIsToUpdate;
    void Awake()
    {
        if (singleton == null)
        {
            singleton = this;
        }
        else
        {
            Destroy(this);
        }
    }

    private void Start()
    {
        // A lapsToFinish of 0 means the menu's value is taken from GameMaster.
        if (lapsToFinish == 0 && GameMaster.singleton != null)
            lapsToFinish = GameMaster.singleton.lapsToFinish;
    }

    // Update is called once per frame
    void Update()
    {
        timeSinceStart += Time.deltaTime;
    }

    public void OnFinish(SimpleController finishedCar)
    {
        // A car that crosses the finish line again adds nothing.
        if (finishedCar.finished)
            return;

        finishedCar.finished = true;
        finishedCars.Add(finishedCar);
        finishedCar.finishTime = timeSinceStart;

        // Only the first ten finishers are added to open panels.
        if(singleton.RankingUIsToUpdate.Count > 0 && singleton.finishedCars.Count <= 10)
        {
            for (int i = 0; i < RankingUIsToUpdate.Count; i++)
            {
                GameObject curPlacement = Instantiate(PlacementPrefab, RankingUIsToUpdate[i].transform);
                // Shown as minutes and seconds, so 125.5 s appears as "02:05.50".
                curPlacement.GetComponent<Text>().text = finishedCars.Count + ". " + finishedCar.myPlayer.playerName + " : Time: " + Mathf.Floor(timeSinceStart / 60).ToString("00") + ":" + (timeSinceStart % 60).ToString("00.00");
            }
           
        }
        if (finishedCar.CompareTag("Player"))
        {
            // Destroy takes effect after the current update, so the GetComponent calls below still
            // find the PlayerUI.
            Destroy(finishedCar.GetComponent<PlayerUI>());
            // With aiDrive set, ReadControls steers toward waypoints, so the car keeps driving
            // after the finish.
            finishedCar.aiDrive = true;
            finishedCar.GetComponent<PlayerUI>().wayPointArrow.SetActive(false);
            GameObject clone = Instantiate(RankingsUI, finishedCar.GetComponent<PlayerUI>().playerCanvas.transform);

            int alreadyReached = 0;
            foreach (SimpleController racer in finishedCars)
            {
                alreadyReached++;

                GameObject curPlacement = Instantiate(PlacementPrefab, clone.transform);

                curPlacement.GetComponent<Text>().text = alreadyReached + ". " + racer.myPlayer.playerName + " : Time: " + Mathf.Floor(racer.finishTime / 60).ToString("00") + ":" + (racer.finishTime % 60).ToString("00.00");

                // At the tenth line the list stops, and that line shows this car's own rank and
                // time.
                if (alreadyReached >= 10)
                {
                    curPlacement.GetComponent<Text>().text = finishedCars.Count + ". " + finishedCar.myPlayer.playerName + " : Time: " + Mathf.Floor(timeSinceStart / 60).ToString("00") + ":" + (timeSinceStart % 60).ToString("00.00");
                    break;
                }
            }

           
            // Later finishers are then appended to this panel too.
            RankingUIsToUpdate.Add(clone);
        }
    }
    
}
