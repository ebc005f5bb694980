/*
 * Holds the game's data tables, built from server JSON with LitJson. Each Set method fills one
 * table or dictionary from a response, and the other methods read those back. Init loads the
 * English text table from Resources. The VIP, achievement, emblem and portrait setters clear their
 * dictionaries first, so a repeat call replaces the earlier contents. A duplicate key within one
 * response throws. The achievement setter keeps every claimed achievement, but only the lowest
 * unclaimed one per requirement type or per slot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;

using SingletonPattern;
using Table.VIP;
using Table.Vault;
using Table.Achievement;
using Table.Emblem;

public class TableManager : Singleton<TableManager> {

  /// <summary>
  /// Achievements of this requirement type that carry a slotId are grouped per slot rather than per
  /// type in SetAchieveTable.
  /// </summary>
  const string SLOT_SPIN_TYPE = "SLOT-SPIN";

	public Table.DailyBonus.Table dailyBonusTable;
  public Table.TimeBonus.Table timeBonusTable;
  public Table.Level.Table levelTable;//levelupbonus
  public Dictionary<string,string> textTable;//language

  //vip
  public Dictionary<int, Table.VIP.Table> VipDic = new Dictionary<int, Table.VIP.Table>();
  /// <summary>
  /// Taken from the server's total_row, not counted from the parsed rows; the same holds for the
  /// other Count fields.
  /// </summary>
  public int VipTableCount;

  //vault
  public Table.Vault.Table VaultTable = new Table.Vault.Table();
  public int VaultMaxGrade;

  //achievement
  public Dictionary<string, string> AchieveType = new Dictionary<string, string>();
  public Dictionary<int, Table.Achievement.Table> AchieveDic = new Dictionary<int, Table.Achievement.Table>();
  public int AchieveCount;

  public Dictionary<int, Table.Emblem.Data> EmblemDic = new Dictionary<int, Table.Emblem.Data>();
  public int EmblemCount = 0;
  public bool EmblemHas = false;
  public Dictionary<int, Table.Emblem.Data> PortraitDic = new Dictionary<int, Table.Emblem.Data>();
  public int PortraitCount = 0;
  public bool PortraitHas = false;

  /// <summary>
  /// Init this instance.
  /// </summary>
  public void Init(){
    // textTable stays null until Init runs, and only the en_US file is read.
    TextAsset textLang = Resources.Load<TextAsset>("Tables/lang_en_US");
    this.textTable = DisplayTextUtil.ParseString(textLang);
  }

	/// <summary>
  ///WebServer Requester 
	/// </summary>
  public void SetDailyBonusTable(JsonData _data) {
    // The argument is the full response; the table sits under its DailyBonus node.
    _data = _data["DailyBonus"];
		this.dailyBonusTable = new Table.DailyBonus.Table();

    JsonData spinBonusData = _data["spinBonus"];
		this.dailyBonusTable.spinBonus = new Table.DailyBonus.DailyBonus();
    this.dailyBonusTable.spinBonus.reward =  JsonMapper.ToObject<List<Table.DailyBonus.AmountReward>>(spinBonusData["reward"].ToJson());

		this.dailyBonusTable.spinBonus.loginCount = new List<Table.DailyBonus.ReturnReward>();
		Table.DailyBonus.ReturnReward bonus;
    JsonData loginData = spinBonusData["loginCount"];
		// Each key of loginCount is a login count written as a string; for example, key "3"
		// becomes count 3 with the multiplier reward stored under it. A non-numeric key makes
		// int.Parse throw a FormatException.
		foreach(string count in loginData.Keys) {
			bonus = new Table.DailyBonus.ReturnReward();
			bonus.count = int.Parse(count);
      bonus.reward =  JsonMapper.ToObject<Table.DailyBonus.MultiplierReward>(loginData[count].ToJson());

			this.dailyBonusTable.spinBonus.loginCount.Add(bonus);
		}
  }

  public void SetTimeBonusTable(JsonData _data) {
    // The whole payload maps to RootTable, and only its TimeBonus member is kept.
    this.timeBonusTable = JsonMapper.ToObject<Table.TimeBonus.RootTable>(_data.ToJson()).TimeBonus;

  }

  public void SetLevelTable(JsonData _data) {
    this.levelTable = JsonMapper.ToObject<Table.Level.Table>(_data.ToJson());
  }

  //여기서부터 vip
  public void SetVipTable(JsonData _data){
    VipDic.Clear ();

    JsonData data = _data ["data"];
    // The explicit JsonData casts throw InvalidCastException when the node holds a different JSON
    // type.
    VipTableCount =  (int) data ["total_row"];
    foreach (JsonData i in data["table"]) {
      Table.VIP.Table vip = new Table.VIP.Table ();
      vip.level = (int) i["level"];
      vip.minPoint = (int) i["minPoint"];
      vip.maxPoint = (int) i["maxPoint"];
      vip.benefit =  JsonMapper.ToObject<Table.VIP.Benefit>(i["benefit"].ToJson());

      // Rows are keyed by level, so a repeated level throws ArgumentException.
      VipDic.Add (vip.level, vip);
    }
  }

  public Table.VIP.Benefit getBenefit(int vipGrade){
    // Throws KeyNotFoundException for a grade that is not loaded, so SetVipTable must have run
    // first.
    return VipDic [vipGrade].benefit;
  }

  /// <summary>
  /// The result depends only on whether any VIP rows are loaded.
  /// </summary>
  public bool NeedVipTableRequest(int currentGrade){
    if (VipDic.Count == 0) {
      return true;
    }
    return false;
  }

  //볼트 테이블
  public void SetVaultTable(JsonData _data){
    VaultTable.init ();

    JsonData data = _data ["data"];

    // coinsSaved may arrive as an int or a long JSON number; it is normalised to long and pushed
    // into AccountManager as a side effect of loading the table.
    long coinsSave = ResponseUtil.IntOrLongToLong(data["coinsSaved"]);
    AccountManager.Instance.vaultCoins = coinsSave;

    foreach (JsonData i in data["table"]) {
      VaultInfo vi = new VaultInfo ();
      vi.id = (int) i["id"];
      vi.level = (int) i["level"];
      vi.type = (string) i["type"];
      vi.productId = (int) i ["productId"];

      // Optional fields that are absent keep VaultInfo's default values.
      if(JsonDataContainsKey(i, "coinLimit"))
        vi.coinLimit = (int) i["coinLimit"];

      if(JsonDataContainsKey(i, "coolTime"))
        vi.coolTime = (int)i["coolTime"];

      if(JsonDataContainsKey(i, "price"))
        vi.price = (double) i ["price"];

      if(JsonDataContainsKey(i, "saveRatio"))
        vi.saveRatio = (double) i ["saveRatio"];

      VaultTable.add (vi);
    }

    // Read only after every row has been added, so it reflects the whole table.
    VaultMaxGrade = VaultTable.getMaxLevel ();
  }

  //achievement
  public void SetAchieveTable(JsonData _table){
    AchieveType.Clear();
    AchieveDic.Clear();

    AchieveCount = (int)_table["total_row"];

    // Per requirement type, the (id, value) of the unclaimed achievement with the lowest value;
    // ties go to the smaller id.
    Dictionary<string, KeyValuePair<int,long>> minAchieveByObject = new Dictionary<string, KeyValuePair<int,long>>();

    // Per slotId, the lowest requirement value among unclaimed slot spin achievements.
    Dictionary<string, long> minSpinAchieveBySlotId = new Dictionary<string, long>();

    foreach (JsonData _data in _table["achievements"]) {
      bool recvReward = false;
      // A missing recvReward counts as unclaimed.
      if(JsonDataContainsKey(_data, "recvReward")){
        recvReward = (bool)_data["recvReward"];
      }

      if(!recvReward) {
        Requirement requirement = JsonMapper.ToObject<Requirement>(_data["requirement"].ToJson());
        long requireValue = requirement.value;

        if(requirement.type == SLOT_SPIN_TYPE && !string.IsNullOrEmpty(requirement.slotId)) {
          if(minSpinAchieveBySlotId.ContainsKey(requirement.slotId)) {
            if(minSpinAchieveBySlotId[requirement.slotId] > requireValue) {
              minSpinAchieveBySlotId[requirement.slotId] = requireValue;
            }
          } else {
            minSpinAchieveBySlotId.Add(requirement.slotId, requireValue);
          }
        } else {
          int id = (int)_data["id"];

          if(minAchieveByObject.ContainsKey(requirement.type)){
            // Replace when the value is smaller, or equal with a smaller id. For example, LEVEL
            // rows (id 5, 10), (id 6, 20), (id 3, 10) end as (3, 10).
            if((minAchieveByObject[requirement.type].Value > requireValue) || ((minAchieveByObject[requirement.type].Value == requireValue) && (minAchieveByObject[requirement.type].Key > id))){
              minAchieveByObject[requirement.type]= new KeyValuePair<int, long> (id, requireValue);
            }
          } else {
            minAchieveByObject.Add(requirement.type, new KeyValuePair<int,long> (id, requireValue));
          }
        }
      }
    }

    // Second pass: claimed achievements are always kept. Unclaimed ones are kept only if they are
    // the minimum found in the first pass, so in the example above only id 3 survives, with ids 5
    // and 6 skipped.
    foreach (JsonData _data in _table["achievements"]) {
      Table.Achievement.Table achieveData = JsonMapper.ToObject<Table.Achievement.Table>(_data.ToJson());

      // The title and desc are passed through FindWordAndChange with the key "value" and the
      // requirement value as text.
      achieveData.title = DisplayTextUtil.FindWordAndChange(achieveData.title, "value", achieveData.requirement.value.ToString());
      achieveData.desc = DisplayTextUtil.FindWordAndChange(achieveData.desc, "value", achieveData.requirement.value.ToString());

      if(!achieveData.recvReward) {
        if(achieveData.requirement.type == SLOT_SPIN_TYPE && !string.IsNullOrEmpty(achieveData.requirement.slotId)) {
          // Slot spins are matched by value alone, so several unclaimed achievements for one slot
          // that share the minimum value are all kept.
          if(minSpinAchieveBySlotId.ContainsKey(achieveData.requirement.slotId) && (minSpinAchieveBySlotId[achieveData.requirement.slotId] != achieveData.requirement.value)) {
            continue;
          }
        } else {
          // Kept only when it is exactly the recorded (id, value) for its type.
          if(minAchieveByObject.ContainsKey(achieveData.requirement.type) && ((minAchieveByObject[achieveData.requirement.type].Value < achieveData.requirement.value) || (minAchieveByObject[achieveData.requirement.type].Key != achieveData.id))) {
            continue;
          }
        }
      }

      // Throws ArgumentException on a duplicate achievement id.
      AchieveDic.Add(achieveData.id, achieveData);

      if(!AchieveType.ContainsKey(achieveData.requirement.type)){
        // AchieveType acts as a set of distinct requirement types, with each key equal to its
        // value.
        AchieveType.Add(achieveData.requirement.type, achieveData.requirement.type);
      }
    }
  }

  private bool JsonDataContainsKey(JsonData _data, string _key){
    // JsonData implements IDictionary; a null argument yields false.
    IDictionary dict = _data;
    if (dict != null){
      if(dict.Contains(_key)){
        return true;
      }
    }
    return false;
  }

  public Table.Achievement.Table FindAchievementByEmblem(int emblemId) {
    // Returns the first achievement found, in dictionary enumeration order, whose rewards include
    // an emblem reward equal to emblemId; returns null if there is none.
    foreach(Table.Achievement.Table table in AchieveDic.Values) {
      foreach(Reward r in table.rewards) {
        if(r.type.Equals("emblem") && r.value == emblemId) {
          return table;
        }
      }
    }

    return null;
  }

  public void SetEmblemData(JsonData _data){
    this.EmblemDic.Clear ();

    JsonData data = _data ["data"];

    this.EmblemCount = (int)data["total_row"];

    this.EmblemHas = false;

    foreach (JsonData i in data["emblems"]) {
      Table.Emblem.Data emblemData = new Table.Emblem.Data ();
      emblemData.id = (int)i ["id"];
      emblemData.imagePath = (string)i ["imagePath"];

      IDictionary dict = i;
      // The mere presence of "keep" marks the emblem as kept, whatever its value; EmblemHas
      // becomes true if any emblem is kept.
      if(dict.Contains("keep")){
        emblemData.keep = true;
        this.EmblemHas = true;
      }else{
        emblemData.keep = false;
      }
      EmblemDic.Add (emblemData.id, emblemData);
    }
  }

  public void SetPortraitData(JsonData _data){
    this.PortraitDic.Clear ();

    JsonData data = _data ["data"];

    this.PortraitCount = (int)data["total_row"];

    this.PortraitHas = false;

    // Portraits reuse Emblem.Data, and additionally read title.
    foreach (JsonData i in data["portraits"]) {
      Table.Emblem.Data emblemData = new Table.Emblem.Data ();
      emblemData.id = (int)i ["id"];
      emblemData.title = (string)i ["title"];
      emblemData.imagePath = (string)i ["imagePath"];

      IDictionary dict = i;
      if(dict.Contains("keep")) {
        emblemData.keep = true;
        this.PortraitHas = true;
      } else {
        emblemData.keep = false;
      }

      PortraitDic.Add (emblemData.id, emblemData);
    }
  }
}
