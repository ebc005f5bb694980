/*
 * Shared constants for the slot game: the app version and platform strings, store and info page
 * addresses, type keys for symbols, reels, win rules and rewards, the names of object groups and
 * game objects, symbol animation states, jackpot result groups and the minimum bet. Every member
 * is a compile-time const.
 */
using System;

public static class Constants
{
    /// <summary>
    /// Versions are kept as strings, so comparing them needs parsing: in ordinal string order
    /// "1.10" sorts before "1.6".
    /// </summary>
    public const String APP_VERSION = "1.6";
    public const String PLATFORM_NAME = "android";

    public const String APPSTORE = "market://details?id=com.ralrania.ssl";
    public const String APPINFO_URL = "https://play.google.com/store/apps/details?id=com.ralrania.ssl";
    public const String APPPAGE_URL = "https://www.facebook.com/example-game-page";

    // Symbol type
    public const String SYMBOL_TYPE_WILD = "wild";         // 와일드 심볼
    public const String SYMBOL_TYPE_SCATTER = "scatter";   // 스캐터 심볼
    public const String SYMBOL_TYPE_BONUS = "bonus";       // 보너스 심볼
    public const String REEL_TYPE_BASE = "base";			// 기본 스핀
    /// <summary>
    /// REEL_TYPE_FREE and REWARD_TYPE_FREE both hold "freeGame", and the _CHOICE pair both hold
    /// "freeGame_choice". Comparing the value alone cannot tell a reel type from a reward type, so
    /// only the field it was read from tells them apart.
    /// </summary>
    public const String REEL_TYPE_FREE = "freeGame";       // 프리 스핀
	public const String REEL_TYPE_FREEGAME_CHOICE = "freeGame_choice";       // 프리 스핀
    /// <summary>
    /// This value equals REWARD_TYPE_JACKPOT, so the same string serves as a reel type and a reward
    /// type.
    /// </summary>
    public const String REEL_TYPE_JACKPOT = "jackpotGame";   // 잭팟
    public const String RULE_TYPE_CONTINUOUSHIT = "ContinuousHit";          // 연속 히트 계산 방식
    public const String RULE_TYPE_WAYSCONTINUOUSHIT = "WaysContinuousHit";  // 5릴 Ways 계산 방식
    public const String RULE_TYPE_WINDOWAPPEAR = "WindowAppear";        // 총 개별 숫자로 라인 없이 계산
    public const String RULE_TYPE_PLAYLINEAPPEAR = "PlayLineAppear";    // 한 페이지씩 4줄 계산
    public const String REWARD_TYPE_COIN = "coin";                  // 지급될 코인
    public const String REWARD_TYPE_FREE = "freeGame";              // 지급될 FreeSpin
	public const String REWARD_TYPE_FREE_CHOICE = "freeGame_choice";              // 지급될 FreeSpin
    public const String REWARD_TYPE_BONUS = "bonusGame";            // 지급될 BonusGame
    public const String REWARD_TYPE_JACKPOT = "jackpotGame";        // 지급될 잭팟
    public const String REWARD_TYPE_SPIN = "spinCount";             // 랜덤 스핀
    public const String REWARD_TYPE_MULT_BET = "multiple";          // 심볼에 의한 배율 적용
    /// <summary>
    /// "multiple_win_default" starts with "multiple_win", the value of REWARD_TYPE_MULT_WIN. A
    /// StartsWith("multiple_win") check matches both, so match these keys with exact equality.
    /// </summary>
    public const String REWARD_TYPE_MULT_PAY = "multiple_win_default";  // 심볼에 의한 배율 적용
    public const String REWARD_TYPE_MULT_WIN = "multiple_win";      // Free spin 배율 적용
    public const String REWARD_TYPE_VIP_POINT = "vipPoint";         // 지급될 VIP Point
    public const String REWARD_TYPE_LOTTERY = "lottery";            // 지급될 복권
    public const String REWARD_TYPE_EMBLEM = "emblem";              // 지급될 엠블렘
    public const String REWARD_TYPE_MULTIPLIER = "multiplier";      // 지급될 멀티플러
    public const String OBJ_GROUP_SLOTBACK = "SlotBack";
    public const String OBJ_GROUP_SLOTSYMBOL = "ReelObjects";
    public const String OBJ_GROUP_SLOTPAYLINE = "PayLines";
    public const String OBJ_GROUP_SLOTEFFECT = "EffectPanel";
    public const String OBJ_GROUP_SYMBOLPOOL = "SymbolPool";

    public const String OBJ_GROUP_MAINEFFECT_GRADE = "GradeText";
    public const String OBJ_GROUP_MAINEFFECT_COIN = "WinCoinText";

    public const String GAME_OBJ_JACKPOTEFFECT = "JackpotEffect";
    public const String GAME_OBJ_SLOTSHADE = "SlotShade";
    public const String GAME_OBJ_GLOBALSHADE = "GlobalShade";
    public const String GAME_OBJ_SLOTMASK = "SlotMask";
    public const String GAME_OBJ_FREESPIN = "FreeSpinText";
    public const String GAME_OBJ_JACKPOT = "JackpotText";
    public const String GAME_OBJ_5OFAKIND = "5OfaKind";
    public const String GAME_OBJ_NORMALWIN = "NormalWin";
    public const String SYMBOL_STATE_STOP = "Stop";
    public const String SYMBOL_STATE_IDLE = "Idle";
    public const String SYMBOL_STATE_HIT = "Hit";
    public const String SYMBOL_STATE_ACTIVE = "Active";
    public const String SYMBOL_STATE_TRANSFORM = "Transform";
    public const String SYMBOL_STATE_HIDE = "Hide";
    public const String JACKPOT_GROUP_SUCCESS = "Success";
    public const String JACKPOT_GROUP_FAIL = "Fail";
    public const String JACKPOT_GROUP_TEXT = "StartText";
    public const String FB_GIFT_ID = "YOUR_FB_GIFT_ID";
    /// <summary>
    /// Declared as Int64 so it compares directly with long coin amounts. Because it is const,
    /// callers embed 1000 at compile time, and changing it means rebuilding any assembly that uses
    /// it.
    /// </summary>
    public const Int64 MINIMUM_BETTING_COIN = 1000;
}
