using UnityEngine;

/// <summary>
/// Snap setting of the lobby's page scroll; set in the scene.
/// </summary>
public class ScrollRectSnap_CS : MonoBehaviour
{
}
