/*
 * Flies this object to a destination along a curve. SetDestination builds waypoints from the world
 * positions of the destination's children, in child order, or from the current position straight
 * to the destination when there are none. The animation grows the object from zero to 1.25 over
 * the first half, and can add a punch rotation on z. It moves along a CatmullRom path and shrinks
 * it to 0.01 over the last 30 percent. OnEnable replays the animation with whatever waypoints are
 * stored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;

public class CurvyFlyingBehaviour : MonoBehaviour
{
    public Transform destination;
    public Vector3[] waypoints;
    public float amountOfRotations = 0f;
    private Action onReachDestination;

    public Ease ease = Ease.InOutSine;
    public float timeToDestination = 1f;

    public void SetDestination(Transform _destination, float _timeToDestination, Action _onReachDestination, Ease _ease = Ease.InOutSine, float _amountOfRotations = 0f)
    {
        this.destination = _destination;
        this.timeToDestination = _timeToDestination;
        this.onReachDestination = _onReachDestination;
        this.ease = _ease;
        this.amountOfRotations = _amountOfRotations;

        // Child positions are copied once here, so later moves of the children are not followed.
        if (destination.childCount > 0 )
        {
            waypoints = new Vector3[destination.childCount];
            for(int i = 0; i < destination.childCount; i++)
            {
                waypoints[i] = destination.GetChild(i).position;
            }

            Vector3 lastPosition = destination.position;


            if (waypoints[waypoints.Length - 1] != lastPosition)
            {
                Vector3[] auxWaypoints = new Vector3[waypoints.Length + 1];
            }
        }
        else
        {
            waypoints = new Vector3[2];
            waypoints[0] = this.transform.position;
            waypoints[1] = destination.position;
        }
        
        DoAnimationWithPath();
    }

    void DoAnimationWithPath()
    {
        // Without waypoints, nothing animates.
        if (waypoints == null)
            return;
        
        // The scale is reset so that every run grows from nothing, including replays from
        // OnEnable.
        transform.localScale = Vector3.zero;
        transform.DOScale(1.25f, timeToDestination * 0.5f);

        if(amountOfRotations > 0)
        {
            // 1.5 rotations gives a 540-degree punch on z with vibrato 10 and elasticity 1.
            float zAmount = amountOfRotations * 360;
            transform.DOPunchRotation(new Vector3(0, 0, zAmount), timeToDestination, 10, 1);
        }


        transform.DOPath(waypoints, timeToDestination, PathType.CatmullRom, PathMode.TopDown2D)
        .SetEase(ease)
        .OnComplete(() =>
        {
            if (onReachDestination != null)
            {
                onReachDestination();
                // Cleared after the first call, so a replay does not fire the callback again.
                onReachDestination = null;
            }
        });

        // With a duration of 1, the shrink starts at 0.7 seconds and ends at 1.0, together with
        // the path.
        StartCoroutine(WaitToExecute(timeToDestination * 0.7f, () => transform.DOScale(0.01f, timeToDestination * 0.3f).SetEase(Ease.InCubic)));
    }

    IEnumerator WaitToExecute(float waitTime, Action action)
    {
        yield return new WaitForSeconds(waitTime);

        if (action != null)
        {
            action();
        }
    }

    void OnEnable()
    {
        DoAnimationWithPath();
    }
}
