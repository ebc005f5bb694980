/*
 * Scales the attached sprite so it fills the main orthographic camera's view, either stretched on
 * each axis separately or scaled evenly. It resizes once in Start and, when executeOnUpdate is
 * set, again on every FixedUpdate; Update does nothing.
 */
using UnityEngine;

[RequireComponent (typeof(SpriteRenderer))]
public class AutoStretchSprite : MonoBehaviour
{
	public bool keepAspectRatio;
	public bool executeOnUpdate;

	private void Start ()
	{
		Resize(keepAspectRatio);
	}

	private void Update ()
	{       
    }

	private void FixedUpdate ()
	{
		if (executeOnUpdate)
		{
			Resize(keepAspectRatio);
		}
	}
        
	private void Resize (bool _keepAspectRatio = false)
	{
		SpriteRenderer theSpriteRenderer = GetComponent<SpriteRenderer>();

		float spriteWidth = theSpriteRenderer.sprite.bounds.size.x;
		float spriteHeight = theSpriteRenderer.sprite.bounds.size.y;

		// Despite the name, orthographicSize * 2 is the full visible height in world units; a size
		// of 5 gives 10.
		float targetGameWorldHalfHeight = Camera.main.orthographicSize * 2;
		float targetGameWorldHalfWidth = (targetGameWorldHalfHeight / Screen.height) * Screen.width;

		Vector3 newScale = new Vector3(1f, 1f, 1f);

		if (_keepAspectRatio)
		{
			// Even scaling takes the smaller ratio so the sprite fits inside the view; with a 17.8
			// x 10 view and a 2 x 2 sprite the ratios are 8.9 and 5, so both axes get 5.
			if (targetGameWorldHalfWidth / spriteWidth > targetGameWorldHalfHeight / spriteHeight)
			{
				newScale.y = targetGameWorldHalfHeight / spriteHeight;
				newScale.x = newScale.y;
			}
			else
			{
				newScale.x = targetGameWorldHalfWidth / spriteWidth;
				newScale.y = newScale.x;
			}
		}
		else
		{
			newScale.x = targetGameWorldHalfWidth / spriteWidth;
			newScale.y = targetGameWorldHalfHeight / spriteHeight;
		}

		transform.localScale = newScale;
	}
}
