/*
 * Builds highlight lines from child objects, each with a HighlightLineTag and a LineRenderer.
 * DrawLines smooths each child's polyline by inserting three short bend points on both sides of
 * every sharp corner, then stores the renderer under its tag id. All lines start hidden;
 * SetVisible, PlayEffect and StopEffect later show or hide them by id, the timed show using a
 * coroutine.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class HighlightLineContainer : MonoBehaviour {
	const int curveCount = 3;
	static float[] curveOffsetX = { 0.006f, 0.004f, 0.002f };
	static float[] curveOffsetY = { 0.003f, 0.0015f, 0.0005f };
	static float tolerance = 0.1f;
	
	private Dictionary<int, LineRenderer> lineRenderers;

	// Use this for initialization
	void Start () {
		lineRenderers = new Dictionary<int, LineRenderer>();
		DrawLines();
	}
	
	public void DrawLines()
	{
		HighlightLineTag tag;
		LineRenderer line;
		
		// make a curved line for each lines tag
		foreach(Transform lineObj in transform) {
			// find tag from child
			tag = lineObj.gameObject.GetComponent<HighlightLineTag>();
			
			// get line renderer
			line = lineObj.gameObject.GetComponent<LineRenderer>();
			line.enabled = false;
			
			// Dictionary.Add throws on a repeated lineId, so ids must be unique among children;
			// the renderer is stored even when it has too few points to draw.
			lineRenderers.Add(tag.lineId, line);
			
			// make curved line
			Vector3[] points = tag.positions;
			if (points.Length < 2)
				continue;
				
			List<Vector3> curvePoints = new List<Vector3>();

			int i = 0;
			curvePoints.Add(points[i++]);

			while (i < points.Length - 1)
			{
				Vector3 p = points[i];

				//use line segments to approximate slope
				Vector3 segment1 = points[i] - points[i-1];
				Vector3 segment2 = points[i+1] - points[i];
				Vector3 delta;
				float slope1 = segment1.y/segment1.x, slope2 = segment2.y/segment2.x;

				// last point
				if(slope1 != 0  && Mathf.Abs(slope1 - slope2) > tolerance) {
					for (int j = 0; j < curveCount; j++)
					{
						if (slope1 > 0) delta = new Vector3(p.x - curveOffsetX[j], p.y - curveOffsetY[j], p.z);
						else delta = new Vector3(p.x - curveOffsetX[j], p.y + curveOffsetY[j], p.z);
						curvePoints.Add(delta);
					}
				}
				
				curvePoints.Add(points[i++]);

				// next point
				//if slope exists and is too large, add prebend
				if(slope2 != 0 && Mathf.Abs(slope1 - slope2) > tolerance) {
					// add curve points
					for (int j = curveCount-1; j >= 0; j--)
					{
						if (slope2 > 0) delta = new Vector3(p.x + curveOffsetX[j], p.y + curveOffsetY[j], p.z);
						else delta = new Vector3(p.x + curveOffsetX[j], p.y - curveOffsetY[j], p.z);
						curvePoints.Add(delta);
					}
				}
			}
			curvePoints.Add(points[i++]);	

			line.SetVertexCount(curvePoints.Count);
			line.SetPositions(curvePoints.ToArray());
		}
	}

	public void SetVisible(bool on, int iStart, int count)
	{
		for (int i = 0; i < count; i++) {		
			if (iStart + i >= lineRenderers.Count)
				break;
			
			LineRenderer line = lineRenderers[iStart + i];
			line.enabled = on;
		}
	}

	public void PlayEffect(int index, float duration)
	{
		LineRenderer line = lineRenderers[index];
		line.enabled = true;
		StartCoroutine(DelayAction(duration, () =>
		{
           line.enabled = false;
		}));
	}

	public void StopEffect()
	{
		StopAllCoroutines();

		foreach (LineRenderer line in lineRenderers.Values) {
			line.enabled = false;
		}
	}

	IEnumerator DelayAction(float dTime, System.Action callback)
	{
		yield return new WaitForSeconds(dTime);
		callback();
	}
}
