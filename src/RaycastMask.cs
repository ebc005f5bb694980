using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 일러스트 형식의 png 파일을 이용한 alpha channel 기반의 마스크 유틸리티
///
/// uGUI용 Image를 이용하므로 Masking 관련 컴포넌트를 사용하는 것에 비해 훨씬 빠른 성능을 기대할 수 있다.
/// 
/// 사용법: RectTransform이나 상속하는 모든 Component에 추가. Animating 등을 위해서는 rectransform의 추가가 필요할 수 있음
/// 주의사항: alpha를 사용하지 않는 이미지의 경우 Scaled sprite type은 불가능하다.
///         raycast와 masking에 on이 둘 다 필요하므로 붙이지 말아야될 위치에 붙이면 버그가 발생할 수 있다( 메시지창 등등 )
/// </summary>

[RequireComponent(typeof(Image))]
[RequireComponent(typeof(RectTransform))]
public class RaycastMask : MonoBehaviour, ICanvasRaycastFilter
{
	private Image _image;
	private Sprite _sprite; 

    void Start()
    {
		_image = GetComponent<Image>();
    }
	
    // ICanvasRaycastFilter 구현
	public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
	{
		_sprite = _image.sprite;

        // 클릭 위치를 계산 
        RectTransform rt = (RectTransform)transform;
        Vector2 pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, sp, eventCamera, out pos);
        // Shifts the local point so that the origin is the rect's bottom left corner rather than
        // its pivot.
        Vector2 pt = new Vector2(pos.x + rt.pivot.x * rt.rect.width, pos.y + rt.pivot.y * rt.rect.height);

        // 텍스쳐 크기
        Rect textureRect = _sprite.textureRect;

        // 이미지 크기
        Rect rect = rt.rect;
		int x = 0, y = 0;
        switch (_image.type)
        {
        case Image.Type.Sliced:
			var border = _sprite.border;
            // x방향 계산
            if (pt.x < border.x)
            {
				x = Mathf.FloorToInt(textureRect.x + pt.x);
            }
            else if (pt.x > rect.width - border.z)
            {
				x = Mathf.FloorToInt(textureRect.x + textureRect.width - (rect.width - pt.x));
            }
            else // border.x <= x <= rect.width - border.z
            {
				// Maps the stretched middle back into the texture's middle band in proportion.
				x = Mathf.FloorToInt(textureRect.x + border.x + (pt.x - border.x) / (rect.width - border.x - border.z) * (textureRect.width - border.x - border.z));
            }
            // y방향 계산
            if (pt.y < border.y)
            {
                y = Mathf.FloorToInt(textureRect.y + pt.y);
            }
            else if (pt.y > rect.height - border.w)
            {
                y = Mathf.FloorToInt(textureRect.y + textureRect.height - (rect.height - pt.y));
            }
            else // border.y <= y <= rect.height - border.w
            {
                y = Mathf.FloorToInt(textureRect.y + border.y + (pt.y - border.y) / (rect.height - border.y - border.w) * (textureRect.height - border.y - border.w));
            }
            break;
        case Image.Type.Simple:
        default:
            // Simple mode scales the whole rect onto the sprite's texture area.
            x = Mathf.FloorToInt(textureRect.x + textureRect.width * pt.x / rect.width);
            y = Mathf.FloorToInt(textureRect.y + textureRect.height * pt.y / rect.height);
            break;
        }
		try{
        // GetPixel throws on an unreadable texture; this filter then removes itself, rejecting
        // only this one click.
        Color color = _sprite.texture.GetPixel(x, y);
		return (color.a > 0f);
		}
		catch(UnityEngine.UnityException)
		{
			Destroy(this);
			return false;
		}
	}
}
