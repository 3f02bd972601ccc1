/*
 * A track piece keeps its curve as local points in PathCurved and rebuilds PathCurvedFinal in
 * world space whenever it is enabled or Init runs, and the ball follows those points node by node.
 * TrackPool places a piece by its StartNode, links pieces through NextPath and then calls Init, so
 * the world points match the new placement. Init also leaves one random obstacle active.
 * MakeSmoothCurve samples a Bézier curve defined by the given control points.
 */
using UnityEngine;
using System.Collections.Generic;

public enum TrackType
{
	upRight = 0,
	upLeft = 1,
	downRight = 2,
	downLeft = 3,
	left = 4,
	leftUp = 5,
	leftDown = 6,
	right = 7,
	rightDown = 8,
	rightUp = 9
}

[System.Serializable]
public class PiecePrefab : MonoBehaviour
{
	public Transform NextPath;
    public Transform NextPathRight;
	public TrackType type;
	public GameObject StartNode;
	public GameObject EndNode;
    public GameObject EndRightNode;
    public float rotationoffest;
    public Transform reviveLookAt;
    public Transform nimusRevivePoint;
    public List<Transform> Path = new List<Transform>();
    public List<Vector3> PathCurved = new List<Vector3>();
    public List<Vector3> PathCurvedFinal = new List<Vector3>();
    public float smoothness = 1f;
    public List<GameObject> Obstacles = new List<GameObject>();

	public void OnEnable()
	{
        Init();
    }

    public void Init()
    {
        // Copying from PathCurved each time keeps the transform from being applied twice when a
        // pooled piece is re-enabled, or when Init runs again after TrackPool moves it.
        PathCurvedFinal.Clear();
        PathCurvedFinal.AddRange(PathCurved.ToArray());
        
        for (int k =0; k < PathCurvedFinal.Count; k++)
        {
            PathCurvedFinal[k] = transform.TransformPoint(PathCurvedFinal[k]);
        }
        
        // In the first second after a level load the obstacles keep their current state. After
        // that exactly one is active, because Range with int bounds excludes the upper bound, so
        // rnd runs from 0 to Count-1.
        if (Time.timeSinceLevelLoad > 1f)
        {
            int rnd = UnityEngine.Random.Range(0, Obstacles.Count);
            for (int k = 0; k < Obstacles.Count; k++)
            {
                if (rnd == k)
                {
                    Obstacles[k].SetActive(true);
                }
                else
                {
                    Obstacles[k].SetActive(false);
                }
            }
        }
    }

    public Vector3[] MakeSmoothCurve(Vector3[] arrayToCurve)
    {
        List<Vector3> points;
        List<Vector3> curvedPoints;
        int pointsLength = 0;
        int curvedLength = 0;

        if (smoothness < 1.0f) smoothness = 1.0f;

        pointsLength = arrayToCurve.Length;

        // With 4 points and smoothness 2.4 (rounded to 2), curvedLength is 7 and the loop yields 8
        // samples at t = 0, 1/7, ..., 1.
        curvedLength = (pointsLength * Mathf.RoundToInt(smoothness)) - 1;
        curvedPoints = new List<Vector3>(curvedLength);

        float t = 0.0f;
        for (int pointInTimeOnCurve = 0; pointInTimeOnCurve < curvedLength + 1; pointInTimeOnCurve++)
        {
            t = Mathf.InverseLerp(0, curvedLength, pointInTimeOnCurve);
            
            // De Casteljau: each pass blends neighbours at t and overwrites this fresh copy, until
            // points[0] holds the curve point for t.
            points = new List<Vector3>(arrayToCurve);
            for (int j = pointsLength - 1; j > 0; j--)
            {
                for (int i = 0; i < j; i++)
                {
                    points[i] = (1 - t) * points[i] + t * points[i + 1];
                }
            }
            
            curvedPoints.Add(points[0]);
        }

        return (curvedPoints.ToArray());
    }
}
