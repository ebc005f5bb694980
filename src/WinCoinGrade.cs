/*
 * Turns a win rate into a display grade, shows that grade's text, coin drop and firecracker
 * effects, and fades a shared shade object in and out. SetCurrentRate acts only when the grade
 * changes, and OnDisable tears everything down.
 */
using UnityEngine;
using DG.Tweening;

public class WinCoinGrade : MonoBehaviour
{
	/// <summary>
	/// Lower bounds per WinGrade, indexed by its numeric value; Check and GetWinRate rely on this
	/// order.
	/// </summary>
	private static float[] MinimumRates = { 0f, 5f, 10f, 20f, 30f };

	public Sprite[] gradeText;
	public GameObject coinDropPrefab;
	public GameObject firecrackPrefab;

	public enum WinGrade { None = 0, Nice, Big, Super, Mega };

	private WinGrade currentGrade;
	private SpriteRenderer spriteRenderer;
	private Animator animator;
	private GameObject coinDropEffect;
	private GameObject firecrackEffect;
	private GameObject shadeObject;

	private bool visible;

	// Use this for initialization
	void Start ()
	{
		spriteRenderer = gameObject.GetComponent<SpriteRenderer> ();
		spriteRenderer.sortingLayerName = "TextLayer";
		animator = gameObject.GetComponent<Animator> ();
		shadeObject = GameObject.Find("GlobalShade");
		animator.enabled = false;
	}

	void OnDisable()
	{
		SetVisible (false);
		SetVisibleText (false);
		SetVisibleCoinDrop (false);
		SetVisibleFirecracker (false);
	}

	public void SetCurrentRate(float rate)
	{
		WinGrade grade = Check (rate);
		if (grade != currentGrade)
		{
			currentGrade = grade;

			// SetVisible must run first: showing the object deactivates it briefly, which can fire
			// OnDisable and remove text and effects. The calls that follow then restore them.
			SetVisible(grade != WinGrade.None);
			SetVisibleText(grade != WinGrade.None);
			SetVisibleCoinDrop(grade >= WinGrade.Nice);
			SetVisibleFirecracker(grade >= WinGrade.Super);
		}
	}

	public WinGrade GetCurrentGrade
	{
		get
		{
			return currentGrade;
		}
	}

	public static float GetWinRate(WinGrade grade)
	{
		return MinimumRates[(int)grade];
	}

	/// <summary>
	/// Toggles the firecracker effect, sharing the field with SetVisibleFirecracker; unlike that
	/// method, the effect created here is left without a parent.
	/// </summary>
	public void FirecrackerOn()
	{
		if (firecrackEffect == null)
		{
			firecrackEffect = Instantiate (firecrackPrefab) as GameObject;
			firecrackEffect.SetActive (true);
		} 
		else if (firecrackEffect != null)
		{
			Destroy( firecrackEffect );
			firecrackEffect = null;
		}
	}


	/// <summary>
	/// Scans from the highest bound down: a rate of 12 fails 30 and 20 and passes 10, giving Big.
	/// Rates under 5 give None, and so do negative rates.
	/// </summary>
	public static WinGrade Check(float rate)
	{
		for (int i = MinimumRates.Length - 1; i >= 0; i--)
		{
			if (rate >= MinimumRates[i])
			{
				return (WinGrade)i;
			}
		}
		return WinGrade.None;
	}

	private void SetVisible(bool visible)
	{
		if( visible == true )
		{
			// Deactivating before activating restarts the object, and its enable and disable
			// callbacks, each time it is shown.
			this.gameObject.SetActive( false );
		}		
		this.gameObject.SetActive( visible );

		if( this.visible != visible )
		{		
			this.visible = visible;

			if( shadeObject )
			{
				SpriteRenderer shade = shadeObject.GetComponent<SpriteRenderer>();	
				if( visible == true )
				{
					shade.DOFade(0.5f,1.0f).SetEase(Ease.Linear);
				}
				else
				{
					shade.DOFade(0.0f,1.0f).SetEase(Ease.Linear);
				}	
			}
		}	
	}

	private void SetVisibleText(bool visible)
	{
		if (spriteRenderer)
		{
			animator.enabled = visible;
			// gradeText[0] belongs to Nice, so the array needs one sprite per grade above None,
			// and currentGrade must be set before this call.
			spriteRenderer.sprite = visible?gradeText [(int)currentGrade - 1] : null;
		}
	}

	private void SetVisibleCoinDrop(bool visible)
	{
		if (visible)
		{
			if (coinDropEffect == null)
			{
				coinDropEffect = Instantiate (coinDropPrefab) as GameObject;

				// Effects are parented to this object's parent as siblings, so they keep showing
				// while this object toggles itself.
				coinDropEffect.transform.SetParent(this.transform.parent, true);
			}
		}
		else if (coinDropEffect != null)
		{
			Destroy( coinDropEffect );
			coinDropEffect = null;
		}
	}

	private void SetVisibleFirecracker(bool visible)
	{
		if (visible)
		{
			if (firecrackEffect == null)
			{
				firecrackEffect = Instantiate (firecrackPrefab) as GameObject;
				firecrackEffect.transform.SetParent(this.transform.parent, true);
			}
		}
		else if (firecrackEffect != null)
		{
			Destroy( firecrackEffect );
			firecrackEffect = null;
		}
	}
}
