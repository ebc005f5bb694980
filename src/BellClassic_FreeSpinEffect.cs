/*
 * Shows or hides the free-spin group and writes the count and multiplier as text into its two text
 * meshes.
 */
using UnityEngine;

public class BellClassic_FreeSpinEffect : MonoBehaviour {

    [SerializeField]
    private GameObject FreeSpin_Gr;

    [SerializeField]
    private TextMesh FreeSpinCount_Text;

    [SerializeField]
    private TextMesh FreeSpinMul_Text;

	public void StartFreeSpinEffect()
    {
        FreeSpin_Gr.SetActive(true);
    }

    public void HideFreeSpinEffect()
    {
        FreeSpin_Gr.SetActive(false);
    }

    public void ChangeFreeSpineCount(int _count)
    {
        FreeSpinCount_Text.text = _count.ToString();
    }

    public void ChangeFreeSpineMul(int _mul)
    {
        FreeSpinMul_Text.text = _mul.ToString();
    }
}
