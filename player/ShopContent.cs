// The start's scene content and prefabs for mail, friends, sharing, the shop and the vault (J23-J27):
// the inbox and its rows, the mail prompts, the reward slots, the lobby's friend list and mail form,
// the shop with its rows, the purchase result, the daily VIP and continue offers, and the vault popups.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Player
{
    /// <summary>The vault's grades (the server's table has five), each with its picture and caption.</summary>
    const int VaultGrades = 5;

    static partial void ShopPrefabs()
    {
        // The inbox popup makes each mail's row from one row prefab, whatever the mail's type.
        // MailInbox's rows are the same kind of row.
        GameObject row = Prefab("Common/Row_Mail", typeof(Mail));
        Prefab("Mail/MailPanel", typeof(Mail));
        PopUp_SendGift inbox = Prefab("Common/Pop_SendGift", typeof(PopUp_SendGift)).GetComponent<PopUp_SendGift>();
        foreach (string type in new[] { "Gift", "Collect", "Invite", "Link", "Lottery", "Contest", "OpenToAll", "GamePlay", "LinkCoin" })
            Set(inbox, "InBoxInfoType" + type, row);
        // Its friend row sizes and places itself: its rect is its own.
        UiFriendInfo friend = Get<UiFriendInfo>(inbox, "SendGiftInfoObj");
        UnityEngine.Object.Destroy(Get<RectTransform>(friend, "RectTr").gameObject);
        Set(friend, "RectTr", friend.GetComponent<RectTransform>());
        Prefab("Common/Pop_MailDelete", typeof(PopUp_MailDelete));
        Prefab("Common/RewardSlotBig", typeof(RewardSlotBig));
        Prefab("Common/RewardSlotSmall", typeof(RewardSlotSmall));
        Prefab("Common/Pop_Besocial", typeof(PopUp_Besocial));

        // The shop lists its coin packages in its scroll view (it holds no fixed rows) and its
        // subscriptions in their content; its coin tabs are tab buttons.
        CashShopPopup shop = Prefab("Common/Pop_CashShop", typeof(CashShopPopup)).GetComponent<CashShopPopup>();
        Child(shop.gameObject, "Scroll View/Viewport/Content");
        foreach (string field in new[] { "Bt_Coins", "Bt_Coins_Begin" })
        {
            GameObject tab = Get<GameObject>(shop, field);
            Set(tab.AddComponent<UiTabButton>(), "Center", Child(tab, "Center", typeof(UiTabButtonCenter)).GetComponent<UiTabButtonCenter>());
        }
        // A category button with its caption, for the shop's category list.
        Child(Prefab("Shop/CategoryItem", typeof(Button)), "Text", typeof(Text));
        Prefab("Shop/ItemPanel", typeof(CashItemPanel));
        SubscriptionRow("SubItemPanel_normal", "totalDurationText", "extendBonusText");
        SubscriptionRow("SubItemPanel_extend");
        SubscriptionRow("SubItemPanel_ongoing", "extendBonusText");
        Prefab("Shop/ContinueOfferItem", typeof(CashItemPanel));
        PopUp_CashShopContinue offer = Prefab("Common/Pop_CashShopContinue", typeof(PopUp_CashShopContinue)).GetComponent<PopUp_CashShopContinue>();
        Child(Get<GameObject>(offer, "lowerBetButton"), "Text", typeof(Text));
        Prefab("Common/Pop_PurchaseResult", typeof(PopUp_PurchaseResult));
        Prefab("Common/Pop_DailyVip", typeof(PopUp_DailyVip));

        // The vault shows each grade's picture and caption; its buttons are read from its body.
        PopUp_Vault vault = Prefab("Common/Pop_Vault", typeof(PopUp_Vault)).GetComponent<PopUp_Vault>();
        GradePictures(vault);
        Child(vault.gameObject, "Body/Bt_Upgrade", typeof(Button));
        Get<Button>(vault, "coolingTimeResetButton").gameObject.AddComponent<Image>();
        PopUp_VaultInfo info = Prefab("Common/Pop_VaultInfo", typeof(PopUp_VaultInfo)).GetComponent<PopUp_VaultInfo>();
        GradePictures(info);
        Child(info.gameObject, "Body/Bt_Upgrade");
        Get<GameObject>(info, "UpGradeBt").AddComponent<Button>();
    }

    /// <summary>
    /// A subscription row: its layout element, its 30/60/90-day pictures, and none of the texts
    /// this kind of row does not show.
    /// </summary>
    static void SubscriptionRow(string name, params string[] without)
    {
        GameObject row = Prefab("Shop/" + name, typeof(SubscriptionItemPanel));
        row.AddComponent<LayoutElement>();
        SubscriptionItemPanel panel = row.GetComponent<SubscriptionItemPanel>();
        Set(panel, "totalDurationSprite", new List<Sprite> { new Sprite(), new Sprite(), new Sprite() });
        foreach (string field in without)
        {
            UnityEngine.Object.Destroy(Get<Text>(panel, field).gameObject);
            Set(panel, field, null);
        }
    }

    /// <summary>A picture and a caption for each vault grade, indexed by grade.</summary>
    static void GradePictures(Component popup)
    {
        foreach (string field in new[] { "Grade_Images", "Grade_Text_Images" })
            Set(popup, field, Enumerable.Range(0, VaultGrades + 1).Select(_ => new Sprite()).ToList());
    }

    /// <summary>
    /// The Lobby's bottom panel holds the friend list (a page of seven ranking panels in its
    /// friends group) and, in its gifts, the mail form with its recipient, message and coins fields.
    /// </summary>
    static partial void ShopLobbyContent(GameObject[] roots)
    {
        LobbyBottomPanel bottom = Root<LobbyScene>(roots).lobbyBottom;
        FriendListPanel list = Child(Get<Transform>(bottom, "friendsContent").gameObject, "FriendListPanel", typeof(FriendListPanel)).GetComponent<FriendListPanel>();
        Fill(list);
        GameObject group = Get<GameObject>(list, "friendsGroup");
        Set(list, "userPanel", Enumerable.Range(1, 7).Select(i =>
        {
            FriendPanel panel = Child(group, "FriendPanel" + i, typeof(FriendPanel)).GetComponent<FriendPanel>();
            Fill(panel);
            return panel;
        }).ToArray());

        GameObject form = Child(Get<Transform>(bottom, "giftsContent").gameObject, "Pop_SendMail/SendMail", typeof(SendMail));
        foreach (string field in new[] { "RecipientIdInputField", "MessageInputField", "CoinsInputField" })
            Child(form, field + "/Text", typeof(Text));
    }
}
