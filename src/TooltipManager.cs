/*
 * Shows a level tooltip. It loads the Tooltip prefab under the main camera's Canvas child,
 * positions its TooltipPanel and nests a LevelTooltip prefab inside. The static field keeps the
 * last tooltip shown so that HideTooltip can destroy it.
 */
using UnityEngine;

public class TooltipManager : MonoBehaviour {

  static GameObject tooltip;

  public static void ShowLevelTooltip(Vector3 position) {

    GameObject target = UserResourceLoad.PrefabLoad("Common/", "Tooltip");
    tooltip = Instantiate(target) as GameObject;
    tooltip.transform.SetParent(Camera.main.transform.FindChild("Canvas"), false);

    Transform transform = tooltip.transform.Find("TooltipPanel");

    // With a zero world scale, the position is applied as a local position rather than a world
    // position.
    if (transform.lossyScale.Equals(Vector3.zero))
    {
      transform.localPosition = position;
    }
    else
    {
        transform.position = position;
    }
    

    GameObject leveltooltipTarget = UserResourceLoad.PrefabLoad("Common/", "LevelTooltip");
    GameObject leveltooltip = Instantiate(leveltooltipTarget) as GameObject;
    leveltooltip.transform.SetParent(transform, false);
  }

  public static void HideTooltip() {
    if(tooltip != null) {
      Destroy(tooltip);
      tooltip = null;
    }
  }
}
