/*
 * Builds a closed loop from the child TrackPoints, sorted with NameComp, and measures it once in
 * Awake; totalDistance includes every point's waitTime.
 */
using System;
using UnityEngine;

public class Track : MonoBehaviour
{
	private void Awake()
	{
		this.trackPoints = new TrackPoint[base.transform.GetChildCount()];
		for (int i = 0; i < base.transform.GetChildCount(); i++)
		{
			this.trackPoints[i] = base.transform.GetChild(i).gameObject.GetComponent<TrackPoint>();
		}
		Array.Sort(this.trackPoints, new NameComp());
		this.totalDistance = 0f;
		for (int j = 0; j < this.trackPoints.Length; j++)
		{
			TrackPoint point = this.trackPoints[j];
			TrackPoint nextPoint = this.trackPoints[(j >= this.trackPoints.Length - 1) ? 0 : (j + 1)];
			// Each point stores the length back to its predecessor, with the first point taking
			// the gap from the last; transform is read directly because TrackPoint caches its own
			// transform only in Start.
			nextPoint.distanceToPrev = (point.transform.position - nextPoint.transform.position).magnitude;
			this.totalDistance += nextPoint.distanceToPrev + nextPoint.waitTime;
		}
	}

	private void Update()
	{
	}

	public TrackPoint[] trackPoints;

	public float totalDistance;
}
