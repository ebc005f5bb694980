/*
 * Sets up the shared UI canvas at startup. On screens wider than 2:1 it narrows the main camera's
 * viewport and adds a backing camera. It then binds the canvas to the main camera, applies the
 * mobile reference resolution and adds a jackpot notice panel under the canvas root.
 */
using UnityEngine;

public class CommonUiCanvas : MonoBehaviour
{
    [SerializeField]
    private Canvas CommonCanvas;
    [SerializeField]
    private UnityEngine.UI.CanvasScaler canvasScaler;
    [SerializeField]
    private RectTransform commonUICanvas;
    // in commonui we only use mobile canvas
    [SerializeField]
    private Vector2 mobileReferenceResolution;

    void Awake()
    {
        if (UnityEngine.Camera.main.aspect > 2.0f)
        {
            Camera topCamera = Camera.main;

            Camera copyCamera = new UnityEngine.GameObject("Default Camera").AddComponent<Camera>();
            copyCamera.CopyFrom(topCamera);
            copyCamera.tag = "Untagged";
            // The copy sits one depth below the main camera and has no culling layers. It draws
            // only its clear, filling the areas outside the narrowed viewport.
            copyCamera.depth -= 1;
            copyCamera.cullingMask = 0;

            // For aspect 2.4, value is 0.2, giving a centered viewport that starts at x 0.1 with
            // width 0.8.
            float value = (topCamera.aspect - 2.0f) / 2.0f;
            topCamera.rect = new Rect(value / 2.0f, 0.0f, 1.0f - value, 1.0f);
        }
        CommonCanvas.worldCamera = Camera.main;
        CommonCanvas.sortingLayerName = "MiddleLayer";

        if (canvasScaler != null)
        {
            canvasScaler.referenceResolution = mobileReferenceResolution;
        }

        if (commonUICanvas != null)
        {
            commonUICanvas.offsetMax = Vector2.zero;
        }

        //generate jackpot panel in commonui;
        GameObject obj = new GameObject("JackpotNoticePanel");
        obj.AddComponent<RectTransform>();
        obj.transform.SetParent(commonUICanvas);
        obj.AddComponent<JackpotNoticePanel>();           
    }
}
