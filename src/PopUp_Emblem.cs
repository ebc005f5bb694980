/*
 * Shows each emblem whose table entry has keep set as an icon in a grid, lets the player pick one,
 * and sends the choice to the server. ShowEmblemList rebuilds the grid and marks the account's
 * current emblem as selected. A click moves the selection, and the selected icon is made
 * non-interactable. OK posts the choice; the reply callback stores it on the account and closes
 * the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using LitJson;

public class PopUp_Emblem : PopUpCommon
{
    [SerializeField]
    private RectTransform   contentTransform;
    [SerializeField]
    private GameObject      emblemPrefab;

    /// <summary>
    /// The selected icon is kept non-interactable so it cannot be clicked again; this stays null
    /// until an icon matches or is clicked.
    /// </summary>
    private UiAchieveEmblemIcon selectedEmblem;

    public override void StartPopUp()
    {
        base.StartPopUp();
        
        ShowEmblemList();
    }

    private void ShowEmblemList()
    {
        // Removes the icons left from an earlier opening before building new ones.
        foreach( Transform c in contentTransform ) {
            Destroy( c.gameObject );
        }

        int emblemCount = 0;
        List<int> emblemIdList = new List<int>( TableManager.Instance.EmblemDic.Keys );
        Table.Emblem.Data emblemData;
        foreach ( int emblemId in emblemIdList ) {
            emblemData = TableManager.Instance.EmblemDic[emblemId];
            // Entries without keep are skipped and do not count toward the grid height.
            if ( emblemData.keep == false )
                continue;

            GameObject go = GameObject.Instantiate( emblemPrefab );
            go.transform.SetParent( contentTransform, false );

            string emblemTitle = string.Empty;
            // The title comes from the achievement linked to the emblem; it stays empty when there
            // is none.
            Table.Achievement.Table achieve = TableManager.Instance.FindAchievementByEmblem( emblemData.id );
            if ( achieve != null ) {
                emblemTitle = achieve.title;
            }
            
            UiAchieveEmblemIcon emblem = go.GetComponent<UiAchieveEmblemIcon>();
            emblem.SetEmblem( emblemData.id, emblemTitle, emblemData.imagePath, emblemData.keep, OnCallBackEmblemClick_In_EmblemList );
            emblemCount++;
            
            // The account's current emblem starts out selected, so pressing OK right away sends it
            // again.
            if ( emblemData.id == AccountManager.Instance.emblem ) {
                selectedEmblem = emblem;
                selectedEmblem.SetInteractable( false );
            }
        }
        
        GridLayoutGroup grid = contentTransform.GetComponent<GridLayoutGroup>();
        // Resizes the content to fit the rows. For example, 7 emblems with constraintCount 3 make
        // 3 rows; with cells 100 tall, spacing 10 and padding 5 top and bottom, the height is 10 +
        // 300 + 20 = 330.
        int rowCount = (int)Mathf.Ceil( ((float)emblemCount / (float)grid.constraintCount) );
		float height = grid.padding.top + grid.padding.bottom + ((grid.cellSize.y * rowCount)) + (grid.spacing.y * (rowCount - 1));
		contentTransform.sizeDelta = new Vector2( contentTransform.sizeDelta.x, height );
		contentTransform.localPosition = Vector2.zero;
    }
    
	private void OnCallBackEmblemClick_In_EmblemList( UiAchieveEmblemIcon _emblem )
	{
		// Turns the previous selection back on before locking the newly clicked icon.
		if ( selectedEmblem != null ) {
			selectedEmblem.SetInteractable( true );
		}
		
		selectedEmblem = _emblem;
		selectedEmblem.SetInteractable( false );
	}

    // On Editor
    public void OK()
    {
		// With nothing selected, the popup closes without sending a request.
		if ( selectedEmblem == null ) {
			ClosePopup();
			return;
		}
		
        Dictionary<string, object> sessionDict = AccountManager.Instance.CreateSessionParameter();
        // If no session parameters can be built, the method returns and the popup stays open.
        if ( sessionDict == null )
            return;

		sessionDict.Add( "tableId", selectedEmblem.emblemId );
		WWWManager.Instance.RequestPost( WWWManager.URL_EMBLEM_SELECT, sessionDict, OnCallBackEmblemSelect, 2 );
		// The loading popup key matches the HideLoadingPopUp call in OnCallBackEmblemSelect.
		PopupManager.Instance.ShowLoadingPopUp( "setemblem", 0.7f );
    }

    private void OnCallBackEmblemSelect( JsonData _data )
    {
        PopupManager.Instance.HideLoadingPopUp( "setemblem" );
											
        // The reply data is not read; the id stored is that of the icon selected when the reply
        // arrives.
        AccountManager.Instance.emblem = selectedEmblem.emblemId;
        ClosePopup();
    }
    
}
