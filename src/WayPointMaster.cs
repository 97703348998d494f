/*
 * Keeps the shared list of the track's waypoints. On enable, it collects every WayPoint below it
 * in hierarchy order and numbers them; WayPoint, PlayerUI and SimpleController read this list.
 */
using System.Collections.Generic;
using UnityEngine;

public class WayPointMaster : MonoBehaviour
{
    public static WayPointMaster singleton;
    public List<WayPoint> waypointList;

    void Awake()
    {
        if(singleton == null)
        {
            singleton = this;
        }
        else
        {
            Debug.Log("Waypoint Singleton Conflict");
            Destroy(this);
        }
    }
    /// <summary>
    /// Numbers follow hierarchy order from 0 and match the list positions.
    /// </summary>
    void OnEnable()
    {
        // Cleared first so that re-enabling does not duplicate entries.
        waypointList.Clear();
        int count = 0;
        foreach (WayPoint thisWayPoint in transform.GetComponentsInChildren<WayPoint>())
        {
            waypointList.Add(thisWayPoint);
            thisWayPoint.number = count;
            count++;
        }
    }
}
