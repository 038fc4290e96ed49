/*
 * Builds a closed spline from the child transforms under splineParent and sends each child of
 * gondelParent around it on an endless loop, one every three seconds. The spline is rebuilt each
 * time the object is enabled. Enabling also subscribes to the game manager's pause event, so every
 * LeanTween tween pauses and resumes with the game.
 */
using InfiniteRunner.Game;
using System.Collections.Generic;
using UnityEngine;

public class GondelStation : MonoBehaviour
{
    public Transform gondelParent;
    public Transform splineParent;

    private LTSpline spline;
    private GameObject avatar1;

    private void OnEnable()
    {
        List<Transform> pathList = new List<Transform>(splineParent.GetComponentsInChildren<Transform>());
        // GetComponentsInChildren includes splineParent itself, so it is removed to leave only the
        // waypoints.
        pathList.Remove(splineParent);

        // LTSpline uses its first and last points only as control points. The array therefore
        // wraps: the last waypoint goes in front and the first two go at the end, so the path runs
        // through every waypoint and closes back on the start. With 4 waypoints P0..P3 the array
        // is P3,P0,P1,P2,P3,P0,P1. At least two waypoints are required, because pathList[1] is
        // read.
        Vector3[] pathArray = new Vector3[pathList.Count + 3];
        pathArray[0] = pathList[pathList.Count - 1].position;
        for (int i = 0; i < pathList.Count; i++)
        {
            pathArray[i + 1] = pathList[i].position;
        }
        pathArray[pathList.Count + 1] = pathList[0].position;
        pathArray[pathList.Count + 2] = pathList[1].position;

        this.spline = new LTSpline(pathArray);

        GameManager.instance.OnPauseGame += GamePaused;
    }

    private void OnDisable()
    {
        GameManager.instance.OnPauseGame -= GamePaused;
    }

    private void Start()
    {
        float delay = 0f;
        foreach (Transform child in gondelParent)
        {
            // Each gondola starts after its own delay (0, 3, 6 s...) and loops the 21-second path
            // forever, since repeat is -1.
            LeanTween.delayedCall(delay, () =>
            LeanTween.moveLocal(child.gameObject, this.spline, 21.0f).setOrientToPath(true).setRepeat(-1).setEase(LeanTweenType.linear)
            );
            delay += 3f;
        }        
    }

    private void GamePaused(bool paused)
    {
        if (paused)
        {
            LeanTween.pauseAll();
        }
        else
        {
            LeanTween.resumeAll();
        }
    }


}
