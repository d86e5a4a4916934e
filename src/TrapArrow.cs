/*
 * Fires arrows from each position at a fixed interval, using a pool. Awake creates six pooled
 * arrows per position and turns timeNext from a start delay into an absolute time. FixedUpdate
 * calls Arch every timeOffset seconds, and Arch moves the next pooled arrows to each position and
 * activates them.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrapArrow : MonoBehaviour
{
    public GameObject Arrow;
    public float timeOffset;
    public Transform[] arrowPositions;
    public float timeNext;
    private int poolIndex;
    readonly List<GameObject> arrowsPool = new List<GameObject>();

    void Awake()
    {
        timeNext = Time.time + timeNext;
        // With 2 positions the pool holds 12 arrows, so each arrow is reused every 6 volleys.
        for (int i = 0; i < 6 * arrowPositions.Length; i++)
        {
            arrowsPool.Add(Instantiate(Arrow));
            arrowsPool[i].SetActive(false);
        }
    }

    void FixedUpdate()
    {
        // A timeOffset of 0 or less stops the automatic volleys; Arch can still be called
        // directly.
        if (timeOffset > 0)
        {
            if (Time.time > timeNext)
            {
                Arch();
                timeNext = Time.time + timeOffset;
            }
        }
    }

    public void Arch()
    {
        foreach (Transform arrowPosition in arrowPositions)
        {
            arrowsPool[poolIndex].SetActive(true);
            arrowsPool[poolIndex].transform.position = arrowPosition.position;
            arrowsPool[poolIndex].transform.rotation = arrowPosition.rotation;
            if (poolIndex < ((6 * arrowPositions.Length) - 1))
            {
                poolIndex++;
            }
            else
            {
                poolIndex = 0;
            }
        }
    }
}
