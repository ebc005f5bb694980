/*
 * Keeps a date and shows its abbreviated month name and two-digit day, both formatted with the
 * current culture.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LotteryDateItem : MonoBehaviour
{
    [SerializeField] Text monthText;
    [SerializeField] Text dayText;

    private DateTime date;

    public void Setup(DateTime _date)
    {
        this.date = _date;
        this.monthText.text = this.date.ToString("MMM");
        this.dayText.text = this.date.ToString("dd");
    }
}
