/*
 * Maps each localized string name to a fixed numeric id; NONE takes int.MaxValue, which lies above
 * every other id. The values are sparse and all distinct, so converting an int back to LocId gives
 * at most one name, and ids cannot be reached by counting up from one another.
 */
using UnityEngine;

/// <summary>
/// Supported loc string id.
/// </summary>
public enum LocId
{
    /// Set as normal int.MaxValue
    NONE = int.MaxValue,

    /// <summary>
    /// Any int not listed here still casts to LocId without error, so callers should check
    /// Enum.IsDefined or compare against NONE before lookup.
    /// </summary>
    PublicTommyGameCityTitle = 100110010,

    PublicNetWarning = 100110020,

    PublicServerDisconnectWarning = 100110031,

    PublicSureButton = 100110040,

    PublicCancleButton = 100110050,

    PublicBackButton = 100110060,

    PublicLaterOpen = 100110070,

    PublicQuitWarning = 100110080,

    PublicBackWarning = 100110090,

    PublicGoldNotEnoughAffirm = 100110100,

    PublicCongratulations = 100110110,

    PublicGoldReward = 100110120,

    PublicPointReward = 100110130,

    /// <summary>
    /// A few ids end in a digit other than 0 (…141, …152), so do not assume every id is a multiple
    /// of ten.
    /// </summary>
    PublicIKnow = 100110141,

    PublicGoBarCounter = 100110152,

    HallGamesButton = 110110010,

    HallActivityButton = 110110020,

    HallGiftButton = 110110030,

    HallExchangeButton = 110110040,

    HallOnLinePeople = 110110050,

    RoleID = 110210010,

    GameRenewAffirm = 110310014,

    GameCurrentIntegral = 110310020,

    GameCommonAwardIntegral = 110310030,

    GameChallengeAwardIntegral = 110310040,

    /// <summary>
    /// The five Game warnings from here step by 11 (…051, …062, …073, …084, …095), not by 1, so the
    /// next one cannot be derived by adding 1.
    /// </summary>
    GameBombWarning = 110310051,

    GameTimesAddWarning = 110310062,

    GameTimesReduceWarning = 110310073,

    GameIntegralMultipleWarning = 110310084,

    GameEmptyBoxWarning = 110310095,

    ActivitiesTitle = 110410010,

    GiftSignIn = 110510010,

    GiftSignInDay = 110510011,

    GiftSignInCongratulations = 110510012,

    GiftFirstCharge = 110510013,

    GiftFirstChargeTips = 110510014,

    GiftFirstChargeCongratulations = 110510015,

    BarCounterBuy = 110610010,

    BarCounterExchange = 110610020,

    BarCounterBuyPrice = 110610030,

    BarCounterBuyNum = 110610040,

    BarCounterGoldNum = 110610051,

    BarCounterExchangePrice = 110610060,

    BarCounterWinAwardList = 110610070,

    BarCounterWinAwardDisc = 110610080,

    BarCounterBuySuccessAffirm = 110610090,

    /// <summary>
    /// The Login ids mostly step by 10, but LoginRegisterButton and LoginRegisterTips break the
    /// pattern.
    /// </summary>
    LoginAccount = 120110010,

    LoginPwd = 120110020,

    LoginAccountTips = 120110030,

    LoginPwdTips = 120110040,

    LoginCapslockOnTips = 120110050,

    LoginButton = 120110060,

    LoginRegisterButton = 120110071,

    LoginRememberAccount = 120110080,

    LoginCustomerServicesDisc = 120110090,

    LoginRegisterTips = 120110101,

    LoginErrorWarning = 120110110,

    LoginAlreadyIngame = 120110120,

    LoginOffLineWarning = 120110130,

    LoginBusyWarning = 120110140,

    LoadingUpDate = 120210010,

    LoadingInstall = 120210020,

    LoadingSynchronousData = 120210030,

    RoomListPremium = 120310010,

    RoomListMagnification = 120310020,

    /// <summary>
    /// RoomGame1Name1 to Name6 also step by 11 (…031 to …086), so the index in a name does not
    /// equal an offset from the first value.
    /// </summary>
    RoomGame1Name1 = 120310031,

    RoomGame1Name2 = 120310042,

    RoomGame1Name3 = 120310053,

    RoomGame1Name4 = 120310064,

    RoomGame1Name5 = 120310075,

    RoomGame1Name6 = 120310086,
}
