/// <summary>
/// Asset bundle path categories with explicit codes 0–4, and six button sprite indices numbered
/// 0–5.
/// </summary>
public enum ASSETBUNDLE_PATH_TYPE
{
    DEFAULT = 0,
    ASSET_EMBLEMS = 1,
    ASSET_SCENE = 2,
    ASSET_RESOURCE_PREFAB = 3,
    ASSET_COMMON = 4
}

public enum BUTTON_SPRITE_IMAGE_INDEX
{
    SELECTED_NORMAL,
    SELECTED_SELECT,
    SELECTED_HOVER,
    DESELECTED_NORMAL,
    DESELECTED_SELECT,
    DESELECTED_HOVER
}
