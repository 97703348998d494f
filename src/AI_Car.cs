using UnityEngine;

/// <summary>
/// A bot: it drives itself through SimpleController's AI branch, from waypoint to waypoint.
/// </summary>
public class AI_Car : SimpleController
{
    // Time since the last waypoint; WayPoint resets it.
    public float timeSpentOnWaypoint;

    protected override void Start()
    {
        aiDrive = true;
        base.Start();
    }

    // Update is called once per frame
    void Update()
    {
        timeSpentOnWaypoint += Time.deltaTime;
    }
}
