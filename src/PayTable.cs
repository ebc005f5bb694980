/*
 * Pages through the pay table, showing only the current page and showing prev and next buttons by
 * position; enabling the object resets it to the first page.
 */
using UnityEngine;

public class PayTable : MonoBehaviour
{
    public GameObject[] payTablePages;
    public GameObject prevButton;
    public GameObject nextButton;

    private int pageIndex = 0;

    private void OnEnable()
    {
        pageIndex = 0;
        updatePage();
        updateButtonState();
    }

    private void updateButtonState()
    {
        // Despite its name, this holds the page count; with 3 pages, next shows only on indexes 0
        // and 1.
        int lastPageIndex = payTablePages.Length;
        prevButton.SetActive(pageIndex > 0);
        nextButton.SetActive(pageIndex < lastPageIndex - 1);
    }

    private void updatePage()
    {
        for (int i = 0; i < payTablePages.Length; i++)
        {
            GameObject page = payTablePages[i];
            page.SetActive(i == pageIndex);
        }
    }

    public void GotoPrevious()
    {
        // No bounds check here; the button states hide prev on the first page and next on the
        // last.
        pageIndex--;
        updatePage();
        updateButtonState();
    }

    public void GotoNext()
    {
        pageIndex++;
        updatePage();
        updateButtonState();
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
    }
}
