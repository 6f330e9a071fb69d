/*
 * Tags a parking space with its type, occupancy status and bounding Transforms; it holds data
 * only.
 */
using System.Collections.Generic;
using Simulation.Data;
using UnityEngine;

public class ParkProperty : MonoBehaviour
{
    public ParkType parkType;

    public List<Transform> parkBound = new List<Transform>();
    public Simulation.Data.ParkInfo.Types.OccupyStatus occupyStatus;
    void Start()
    {
    }
}
