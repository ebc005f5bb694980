using UnityEngine;
using UnityEngine.UI;

public class CoinPosition : MonoBehaviour {

    [SerializeField]
    private Text text;
    [SerializeField]
    private GameObject coin;



	// Use this for initialization
	void Start () {

        // Puts the coin 20 units to the left of a point one rendered text width left of the text's
        // x.
        coin.transform.localPosition = new Vector2(text.rectTransform.localPosition.x - text.preferredWidth - 20, coin.transform.localPosition.y);
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
