/*
 * Per-line data read by HighlightLineContainer: its id and corner points.
 */
using UnityEngine;

public class HighlightLineTag : MonoBehaviour {
	public int lineId;
	public Vector3[] positions;
}
