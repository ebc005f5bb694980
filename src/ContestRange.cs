/*
 * When enabled, shows the grade range of the current contest's rule, hiding the tilde and second
 * grade when both ends are the same level.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ContestRange : MonoBehaviour
{
    [SerializeField] Image fromGradeImage;
    [SerializeField] Text fromGradeText;
    [SerializeField] GameObject middleTilde;
    [SerializeField] Image toGradeImage;
    [SerializeField] Text toGradeText;

    [SerializeField] List<Sprite> gradeSprite;

    void OnEnable()
    {
        var contest = ContestManager.Instance.currentContest;
        var rule = contest.rule;

        bool isInRange = (rule.vipLevelFrom != rule.vipLevelTo);
        middleTilde.SetActive(isInRange);
        toGradeImage.gameObject.SetActive(isInRange);
        toGradeText.gameObject.SetActive(isInRange);

        fromGradeText.text = DisplayTextUtil.GetGradeText(rule.vipLevelFrom);
        // gradeSprite is indexed directly by VIP level, so it needs an entry for every level a
        // rule can name.
        fromGradeImage.sprite = gradeSprite[rule.vipLevelFrom];
        if (isInRange)
        {
            toGradeText.text = DisplayTextUtil.GetGradeText(rule.vipLevelTo);
            toGradeImage.sprite = gradeSprite[rule.vipLevelTo];
        }
    }
}
