/*
 * Holds a public array of line highlight colors; it has no behavior.
 */
using UnityEngine;

public class ColorTable : MonoBehaviour {
    public Color[] highlightLineColors;
}
