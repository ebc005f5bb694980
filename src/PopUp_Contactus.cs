/*
 * A two-page contact form. On page one the player picks a category, plus a subject when that
 * category defines any. Next moves to page two and shows the chosen subject line. Send checks the
 * email and description, posts them with the session parameters, and closes on success or shows
 * the server's message.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.Collections.Generic;

/// <summary>
/// One inspector-editable subject list per category. categoryElements is indexed by the category
/// dropdown's value, so its order must match the dropdown options.
/// </summary>
[System.Serializable]
public class SubjectStrings
{
    public List<string> subjects;
}

public class PopUp_ContactUs : PopUpCommon
{
    [SerializeField]
    GameObject page1;
    [SerializeField]
    GameObject page2;

    [SerializeField]
    Dropdown categoryDropdown;
    [SerializeField]
    Dropdown subjectDropdown;
    [SerializeField]
    InputField senderAddressField;
    [SerializeField]
    InputField descriptionField;

    [SerializeField]
    SubjectStrings[] categoryElements;

    [SerializeField]
    Button nextButton;

    [SerializeField]
    Text subjectText;
            
    
    void Start()
    {
        // The subject dropdown stays hidden until a category with subjects is chosen.
        subjectDropdown.gameObject.SetActive(false);
    }

    
    private List<Dropdown.OptionData> _list;

    /// <summary>
    /// Every enable returns to page one, clears the description and disables Next until a category
    /// is picked.
    /// </summary>
    void OnEnable()
    {
        MovePage(0);
        descriptionField.text = string.Empty;
        nextButton.interactable = false;
        if (_list == null)
        {
            _list = new List<Dropdown.OptionData>();
        }
        else
        {
            _list.Clear();
        }
        for (int i = 0, j = categoryDropdown.options.Count; i < j; i++)
        {
            Dropdown.OptionData _option = new Dropdown.OptionData(categoryDropdown.options[i].text);
            _list.Add(_option);
        }
        // When the placeholder option is missing, the options are rebuilt with it appended and
        // value set to 9. That index lands on the placeholder only if the dropdown holds exactly
        // nine categories.
        var m_OptionDataSelect = categoryDropdown.options.Find(item => item.text == "Select issue type");
        if (m_OptionDataSelect == null)
        {
            m_OptionDataSelect = new Dropdown.OptionData("Select issue type");
            _list.Add(m_OptionDataSelect);
            categoryDropdown.ClearOptions();
            categoryDropdown.AddOptions(_list);
            categoryDropdown.value = 9;
        }
        // The placeholder is then removed from the option list, so the list holds only real
        // categories while the value set above remains.
        var data = categoryDropdown.options.Find(item => item.text == "Select issue type");
        if (data != null)
        {
            categoryDropdown.options.Remove(data);
        }
    }

    public void OnSelectCategory(int dropdown)
    {
        // The category comes from the dropdown's current value. A category whose subject list is
        // null or empty hides the subject dropdown.
        int idx = categoryDropdown.value;
        List<string> subjectStrings = categoryElements[idx].subjects;

        if (subjectStrings != null && subjectStrings.Count > 0)
        {
            subjectDropdown.ClearOptions();
            subjectDropdown.AddOptions(subjectStrings);
            subjectDropdown.gameObject.SetActive(true);
        }
        else
        {
            subjectDropdown.gameObject.SetActive(false);
        }
        var _data = categoryDropdown.options.Find(item => item.text == "Select issue type");
        if (_data != null)
        {
            categoryDropdown.options.Remove(_data);
        }
        nextButton.interactable = true;
    }

    public void OnSelectNext()
    {
        MovePage(1);

        // Builds a subject line such as "Billing / Refund", adding the subject part only when the
        // subject dropdown is visible.
        string sub = categoryDropdown.captionText.text;

        if (subjectDropdown.gameObject.activeSelf)
            sub += " / " + subjectDropdown.captionText.text;

        subjectText.text = sub;
    }

    public void OnSelectSend()
    {
        // check email format
        if (!ValidEmailAddress(senderAddressField.text))
        {
            PopupManager.Instance.PopupMessage("Please fill your e-mail address.");
            return;
        }

        if (descriptionField.text.Length < 1)
        {
            PopupManager.Instance.PopupMessage("Please enter description.");
            return;
        }

        Dictionary<string, object> parameters = AccountManager.Instance.CreateSessionParameter();
        // Without session parameters the send stops without any message.
        if (null == parameters)
        {
            return;
        }

        parameters.Add("type", categoryDropdown.captionText.text);

        // subType is sent only when the category had subjects.
        if (subjectDropdown.gameObject.activeSelf) {
            parameters.Add("subType", subjectDropdown.captionText.text);
        }

        parameters.Add("desc", descriptionField.text);
        parameters.Add("email", senderAddressField.text);

        WWWManager.Instance.RequestPost(WWWManager.URL_CONTACT_US, parameters, MailCallback);
    }

    void MailCallback(JsonData data)
    {
        ResponseUtil responseData = new ResponseUtil(data);
        if (responseData.IsSuccess)
        {
            ClosePopup();
        }
        else
        {
            PopupManager.Instance.PopupMessage(responseData.codeMessage);
        }
    }

    string EscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    void MovePage(int page)
    {
        page1.SetActive(page == 0);
        page2.SetActive(page == 1);
    }

    private bool ValidEmailAddress(string address)
    {
        if (address.Length < 5)
            return false;

        return address.Contains("@");
    }
}
