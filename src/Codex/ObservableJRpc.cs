/*
 * Exposes the game's JSON-RPC endpoints as UniRx observables. Each public method builds a
 * positional argument array, calls ObservableJsonrpcClient.RequestApp with an endpoint path, and
 * copies parts of the reply into the shared DATAPOOL.ROOT cache. Methods built on Do pass the
 * reply on, those built on ForEachAsync emit one Unit when the request completes, and those built
 * on Select emit a narrower value. Replies that list only changed records go through private
 * upsert helpers that replace entries by id and re-sort, so the full lists must be loaded first.
 * BridgeLogin or CreateDebugAccount stores the sid that CreateUserData and Login then send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Codex;
using Codex.Quest;
using Codex.Ranking;
using Datapool.Staticdata;
using UniRx;
using UnityEngine;

namespace Codex
{
  /// <summary>
  /// A static facade with no fields of its own. All state it reads or writes lives in
  /// DATAPOOL.ROOT, TemporarilySaved, UserData and PlayerPrefsData. When two calls assign the same
  /// cached field, the reply handled last decides its value.
  /// </summary>
  public class ObservableJRpc
  {
    /// <summary>
    /// Result of GetPresent and GetPresentAll, chosen from which lists in presentbox_open are
    /// non-empty. The lists are checked in the order SUCCESS, F_CAPACITY, F_EXPIRE, and F_OTHER
    /// applies when all three are empty.
    /// </summary>
    public enum PRESENT_RESULLT
    {
      SUCCESS = 0,
      F_CAPACITY = 1,
      F_EXPIRE = 2,
      F_OTHER = 3
    }

    /// <summary>
    /// Chooses which item category names ItemRequest sends to item/enumerate; All asks for the four
    /// categories in one call.
    /// </summary>
    public enum RequestItemType
    {
      Gear = 0,
      Guardian = 1,
      Stone = 2,
      Ticket = 3,
      All = 4
    }

    /// <summary>
    /// Registers TemporarilySaved.pushToken with player/setpush. With no token it logs a warning
    /// and returns an observable that completes without emitting, so no request is made. The Do
    /// step is empty, so the reply passes through and nothing is cached.
    /// </summary>
    public static IObservable<DATAPOOL> SendPushToken()
    {
      if (string.IsNullOrEmpty(TemporarilySaved.pushToken)) {
        Debug.LogWarning((object)"SendPushTokenError");
        return Observable.Empty<DATAPOOL>();
      }
      return Observable.Do<DATAPOOL>(ObservableJsonrpcClient.RequestApp("player/setpush", new object[1]{ (object) TemporarilySaved.pushToken }, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => {
      }));
    }

    /// <summary>
    /// Returns an observable that completes at once with no values and makes no request.
    /// </summary>
    public static IObservable<DATAPOOL> SendPushTokenBridgeErrorTest()
    {
      return Observable.Empty<DATAPOOL>();
    }

    /// <summary>
    /// Calls staticdata/enumerate with the single argument "Result_code" and keeps only the reply's
    /// dataver, emitting one Unit once the request completes.
    /// </summary>
    public static IObservable<Unit> StaticdataEnumerateVerCheck()
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("staticdata/enumerate", new object[1]{ (object) "Result_code" }, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => {
        // uid and sid are read and written back unchanged, so this handler never alters them.
        // string.Copy throws on a null sid, so a session id must already be set when the reply
        // arrives.
        var currentUId = DATAPOOL.ROOT.uid;
        var currentSId = string.Copy(DATAPOOL.ROOT.sid);

        DATAPOOL.ROOT.uid = currentUId;
        DATAPOOL.ROOT.sid = currentSId;
        DATAPOOL.ROOT.@dataver = dp.dataver;
      }));
    }

    /// <summary>
    /// Fetches session/gamestatus and caches its maintenance field, passing the reply on.
    /// </summary>
    public static IObservable<DATAPOOL> GetMaintenanceStatus()
    {
      return Observable.Do<DATAPOOL>(ObservableJsonrpcClient.RequestApp("session/gamestatus", new object[0], (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => {
        DATAPOOL.ROOT.maintenance = dp.maintenance;
      }));
    }

    /// <summary>
    /// Fetches session/bridge/nativetoken and caches the token in DATAPOOL.ROOT.nativetoken.
    /// </summary>
    public static IObservable<DATAPOOL> GetNativeToken()
    {
      return Observable.Do<DATAPOOL>(ObservableJsonrpcClient.RequestApp("session/bridge/nativetoken", new object[0], (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => {
        DATAPOOL.ROOT.nativetoken = dp.nativetoken;
      }));
    }

    /// <summary>
    /// Logs in through the bridge with the native session id and hikitugistatus from
    /// TemporarilySaved. On reply it stamps PlayerPrefsData.brige_login_time_stamp with the local
    /// time as text. It also stores uid and sid, and that sid is what CreateUserData and Login
    /// later send.
    /// </summary>
    public static IObservable<DATAPOOL> BridgeLogin()
    {
      return Observable.Do<DATAPOOL>(ObservableJsonrpcClient.RequestApp("session/bridge/bridgelogin", new object[2]{
        (object) TemporarilySaved.nativeSessionId,
        (object) TemporarilySaved.hikitugistatus
      }, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => {
        PlayerPrefsData.brige_login_time_stamp = TimeUtils.GetLocalDate().ToString();
        DATAPOOL.ROOT.uid = dp.uid;
        DATAPOOL.ROOT.sid = dp.sid;
      }));
    }

    /// <summary>
    /// Sends the cached sid to session/createuserdata and keeps the returned uid. The sid is read
    /// when the argument array is built, so it must already be set, for example by BridgeLogin.
    /// </summary>
    public static IObservable<DATAPOOL> CreateUserData()
    {
      return Observable.Do<DATAPOOL>(ObservableJsonrpcClient.RequestApp("session/createuserdata", new object[1]{ (object) DATAPOOL.ROOT.sid }, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => {
        DATAPOOL.ROOT.uid = dp.uid;
      }));
    }

    /// <summary>
    /// Sends the cached sid to session/login and copies seven reply fields into the pool, emitting
    /// one Unit on completion. They cover the resume state, the friend notices, the login bonuses,
    /// the match setting, userdata and people_get.
    /// </summary>
    public static IObservable<Unit> Login()
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("session/login", new object[1]{ (object) DATAPOOL.ROOT.sid }, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => {
        DATAPOOL.ROOT.battle_resume = dp.battle_resume;
        DATAPOOL.ROOT.notice_friend_request = dp.notice_friend_request;
        DATAPOOL.ROOT.helper_friendpoint_get = dp.helper_friendpoint_get;
        DATAPOOL.ROOT.loginbonus_get = dp.loginbonus_get;
        DATAPOOL.ROOT.matchSetting = dp.matchSetting;
        DATAPOOL.ROOT.userdata = dp.userdata;
        DATAPOOL.ROOT.people_get = dp.people_get;
      }));
    }

    /// <summary>
    /// Calls player/peopleget with a null argument array and caches people_get and uselimit.
    /// </summary>
    public static IObservable<Unit> GetBridgeUserInfo()
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("player/peopleget", (object[]) null, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => {
        DATAPOOL.ROOT.people_get = dp.people_get;
        DATAPOOL.ROOT.uselimit = dp.uselimit;
      }));
    }

    /// <summary>
    /// Runs only when ApplicationManager.IsJpApp is true. Otherwise it logs an error and returns an
    /// empty observable, which, unlike the request path, completes without emitting a Unit. The
    /// string is sent unchecked and the reply's people_get is cached.
    /// </summary>
    public static IObservable<Unit> SetBirthInfo(string yyyy_mm)
    {
      if (!ApplicationManager.IsJpApp)
      {
        CodexUtil.ELog((object) "SetBirthInfoError");
        return Observable.Empty<Unit>();
      }
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("shop/setbirth", new object[1]{ (object) yyyy_mm }, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => {
        DATAPOOL.ROOT.people_get = dp.people_get;
      }));
    }

    /// <summary>
    /// Sets sid to the fixed value "debug_autosession" before the request, because the argument
    /// array reads DATAPOOL.ROOT.sid at call time. The reply's uid, sid and userdata then replace
    /// it.
    /// </summary>
    public static IObservable<DATAPOOL> CreateDebugAccount()
    {
      DATAPOOL.ROOT.sid = "debug_autosession";
      return Observable.Do<DATAPOOL>(ObservableJsonrpcClient.RequestApp("test/ensureuserdata", new object[1]{ (object) DATAPOOL.ROOT.sid }, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp =>
      {
        DATAPOOL.ROOT.uid = dp.uid;
        DATAPOOL.ROOT.sid = dp.sid;
        DATAPOOL.ROOT.userdata = dp.userdata;
      }));
    }

    /// <summary>
    /// Sends the new name to player/setname and, on reply, stores the returned name in
    /// DATAPOOL.ROOT.name.
    /// </summary>
    public static IObservable<DATAPOOL> SetPlayerName(string name)
    {
      return Observable.Do<DATAPOOL>(ObservableJsonrpcClient.RequestApp("player/setname", new object[1]
      {
        (object) name
      }, (System.Action) (() => {
        // RequestApp's third argument, the slot PurchaseItemStart fills with its cancelAction, is
        // here an action that throws a bare Exception whenever the client invokes it.
        throw new Exception();
      }), (System.Action) null, true), (Action<DATAPOOL>) (dp => {
        DATAPOOL.ROOT.name = dp.name;
        // The screens read the player's name from userdata (absent before the first login).
        if (DATAPOOL.ROOT.userdata != null) DATAPOOL.ROOT.userdata.name = dp.name;

      }));
    }

    /// <summary>
    /// Sends the step number to player/settutorialstep and replaces the cached userdata with the
    /// reply's.
    /// </summary>
    public static IObservable<DATAPOOL> SetTutorialStep(int step)
    {
      return Observable.Do<DATAPOOL>(ObservableJsonrpcClient.RequestApp("player/settutorialstep", new object[1]
      {
        (object) step
      }, (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp =>
      {
        DATAPOOL.ROOT.userdata = dp.userdata;
      }));
    }

    /// <summary>
    /// Claims player/registreward. userdata is always replaced, while people_get and reward are
    /// replaced only when the reply carries them, so a reply without them keeps the previous cached
    /// values.
    /// </summary>
    public static IObservable<DATAPOOL> GetRegistReward()
    {
      return Observable.Do<DATAPOOL>(ObservableJsonrpcClient.RequestApp("player/registreward", new object[0], (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp =>
      {
        DATAPOOL.ROOT.userdata = dp.userdata;
        if (dp.people_get != null)
          DATAPOOL.ROOT.people_get = dp.people_get;
        if (dp.reward == null)
          return;
        DATAPOOL.ROOT.reward = dp.reward;
      }));
    }

    /// <summary>
    /// Logs the native session id, then sends it with a literal 0 to session/bridge/goodbye and
    /// caches the goodbye result.
    /// </summary>
    public static IObservable<DATAPOOL> GetBridgeEndUserInfo()
    {
      Debug.Log((object) ("***session/bridge/goodbye:" + TemporarilySaved.nativeSessionId));
      return Observable.Do<DATAPOOL>(ObservableJsonrpcClient.RequestApp("session/bridge/goodbye", new object[2]{ (object) TemporarilySaved.nativeSessionId, (object) 0 }, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => {
        DATAPOOL.ROOT.goodbye = dp.goodbye;
      }));
    }

    /// <summary>
    /// Loads friend_order, friend and friend_receive and replaces the cached copies wholesale.
    /// These arrays are the base that ChangeFriendDATAPOOL patches, so this must run before any
    /// friend action reply is merged.
    /// </summary>
    public static IObservable<DATAPOOL> GetFriendList()
    {
      return Observable.Do<DATAPOOL>(ObservableJsonrpcClient.RequestApp("friend/enumerate", (object[]) null, (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => {
        DATAPOOL.ROOT.friend_order = dp.friend_order;
        DATAPOOL.ROOT.friend = dp.friend;
        DATAPOOL.ROOT.friend_receive = dp.friend_receive;
      }));
    }

    /// <summary>
    /// Fetches helper/lendhistory and caches helper_lend_history.
    /// </summary>
    public static IObservable<Unit> GetHelperHistoryList()
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("helper/lendhistory", (object[]) null, (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => {
        DATAPOOL.ROOT.helper_lend_history = dp.helper_lend_history;
      }));
    }

    /// <summary>
    /// Looks up an ID through friend/searchfid and emits the reply's searchfid array without
    /// caching it.
    /// </summary>
    public static IObservable<friend_t[]> UserSearch(string ID)
    {
      object[] objArray = new object[1]{ (object) ID };
      return Observable.Select<DATAPOOL, friend_t[]>(ObservableJsonrpcClient.RequestApp("friend/searchfid", objArray, (Action) null, (System.Action) null, true), (Func<DATAPOOL, friend_t[]>) (dp => dp.searchfid));
    }

    /// <summary>
    /// Sends the ID and flag to friend/selectionflg and always merges the reply, passing true for
    /// isFreondScreen.
    /// </summary>
    public static IObservable<DATAPOOL> FriendFavorite(string ID, int flg)
    {
      object[] objArray = new object[2]{ (object) ID, (object) flg };
      return Observable.Do<DATAPOOL>(ObservableJsonrpcClient.RequestApp("friend/selectionflg", objArray, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => ObservableJRpc.ChangeFriendDATAPOOL(dp, true)));
    }

    /// <summary>
    /// Sends friend/order. The reply is merged into the friend cache only when isFreondScreen is
    /// true; otherwise the cached lists stay as they were.
    /// </summary>
    public static IObservable<DATAPOOL> FriendRequest(string ID, bool isFreondScreen = false)
    {
      object[] objArray = new object[1]{ (object) ID };
      return Observable.Do<DATAPOOL>(ObservableJsonrpcClient.RequestApp("friend/order", objArray, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp =>
      {
        if (!isFreondScreen)
          return;
        ObservableJRpc.ChangeFriendDATAPOOL(dp, isFreondScreen);
      }));
    }

    /// <summary>
    /// Sends friend/approval, forwarding showdialog as RequestApp's last argument, where most calls
    /// in this class pass true.
    /// </summary>
    public static IObservable<DATAPOOL> FriendApproval(string ID, bool isFreondScreen = false, bool showdialog = true)
    {
      object[] objArray = new object[1]{ (object) ID };
      // Catch rethrows a new plain Exception that keeps only the message, so subscribers lose the
      // original exception type and stack trace.
      return Observable.Do<DATAPOOL>(Observable.Catch<DATAPOOL, Exception>(ObservableJsonrpcClient.RequestApp("friend/approval", objArray, (Action) null, (System.Action) null, showdialog), (Func<Exception, IObservable<DATAPOOL>>) (ex => Observable.Throw<DATAPOOL>(new Exception(ex.Message)))), (Action<DATAPOOL>) (dp => ObservableJRpc.ChangeFriendDATAPOOL(dp, isFreondScreen)));
    }

    /// <summary>
    /// Wraps the single ID in a string array, which C# array covariance lets RequestApp take as
    /// object[]. It uses the same friend/cancelorder endpoint as FriendsAllDenial.
    /// </summary>
    public static IObservable<DATAPOOL> FriendResolution(string ID, bool isFreondScreen = false)
    {
      string[] strArray = new string[1]{ ID };
      return Observable.Do<DATAPOOL>(ObservableJsonrpcClient.RequestApp("friend/cancelorder", strArray, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => ObservableJRpc.ChangeFriendDATAPOOL(dp, isFreondScreen)));
    }

    /// <summary>
    /// Sends each ID in the array as its own positional argument to friend/cancel and merges the
    /// reply.
    /// </summary>
    public static IObservable<DATAPOOL> FriendsAllResolution(string[] ID, bool isFreondScreen = false)
    {
      return Observable.Do<DATAPOOL>(ObservableJsonrpcClient.RequestApp("friend/cancel", ID, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => ObservableJRpc.ChangeFriendDATAPOOL(dp, isFreondScreen)));
    }

    /// <summary>
    /// Same shape as FriendsAllResolution, sent to friend/cancelapproval.
    /// </summary>
    public static IObservable<DATAPOOL> FriendsRequestAllResolution(string[] ID, bool isFreondScreen = false)
    {
      return Observable.Do<DATAPOOL>(ObservableJsonrpcClient.RequestApp("friend/cancelapproval", ID, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => ObservableJRpc.ChangeFriendDATAPOOL(dp, isFreondScreen)));
    }

    /// <summary>
    /// Same shape, sent to friend/cancelorder, the endpoint FriendResolution uses for a single ID.
    /// </summary>
    public static IObservable<DATAPOOL> FriendsAllDenial(string[] ID, bool isFreondScreen = false)
    {
      return Observable.Do<DATAPOOL>(ObservableJsonrpcClient.RequestApp("friend/cancelorder", ID, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => ObservableJRpc.ChangeFriendDATAPOOL(dp, isFreondScreen)));
    }

    /// <summary>
    /// Merges a friend reply's partial lists into DATAPOOL.ROOT. Each change entry replaces the
    /// cached entry with the same friend_uid and is appended, so changed friends move to the end:
    /// [A,B,C] with a change for B becomes [A,C,B']. Each delete uid removes one matching entry.
    /// Null sections are skipped, and friend_receive is replaced whole when present.
    /// </summary>
    public static void ChangeFriendDATAPOOL(DATAPOOL dp, bool isFreondScreen)
    {
      if (dp.friend_change != null) {
        // ToList needs the cached array to exist, so GetFriendList must have filled friend before
        // a reply with friend_change is merged.
        var data = DATAPOOL.ROOT.friend.ToList();
        for (var index = 0; index < dp.friend_change.Length; ++index) {
          // Find runs once to test and once more to fetch the entry. Remove drops only the first
          // entry with that friend_uid.
          if (data.Find(x => x.friend_uid == dp.friend_change[index].friend_uid) != null) {
            data.Remove(data.Find(x => x.friend_uid == dp.friend_change[index].friend_uid));
          }
          data.Add(dp.friend_change[index]);
        }
        DATAPOOL.ROOT.friend = data.ToArray();
      }
      // Deletes run after changes, so a uid listed in both ends up removed.
      if (dp.friend_delete != null) {
        var data = DATAPOOL.ROOT.friend.ToList();
        for (var index = 0; index < dp.friend_delete.Length; ++index) {
          if (data.Find(x => x.friend_uid == dp.friend_delete[index]) != null) {
            var temp = data.Find(x => x.friend_uid == dp.friend_delete[index]);
            data.Remove(temp);
          }
        }
        DATAPOOL.ROOT.friend = data.ToArray();
      }
      // friend_order follows the same replace-then-append and delete rules as friend.
      if (dp.friend_order_change != null) {
        var data = DATAPOOL.ROOT.friend_order.ToList();
        for (var index = 0; index < dp.friend_order_change.Length; ++index) {
          if (data.Find(x => x.friend_uid == dp.friend_order_change[index].friend_uid) != null) {
            data.Remove(data.Find(x => x.friend_uid == dp.friend_order_change[index].friend_uid));
          }
          data.Add(dp.friend_order_change[index]);
        }
        DATAPOOL.ROOT.friend_order = data.ToArray();
      }
      if (dp.friend_order_delete != null) {
        var data = DATAPOOL.ROOT.friend_order.ToList();
        for (var index = 0; index < dp.friend_order_delete.Length; ++index) {
          if (data.Find(x => x.friend_uid == dp.friend_order_delete[index]) != null) {
            var temp = data.Find(x => x.friend_uid == dp.friend_order_delete[index]);
            data.Remove(temp);
          }
        }
        DATAPOOL.ROOT.friend_order = data.ToArray();
      }
      // friend_receive is not patched entry by entry; when present it is taken whole from the
      // reply.
      if (dp.friend_receive == null)
        return;
      DATAPOOL.ROOT.friend_receive = dp.friend_receive;
    }

    /// <summary>
    /// Loads every guardian, rebuilds haveGuardians as PlayerGuardianInfo wrappers from that list,
    /// and replaces userdata. The private guardian helpers below patch both lists in place, so this
    /// must have run first.
    /// </summary>
    public static IObservable<Unit> AllGuardianRequest()
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("guardian/enumerate", (object[]) null, (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => {
        DATAPOOL.ROOT.guardian = dp.guardian;
        DATAPOOL.ROOT.haveGuardians = dp.guardian.ToPlayerGuardianInfo().ToList();
        DATAPOOL.ROOT.userdata = dp.userdata;
      }));
    }

    /// <summary>
    /// Maps the requested type to item/enumerate category names. For example, Gear sends
    /// ["item_gear"] and All sends all four names. A value outside the enum leaves the argument
    /// array null.
    /// </summary>
    public static IObservable<DATAPOOL> ItemRequest(ObservableJRpc.RequestItemType type)
    {
      object[] objArray = (object[]) null;
      switch (type) {
        case ObservableJRpc.RequestItemType.Gear:
          objArray = new object[1]{ (object) "item_gear" };
          break;
        case ObservableJRpc.RequestItemType.Guardian:
          objArray = new object[1]{ (object) "item_guardian" };
          break;
        case ObservableJRpc.RequestItemType.Stone:
          objArray = new object[1]{ (object) "item_stone" };
          break;
        case ObservableJRpc.RequestItemType.Ticket:
          objArray = new object[1]{ (object) "item_ticket" };
          break;
        case ObservableJRpc.RequestItemType.All:
          objArray = new object[4]
          {
            (object) "item_gear",
            (object) "item_guardian",
            (object) "item_stone",
            (object) "item_ticket"
          };
          break;
      }
      return Observable.Do<DATAPOOL>(ObservableJsonrpcClient.RequestApp("item/enumerate", objArray, (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => {
        // A category the reply leaves null keeps its cached list, so a Gear request does not clear
        // the cached stones, guardian items or tickets.
        DATAPOOL.ROOT.item_gear = dp.item_gear == null ? DATAPOOL.ROOT.item_gear : dp.item_gear;
        DATAPOOL.ROOT.item_guardian = dp.item_guardian == null ? DATAPOOL.ROOT.item_guardian : dp.item_guardian;
        DATAPOOL.ROOT.item_stone = dp.item_stone == null ? DATAPOOL.ROOT.item_stone : dp.item_stone;
        DATAPOOL.ROOT.item_ticket = dp.item_ticket == null ? DATAPOOL.ROOT.item_ticket : dp.item_ticket;
      }));
    }

    /// <summary>
    /// Seeds test data: test/mkdummy, then AllGuardianRequest, then five GuardianSetformation calls
    /// on deck 0 of party 0. SelectMany starts each step only after the previous one emits, so the
    /// guardian list is loaded before guardian[0], [1] and [2] are read. That means at least three
    /// guardians are needed. Columns 2 and 3 are emptied before guardian[1] and guardian[2] are
    /// placed there.
    /// </summary>
    public static IObservable<Unit> makeDummyData()
    {
      return Observable.SelectMany<Unit, Unit>(Observable.SelectMany<Unit, Unit>(Observable.SelectMany<Unit, Unit >(Observable.SelectMany<Unit, Unit>(Observable.SelectMany<Unit, Unit>(Observable.SelectMany<DATAPOOL, Unit>(ObservableJsonrpcClient.RequestApp("test/mkdummy", (object[]) null, (System.Action) null, (System.Action) null, true), (Func<DATAPOOL, IObservable<Unit>>) (_ => ObservableJRpc.AllGuardianRequest())), (Func<Unit, IObservable<Unit>>) (_ => ObservableJRpc.GuardianSetformation(0, 0, 1, DATAPOOL.ROOT.guardian[0].unique_id))), (Func<Unit, IObservable<Unit>>) (_ => ObservableJRpc.GuardianSetformation(0, 0, 2, string.Empty))), (Func<Unit, IObservable<Unit>>) (_ => ObservableJRpc.GuardianSetformation(0, 0, 3, string.Empty))), (Func<Unit, IObservable<Unit>>) (_ => ObservableJRpc.GuardianSetformation(0, 0, 2, DATAPOOL.ROOT.guardian[1].unique_id))), (Func<Unit, IObservable<Unit>>) (_ => ObservableJRpc.GuardianSetformation(0, 0, 3, DATAPOOL.ROOT.guardian[2].unique_id)));
    }

    /// <summary>
    /// Sends 1 or 0 for lock_flg to guardian/lockflg, merges the changed guardian into both caches,
    /// and emits the lock_flg of the first changed guardian in the reply.
    /// </summary>
    public static IObservable<int> GuardianLock(string unique_id, bool lock_flg)
    {
      object[] objArray = new object[2]{ (object) unique_id, (object) (int) (!lock_flg ? 0 : 1) };
      return Observable.Select<DATAPOOL, int>(ObservableJsonrpcClient.RequestApp("guardian/lockflg", objArray, (Action) null, (System.Action) null, true), (Func<DATAPOOL, int>) (dp => {
        ObservableJRpc.guardian_change(dp.guardian_change);
        return Enumerable.FirstOrDefault<guardian_t>((IEnumerable<guardian_t>) dp.guardian_change).lock_flg;
      }));
    }

    /// <summary>
    /// Same pattern as GuardianLock for guardian/selectionflg, emitting selection_flg instead.
    /// </summary>
    public static IObservable<int> GuardianSelection(string unique_id, bool selection_flg)
    {
      object[] objArray = new object[2]{ (object) unique_id, (object) (int) (!selection_flg ? 0 : 1) };
      return Observable.Select<DATAPOOL, int>(ObservableJsonrpcClient.RequestApp("guardian/selectionflg", objArray, (Action) null, (System.Action) null, true), (Func<DATAPOOL, int>) (dp => {
        ObservableJRpc.guardian_change(dp.guardian_change);
        return Enumerable.FirstOrDefault<guardian_t>((IEnumerable<guardian_t>) dp.guardian_change).selection_flg;
      }));
    }

    /// <summary>
    /// Sends the guardian id, stone item id and count to guardian/usestone. It merges the stone
    /// changes and then the guardian changes, and emits the first changed stone record.
    /// </summary>
    public static IObservable<item_stone_t> GuardianUseStone(string unique_id, int item_id, int item_num)
    {
      object[] objArray = new object[3]{ (object) unique_id, (object) item_id, (object) item_num };
      return Observable.Select<DATAPOOL, item_stone_t>(ObservableJsonrpcClient.RequestApp("guardian/usestone", objArray, (Action) null, (System.Action) null, true), (Func<DATAPOOL, item_stone_t>) (dp => {
        ObservableJRpc.item_stone_change(dp.item_stone_change);
        ObservableJRpc.guardian_change(dp.guardian_change);
        return Enumerable.FirstOrDefault<item_stone_t>((IEnumerable<item_stone_t>) dp.item_stone_change);
      }));
    }

    /// <summary>
    /// Runs GuardianReincarnation, then finds the merged PlayerGuardianInfo in HaveGuardians by the
    /// changed guardian's UniqueId. It emits null when no wrapper matches.
    /// </summary>
    public static IObservable<PlayerGuardianInfo> GuardianRebornScreen(string baseId, string materialId, int personalId)
    {
      return Observable.Select<guardian_t, PlayerGuardianInfo>(ObservableJRpc.GuardianReincarnation(baseId, materialId, personalId), (Func<guardian_t, PlayerGuardianInfo>) (g => Enumerable.FirstOrDefault<PlayerGuardianInfo>((IEnumerable<PlayerGuardianInfo>) DATAPOOL.ROOT.HaveGuardians(), (Func<PlayerGuardianInfo, bool>) (p => p.uniqueId.Equals(g.UniqueId())))));
    }

    /// <summary>
    /// Sends the base id, material id and personal id to guardian/reincarnation. Guardian and gear
    /// changes are merged before guardian_delete removes the listed guardians. The first changed
    /// guardian is emitted for GuardianRebornScreen to look up.
    /// </summary>
    private static IObservable<guardian_t> GuardianReincarnation(string baseId, string material, int personalId)
    {
      List<object> objectList = new List<object>();
      objectList.Add((object) baseId);
      objectList.Add((object) material);
      objectList.Add((object) personalId);
      return Observable.Select<DATAPOOL, guardian_t>(ObservableJsonrpcClient.RequestApp("guardian/reincarnation", objectList.ToArray(), (Action) null, (System.Action) null, true), (Func<DATAPOOL, guardian_t>) (dp => {
        ObservableJRpc.guardian_change(dp.guardian_change);
        ObservableJRpc.gear_change(dp.gear_change);
        ObservableJRpc.guardian_delete(dp.guardian_delete);
        return Enumerable.FirstOrDefault<guardian_t>((IEnumerable<guardian_t>) dp.guardian_change);
      }));
    }

    /// <summary>
    /// Sends guardian/personal and merges the change. It emits the cached PlayerGuardianInfo whose
    /// uniqueId matches the first changed guardian, or null if none does.
    /// </summary>
    public static IObservable<PlayerGuardianInfo> GuardianPersonal(string unique_id, int personal_id)
    {
      object[] objArray = new object[2]{ (object) unique_id, (object) personal_id };
      return Observable.Select<DATAPOOL, PlayerGuardianInfo>(ObservableJsonrpcClient.RequestApp("guardian/personal", objArray, (Action) null, (System.Action) null, true), (Func<DATAPOOL, PlayerGuardianInfo>) (dp => {
        ObservableJRpc.guardian_change(dp.guardian_change);
        return Enumerable.FirstOrDefault<PlayerGuardianInfo>((IEnumerable<PlayerGuardianInfo>) DATAPOOL.ROOT.HaveGuardians(), (Func<PlayerGuardianInfo, bool>) (g => g.uniqueId == dp.guardian_change[0].UniqueId()));
      }));
    }

    /// <summary>
    /// Sends guardian/upgrade and merges the guardian and guardian-item changes. It emits the
    /// updated PlayerGuardianInfo, matched on the first changed guardian's unique_id.
    /// </summary>
    public static IObservable<PlayerGuardianInfo> GuardianUpgrade(string unique_id)
    {
      object[] objArray = new object[1]{ (object) unique_id };
      return Observable.Select<DATAPOOL, PlayerGuardianInfo>(ObservableJsonrpcClient.RequestApp("guardian/upgrade", objArray, (Action) null, (System.Action) null, true), (Func<DATAPOOL, PlayerGuardianInfo>) (dp => {
        ObservableJRpc.guardian_change(dp.guardian_change);
        ObservableJRpc.item_guardian_change(dp.item_guardian_change);
        return Enumerable.FirstOrDefault<PlayerGuardianInfo>((IEnumerable<PlayerGuardianInfo>) DATAPOOL.ROOT.HaveGuardians(), (Func<PlayerGuardianInfo, bool>) (p => p.uniqueId.Equals(dp.guardian_change[0].unique_id)));
      }));
    }

    /// <summary>
    /// Builds the guardian/setformation4 arguments: element 0 is a deck index, then every formation
    /// slot in order, four per deck. Slot c (1 to 4) of deck d therefore sits at d*4+c. The four
    /// slots of deckIndex are blanked; for deckIndex 1 that is elements 5 to 8. UserData.formation
    /// must hold at least (deckIndex+1)*4 entries, or the index assignment throws.
    /// </summary>
    public static IObservable<Unit> GuardianClearFormation(int deckIndex)
    {
      List<object> objectList = new List<object>();
      // The leading index is UserData.deckIndex minus one. The deckIndex parameter only selects
      // which deck's slots are blanked.
      objectList.Add((object) (UserData.deckIndex - 1));
      foreach (string str in UserData.formation)
        objectList.Add((object) str);
      for (int index = 1; index <= 4; ++index)
        objectList[deckIndex * 4 + index] = (object) string.Empty;
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("guardian/setformation4", objectList.ToArray(), (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => {
        DATAPOOL.ROOT.userdata = dp.userdata;
      }));
    }

    /// <summary>
    /// Sends the cached formation unchanged with useDeckIndex as the leading index, then replaces
    /// userdata from the reply.
    /// </summary>
    public static IObservable<Unit> GuardianSetformation(int useDeckIndex)
    {
      List<object> objectList = new List<object>();
      objectList.Add((object) useDeckIndex);
      foreach (string str in UserData.formation)
        objectList.Add((object) str);
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("guardian/setformation4", objectList.ToArray(), (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => {
        DATAPOOL.ROOT.userdata = dp.userdata;
      }));
    }

    /// <summary>
    /// Places unique in column deckColumn (1 to 4) of deck deckIndex, using the layout described
    /// for GuardianClearFormation. If unique already sits elsewhere in that deck, the column's
    /// previous occupant moves to its old slot: deck [a,b,c,d] with column 1 set to c becomes
    /// [c,b,a,d]. A match in another deck is left where it is.
    /// </summary>
    public static IObservable<Unit> GuardianSetformation(int currentparty, int deckIndex, int deckColumn, string unique)
    {
      List<object> objectList = new List<object>();
      objectList.Add((object) currentparty);
      // num1 is the column where unique was found in the target deck (-1 if absent). num2 walks
      // columns 1 to 4 and num3 counts decks, wrapping every four entries.
      int num1 = -1;
      int num2 = 1;
      string str1 = string.Empty;
      int num3 = 0;
      foreach (string str2 in UserData.formation)
      {
        if (str2 == unique && deckIndex == num3)
          num1 = num2;
        objectList.Add((object) str2);
        ++num2;
        if (num2 > 4)
        {
          ++num3;
          num2 = 1;
        }
      }
      if (num1 != -1)
      {
        str1 = objectList[deckIndex * 4 + deckColumn].ToString();
        objectList[deckIndex * 4 + num1] = (object) str1;
      }
      // During the tutorial, the target column's current occupant is also copied into column 4 of
      // the deck. This happens after any swap above and before unique is written.
      if (SingletonBase<TutorialController>.Instance.isTutorial()) {
        str1 = objectList[deckIndex * 4 + deckColumn].ToString();
        objectList[deckIndex * 4 + 4] = (object) str1;
      }
      objectList[deckIndex * 4 + deckColumn] = (object) unique;
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("guardian/setformation4", objectList.ToArray(), (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => {
        DATAPOOL.ROOT.userdata = dp.userdata;
      }));
    }

    /// <summary>
    /// Renames a guardian through guardian/setname, merges the change and emits the first changed
    /// guardian.
    /// </summary>
    public static IObservable<guardian_t> SetName(string g_unique_id, string new_name)
    {
      object[] objArray = new object[2]{ (object) g_unique_id, (object) new_name };
      return Observable.Select<DATAPOOL, guardian_t>(ObservableJsonrpcClient.RequestApp("guardian/setname", objArray, (Action) null, (System.Action) null, true), (Func<DATAPOOL, guardian_t>) (dp => {
        ObservableJRpc.guardian_change(dp.guardian_change);
        return Enumerable.FirstOrDefault<guardian_t>((IEnumerable<guardian_t>) dp.guardian_change);
      }));
    }

    /// <summary>
    /// Sells guardians: stone and gear changes are merged and the sold ids are deleted from both
    /// guardian lists. The emitted tuple pairs exchange.item_stone_add with the deleted ids.
    /// uniqueIds goes through as object[] by array covariance. guardian_delete has no null check,
    /// so the reply must list the deleted ids.
    /// </summary>
    public static IObservable<Tuple<item_stone_t[], string[]>> GuardianSale(string[] uniqueIds)
    {
      return Observable.Select<DATAPOOL, Tuple<item_stone_t[], string[]>>(ObservableJsonrpcClient.RequestApp("guardian/sale", uniqueIds, (Action) null, (System.Action) null, true), (Func<DATAPOOL, Tuple<item_stone_t[],string[]>>) (dp => {
        ObservableJRpc.item_stone_change(dp.item_stone_change);
        ObservableJRpc.gear_change(dp.gear_change);
        ObservableJRpc.guardian_delete(dp.guardian_delete);
        return Tuple.Create<item_stone_t[], string[]>(dp.exchange.item_stone_add, dp.guardian_delete);
      }));
    }

    /// <summary>
    /// Sends a guardianId to guardian/realization and merges the guardian and guardian-item
    /// changes. It emits the cached PlayerGuardianInfo for the first changed guardian.
    /// </summary>
    public static IObservable<PlayerGuardianInfo> GuardianRealization(int guardianId)
    {
      object[] objArray = new object[1]{ (object) guardianId };
      return Observable.Select<DATAPOOL, PlayerGuardianInfo>(ObservableJsonrpcClient.RequestApp("guardian/realization", objArray, (Action) null, (System.Action) null, true), (Func<DATAPOOL, PlayerGuardianInfo>) (dp => {
        ObservableJRpc.guardian_change(dp.guardian_change);
        ObservableJRpc.item_guardian_change(dp.item_guardian_change);
        return Enumerable.FirstOrDefault<PlayerGuardianInfo>((IEnumerable<PlayerGuardianInfo>) DATAPOOL.ROOT.HaveGuardians(), (Func<PlayerGuardianInfo, bool>) (pg => pg.uniqueId.Equals(dp.guardian_change[0].UniqueId())));
      }));
    }

    /// <summary>
    /// Caches and emits the reply's dictionary.
    /// </summary>
    [Obsolete("GuardianDictionaryRewardで全部置き換えます")]
    public static IObservable<dictionary_t> GuardianDictionary()
    {
      return Observable.Select<DATAPOOL, dictionary_t>(ObservableJsonrpcClient.RequestApp("guardian/dictionary", (object[]) null, (System.Action) null, (System.Action) null, true), (Func<DATAPOOL, dictionary_t>) (dp =>
      {
        DATAPOOL.ROOT.dictionary = dp.dictionary;
        return dp.dictionary;
      }));
    }

    /// <summary>
    /// Calls guardian/dictionaryrewardall and replaces book_reward_complete, dictionary and
    /// userdata from the reply.
    /// </summary>
    public static IObservable<Unit> GuardianDictionaryReward()
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("guardian/dictionaryrewardall", (object[]) null, (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp =>
      {
        DATAPOOL.ROOT.book_reward_complete = dp.book_reward_complete;
        DATAPOOL.ROOT.dictionary = dp.dictionary;
        DATAPOOL.ROOT.userdata = dp.userdata;
      }));
    }

    /// <summary>
    /// With isForcePull the request carries the single argument 1; otherwise it sends an empty
    /// array. The reply's helper list replaces the cache.
    /// </summary>
    public static IObservable<DATAPOOL> GetHelperList(bool isForcePull = false)
    {
      return Observable.Do<DATAPOOL>(ObservableJsonrpcClient.RequestApp("helper/enumerate", !isForcePull ? new object[0] : new object[1]{ (object) 1 }, (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => {
        DATAPOOL.ROOT.helper = dp.helper;
      }));
    }

    /// <summary>
    /// Fetches gacha/backlog with a null argument array and caches gacha_backlog.
    /// </summary>
    public static IObservable<DATAPOOL> GetDischargeHistory()
    {
      object[] objArray = new object[0];
      return Observable.Do<DATAPOOL>(ObservableJsonrpcClient.RequestApp("gacha/backlog", (object[]) null, (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => {
        DATAPOOL.ROOT.gacha_backlog = dp.gacha_backlog;
      }));
    }

    /// <summary>
    /// Calls gacha/lottery with RequestApp's last argument false, where most calls pass true.
    /// Errors are rethrown as a plain Exception carrying only the message. On success gacha_lottery
    /// and userdata are replaced, and item_ticket only when the reply has it.
    /// </summary>
    public static IObservable<DATAPOOL> GetDischarge(int gacha_title_id)
    {
      return Observable.Do<DATAPOOL>(Observable.Catch<DATAPOOL, Exception>(ObservableJsonrpcClient.RequestApp("gacha/lottery", new object[1]{ (object) gacha_title_id }, (System.Action) null, (System.Action) null, false), (Func<Exception, IObservable<DATAPOOL>>) (ex => Observable.Throw<DATAPOOL>(new Exception(ex.Message)))), (Action<DATAPOOL>) (dp =>
      {
        DATAPOOL.ROOT.gacha_lottery = dp.gacha_lottery;
        DATAPOOL.ROOT.userdata = dp.userdata;
        if (dp.item_ticket == null)
          return;
        DATAPOOL.ROOT.item_ticket = dp.item_ticket;
      }));
    }

    /// <summary>
    /// Emits allow_today_gacha from gacha/allowtoday without caching anything.
    /// </summary>
    public static IObservable<int> DailyGachaTheck()
    {
      return Observable.Select<DATAPOOL, int>(ObservableJsonrpcClient.RequestApp("gacha/allowtoday", (object[]) null, (System.Action) null, (System.Action) null, true), (Func<DATAPOOL, int>) (dp => dp.allow_today_gacha));
    }

    /// <summary>
    /// Uses the same info/detail endpoint and cache field as GetInfoDetailData, but passes the
    /// reply on instead of emitting Unit.
    /// </summary>
    public static IObservable<DATAPOOL> GachaInfo(int infoId)
    {
      return Observable.Do<DATAPOOL>(ObservableJsonrpcClient.RequestApp("info/detail", new object[1]{ (object) infoId }, (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => {
        DATAPOOL.ROOT.information_detail_get = dp.information_detail_get;
      }));
    }

    /// <summary>
    /// Sends the two ids to guardian/peek and wraps the first guardian of the reply in a new
    /// PlayerGuardianInfo. The cache is not touched.
    /// </summary>
    public static IObservable<PlayerGuardianInfo> GuardianPeek(string uid, string g_uuid)
    {
      return Observable.Select<DATAPOOL, PlayerGuardianInfo>(ObservableJsonrpcClient.RequestApp("guardian/peek", new object[2]{ (object) uid, (object) g_uuid }, (System.Action) null, (System.Action) null, true), (Func<DATAPOOL, PlayerGuardianInfo>) (dp => new PlayerGuardianInfo((IGuardian_t) Enumerable.FirstOrDefault<guardian_t>((IEnumerable<guardian_t>) dp.guardian))));
    }

    /// <summary>
    /// Upserts changed guardians into both caches. Each entry replaces any guardian with the same
    /// unique_id in DATAPOOL.ROOT.guardian. In haveGuardians the existing wrapper is updated
    /// through UpdateGuardianT, or a new one is added. The guardian list is then re-sorted by
    /// guardian_id; OrderBy is stable, so re-added entries sit after others with the same
    /// guardian_id. haveGuardians keeps its order, and a null array does nothing.
    /// </summary>
    private static void guardian_change(guardian_t[] guardian_change)
    {
      if (guardian_change == null)
        return;
      foreach (guardian_t g in guardian_change) {
        DATAPOOL.ROOT.guardian.RemoveAll(t => t.unique_id.Equals(g.unique_id));
        DATAPOOL.ROOT.guardian.Add(g);
        PlayerGuardianInfo c = DATAPOOL.ROOT.haveGuardians.Find(pg => pg.uniqueId == g.unique_id);
        if (c != null) {
          c.UpdateGuardianT(g);
        } else {
          DATAPOOL.ROOT.haveGuardians.Add(new PlayerGuardianInfo(g));
        }
      }
      DATAPOOL.ROOT.guardian = Enumerable.ToList<guardian_t>(Enumerable.OrderBy<guardian_t, int>((IEnumerable<guardian_t>) DATAPOOL.ROOT.guardian, (Func<guardian_t, int>) (g => g.guardian_id)));
    }

    /// <summary>
    /// Removes each unique id from DATAPOOL.ROOT.guardian, then removes all matching wrappers from
    /// haveGuardians in one pass. A null array throws in the foreach.
    /// </summary>
    private static void guardian_delete(string[] guardian_delete)
    {
      foreach (string unique_id in guardian_delete)
        DATAPOOL.ROOT.guardian.RemoveAll(t => t.unique_id.Equals(unique_id));
      DATAPOOL.ROOT.haveGuardians.RemoveAll(g => guardian_delete.Contains(g.uniqueId));
    }

    /// <summary>
    /// Upserts stones by id and re-sorts the cache by id; a null array does nothing. The
    /// guardian-item, gear-item and ticket helpers follow the same pattern.
    /// </summary>
    private static void item_stone_change(item_stone_t[] item_stone_change)
    {
      if (item_stone_change == null)
        return;
      foreach (item_stone_t stone in item_stone_change)
      {
        DATAPOOL.ROOT.item_stone.RemoveAll((Predicate<item_stone_t>) (s => s.id == stone.id));
        DATAPOOL.ROOT.item_stone.Add(stone);
      }
      DATAPOOL.ROOT.item_stone = Enumerable.ToList<item_stone_t>(Enumerable.OrderBy<item_stone_t, int>((IEnumerable<item_stone_t>) DATAPOOL.ROOT.item_stone, (Func<item_stone_t, int>) (g => g.id)));
    }

    /// <summary>
    /// Same upsert and sort by id, applied to guardian items.
    /// </summary>
    private static void item_guardian_change(item_guardian_t[] item_guardian_change)
    {
      if (item_guardian_change == null)
        return;
      foreach (item_guardian_t guardian in item_guardian_change)
      {
        DATAPOOL.ROOT.item_guardian.RemoveAll((Predicate<item_guardian_t>) (s => s.id == guardian.id));
        DATAPOOL.ROOT.item_guardian.Add(guardian);
      }
      DATAPOOL.ROOT.item_guardian = Enumerable.ToList<item_guardian_t>(Enumerable.OrderBy<item_guardian_t, int>((IEnumerable<item_guardian_t>) DATAPOOL.ROOT.item_guardian, (Func<item_guardian_t, int>) (g => g.id)));
    }

    /// <summary>
    /// Loads the full gear list and userdata, replacing the cache that gear_change and gear_delete
    /// later patch.
    /// </summary>
    public static IObservable<Unit> GetGearList()
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("gear/enumerate", (object[]) null, (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp =>
      {
        DATAPOOL.ROOT.gear = dp.gear;
        DATAPOOL.ROOT.userdata = dp.userdata;
      }));
    }

    /// <summary>
    /// Sends 1 or 0 to gear/lockflg, merges the change, and emits the first changed gear.
    /// </summary>
    public static IObservable<gear_t> GearLockFlg(string gear_uid, bool lockflg)
    {
      object[] objArray = new object[2]{ (object) gear_uid, (object)(!lockflg ? 0 : 1) };
      return Observable.Select<DATAPOOL, gear_t>(ObservableJsonrpcClient.RequestApp("gear/lockflg", objArray, (Action) null, (System.Action) null, true), (Func<DATAPOOL, gear_t>) (dp => {
        ObservableJRpc.gear_change(dp.gear_change);
        return Enumerable.FirstOrDefault<gear_t>((IEnumerable<gear_t>) dp.gear_change);
      }));
    }

    /// <summary>
    /// Upserts gear by unique_id and re-sorts the list by gear_id; a null array does nothing.
    /// </summary>
    private static void gear_change(gear_t[] gear_change)
    {
      if (gear_change == null)
        return;
      foreach (gear_t g in gear_change)
      {
        DATAPOOL.ROOT.gear.RemoveAll((Predicate<gear_t>) (t => t.unique_id.Equals(g.unique_id)));
        DATAPOOL.ROOT.gear.Add(g);
      }
      DATAPOOL.ROOT.gear = Enumerable.ToList<gear_t>(Enumerable.OrderBy<gear_t, int>((IEnumerable<gear_t>) DATAPOOL.ROOT.gear, (Func<gear_t, int>) (g => g.gear_id)));
    }

    /// <summary>
    /// Removes gear by unique id. Unlike gear_change it has no null check, so the replies handled
    /// by its callers must carry gear_delete.
    /// </summary>
    private static void gear_delete(string[] gear_delete)
    {
      foreach (string unique_id in gear_delete)
        DATAPOOL.ROOT.gear.RemoveAll((Predicate<gear_t>) (t => t.unique_id.Equals(unique_id)));
    }

    /// <summary>
    /// Mirrors GuardianSale for gear. Stones are merged and the sold gear removed, and the emitted
    /// tuple holds the added stones and the deleted gear ids.
    /// </summary>
    public static IObservable<Tuple<item_stone_t[], string[]>> GearSale(string[] uniqueIds)
    {
      return Observable.Select<DATAPOOL, Tuple<item_stone_t[], string[]>>(ObservableJsonrpcClient.RequestApp("gear/sale", uniqueIds, (Action) null, (System.Action) null, true), (Func<DATAPOOL, Tuple<item_stone_t[], string[]>>) (dp =>
      {
        ObservableJRpc.item_stone_change(dp.item_stone_change);
        ObservableJRpc.gear_delete(dp.gear_delete);
        return Tuple.Create<item_stone_t[], string[]>(dp.exchange.item_stone_add, dp.gear_delete);
      }));
    }

    /// <summary>
    /// Equips gear on a guardian through guardian/setgear and merges the gear and guardian changes
    /// the reply reports.
    /// </summary>
    public static IObservable<Unit> GearEquip(string gd_uid, string gear_uid)
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("guardian/setgear", new object[2]{ (object) gd_uid, (object) gear_uid }, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => {
        ObservableJRpc.gear_change(dp.gear_change);
        ObservableJRpc.guardian_change(dp.guardian_change);
      }));
    }

    /// <summary>
    /// Sends the guardian id and body_region to guardian/withoutgear and merges the same two change
    /// lists.
    /// </summary>
    public static IObservable<Unit> GearRemove(string gd_uid, int body_region)
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("guardian/withoutgear", new object[2]{ (object) gd_uid, (object) body_region }, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => {
        ObservableJRpc.gear_change(dp.gear_change);
        ObservableJRpc.guardian_change(dp.guardian_change);
      }));
    }

    /// <summary>
    /// Sends the base and material gear, each with an index, to gear/implant. Gear changes are
    /// merged before the consumed gear is deleted, then guardian changes are merged, and the first
    /// changed gear is emitted.
    /// </summary>
    public static IObservable<gear_t> GearImplant(string base_uid, int base_index, string material_uid, int material_index)
    {
      object[] objArray = new object[4]{ (object) base_uid, (object) base_index, (object) material_uid, (object) material_index };
      return Observable.Select<DATAPOOL, gear_t>(ObservableJsonrpcClient.RequestApp("gear/implant", objArray, (Action) null, (System.Action) null, true), (Func<DATAPOOL, gear_t>) (dp =>
      {
        ObservableJRpc.gear_change(dp.gear_change);
        ObservableJRpc.gear_delete(dp.gear_delete);
        ObservableJRpc.guardian_change(dp.guardian_change);
        return Enumerable.FirstOrDefault<gear_t>((IEnumerable<gear_t>) dp.gear_change);
      }));
    }

    /// <summary>
    /// Fetches the present box list with no arguments and replaces presentbox_enum.
    /// </summary>
    public static IObservable<Unit> GetPresentList()
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("present/enumerate", (object[]) null, (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => DATAPOOL.ROOT.presentbox_enum = dp.presentbox_enum));
    }

    /// <summary>
    /// Fetches info/enumerate with the argument 0 and replaces information_get.
    /// </summary>
    public static IObservable<Unit> GetInfoData()
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("info/enumerate", new object[1]{ (object) 0 }, (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => DATAPOOL.ROOT.information_get = dp.information_get));
    }

    /// <summary>
    /// Fetches one information entry by ID and stores information_detail_get.
    /// </summary>
    public static IObservable<Unit> GetInfoDetailData(int ID)
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("info/detail", new object[1]{ (object) ID }, (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => DATAPOOL.ROOT.information_detail_get = dp.information_detail_get));
    }

    /// <summary>
    /// Calls session/login with no session id, unlike Login, and keeps the friend-point and
    /// friend-request notices and the login bonuses (its callers read them from the pool), returning
    /// the login bonuses.
    /// </summary>
    public static IObservable<loginbonus_get_t[]> GetLoginData()
    {
      return Observable.Select<DATAPOOL, loginbonus_get_t[]>(ObservableJsonrpcClient.RequestApp("session/login", (object[]) null, (System.Action) null, (System.Action) null, true), (Func<DATAPOOL, loginbonus_get_t[]>) (dp =>
      {
        DATAPOOL.ROOT.helper_friendpoint_get = dp.helper_friendpoint_get;
        DATAPOOL.ROOT.notice_friend_request = dp.notice_friend_request;
        DATAPOOL.ROOT.loginbonus_get = dp.loginbonus_get;
        return dp.loginbonus_get;
      }));
    }

    /// <summary>
    /// Emits loginbonus_get from home/loginbonusprog without storing it, unlike GetLoginData.
    /// </summary>
    public static IObservable<loginbonus_get_t[]> GetLoginCheckData()
    {
      return Observable.Select<DATAPOOL, loginbonus_get_t[]>(ObservableJsonrpcClient.RequestApp("home/loginbonusprog", (object[]) null, (System.Action) null, (System.Action) null, true), (Func<DATAPOOL, loginbonus_get_t[]>) (dp => dp.loginbonus_get));
    }

    /// <summary>
    /// Opens one present box through present/extract. The box list and open result are replaced,
    /// and userdata only when present. A reply with both successes and failures counts as SUCCESS,
    /// because success is checked first. presentbox_open and its three arrays must be non-null.
    /// </summary>
    public static IObservable<ObservableJRpc.PRESENT_RESULLT> GetPresent(string boxID)
    {
      return Observable.Select<DATAPOOL, ObservableJRpc.PRESENT_RESULLT>(ObservableJsonrpcClient.RequestApp("present/extract", new object[1]{ (object) boxID }, (System.Action) null, (System.Action) null, true), (Func<DATAPOOL, ObservableJRpc.PRESENT_RESULLT>) (dp =>
      {
        DATAPOOL.ROOT.presentbox_enum = dp.presentbox_enum;
        DATAPOOL.ROOT.presentbox_open = dp.presentbox_open;
        if (dp.userdata != null)
          DATAPOOL.ROOT.userdata = dp.userdata;
        if (DATAPOOL.ROOT.presentbox_open.success.Length != 0)
          return ObservableJRpc.PRESENT_RESULLT.SUCCESS;
        if (DATAPOOL.ROOT.presentbox_open.fail_capacity.Length != 0)
          return ObservableJRpc.PRESENT_RESULLT.F_CAPACITY;
        return DATAPOOL.ROOT.presentbox_open.fail_expire.Length != 0 ? ObservableJRpc.PRESENT_RESULLT.F_EXPIRE : ObservableJRpc.PRESENT_RESULLT.F_OTHER;
      }));
    }

    /// <summary>
    /// Same request, caching and classification as GetPresent.
    /// </summary>
    public static IObservable<ObservableJRpc.PRESENT_RESULLT> GetPresentAll(string boxID)
    {
      return Observable.Select<DATAPOOL, ObservableJRpc.PRESENT_RESULLT>(ObservableJsonrpcClient.RequestApp("present/extract", new object[1]{ (object) boxID }, (System.Action) null, (System.Action) null, true), (Func<DATAPOOL, ObservableJRpc.PRESENT_RESULLT>) (dp =>
      {
        DATAPOOL.ROOT.presentbox_enum = dp.presentbox_enum;
        DATAPOOL.ROOT.presentbox_open = dp.presentbox_open;
        if (dp.userdata != null)
          DATAPOOL.ROOT.userdata = dp.userdata;
        if (DATAPOOL.ROOT.presentbox_open.success.Length != 0)
          return ObservableJRpc.PRESENT_RESULLT.SUCCESS;
        if (DATAPOOL.ROOT.presentbox_open.fail_capacity.Length != 0)
          return ObservableJRpc.PRESENT_RESULLT.F_CAPACITY;
        return DATAPOOL.ROOT.presentbox_open.fail_expire.Length != 0 ? ObservableJRpc.PRESENT_RESULLT.F_EXPIRE : ObservableJRpc.PRESENT_RESULLT.F_OTHER;
      }));
    }

    /// <summary>
    /// Sends present/open for one box and replaces presentbox_enum.
    /// </summary>
    public static IObservable<Unit> OpenPresent(string boxID)
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("present/open", new object[1]{ (object) boxID }, (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => DATAPOOL.ROOT.presentbox_enum = dp.presentbox_enum));
    }

    /// <summary>
    /// Overload of GetPresentList that passes the box ids as positional arguments.
    /// </summary>
    public static IObservable<Unit> GetPresentList(string[] boxIDs)
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("present/enumerate", boxIDs, (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => DATAPOOL.ROOT.presentbox_enum = dp.presentbox_enum));
    }

    /// <summary>
    /// Replaces the cached trophy list.
    /// </summary>
    public static IObservable<Unit> GetTrophyList()
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("trophy/enumerate", (object[]) null, (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => DATAPOOL.ROOT.trophy = dp.trophy));
    }

    /// <summary>
    /// Replaces the full map list that map_change later patches.
    /// </summary>
    public static IObservable<Unit> MapClearInfoRequest()
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("map/enumerate", (object[]) null, (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => DATAPOOL.ROOT.map = dp.map));
    }

    /// <summary>
    /// Calls map/singlecontinue and replaces userdata.
    /// </summary>
    public static IObservable<Unit> StageContinue()
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("map/singlecontinue", (object[]) null, (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => DATAPOOL.ROOT.userdata = dp.userdata));
    }

    /// <summary>
    /// Calls map/stageretire with no arguments and clears saved resume data by saving two empty
    /// strings.
    /// </summary>
    public static IObservable<Unit> StageRetire(int stageId = 0, string roomId = null)
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("map/stageretire", (object[]) null, (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => BattleResumeData.SaveBattleData(string.Empty, string.Empty)));
    }

    /// <summary>
    /// Fetches map/singleresume and stores battle_resume.
    /// </summary>
    public static IObservable<Unit> SingleResume()
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("map/singleresume", (object[]) null, (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => DATAPOOL.ROOT.battle_resume = dp.battle_resume));
    }

    /// <summary>
    /// Calls map/stagerestart and turns each reply into Unit without caching anything.
    /// </summary>
    public static IObservable<Unit> SingleRestart()
    {
      return Observable.AsUnitObservable<DATAPOOL>(ObservableJsonrpcClient.RequestApp("map/stagerestart", (object[]) null, (System.Action) null, (System.Action) null, true));
    }

    /// <summary>
    /// Reports a finished stage. Saved resume data is cleared first, then stone, ticket, map and
    /// gear changes are merged. Result fields are stored next, quest changes are applied, and
    /// finally guardian changes are merged.
    /// </summary>
    public static IObservable<Unit> StageFinishRequest(int stageId, string roomId, jalraren.battle.v20150427.ResultInfo resultInfo)
    {
      // For roomId "single" the second argument is the result's rewardgetcode instead of the room
      // id; TestStageStart returns exactly that room id.
      object[] objArray = new object[2]{ (object) stageId, roomId == "single" ? (object) resultInfo.rewardgetcode : (object) roomId };
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("map/stagefinish", objArray, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp =>
      {
        BattleResumeData.SaveBattleData(string.Empty, string.Empty);
        ObservableJRpc.item_stone_change(dp.item_stone_change);
        ObservableJRpc.item_ticket_change(dp.item_ticket_change);
        ObservableJRpc.map_change(dp.map_change);
        ObservableJRpc.gear_change(dp.gear_change);
        DATAPOOL.ROOT.stage_result = dp.stage_result;
        DATAPOOL.ROOT.quest_otukai_progress = dp.quest_otukai_progress;
        // battlefinish is assigned before its questChange, roomId and stageId are set, so those
        // fields are written onto the reply object now held in the cache.
        DATAPOOL.ROOT.battlefinish = dp.battlefinish;
        DATAPOOL.ROOT.battlefinish.questChange = DATAPOOL.ROOT.questReceives.Change(dp.quest_receive_change);
        DATAPOOL.ROOT.battlefinish.roomId = roomId;
        DATAPOOL.ROOT.battlefinish.stageId = stageId;
        // userdata_changes is read from the reply's battlefinish, not from the top level of the
        // reply.
        DATAPOOL.ROOT.userdata_changes = dp.battlefinish.userdata_changes;
        ObservableJRpc.guardian_change(dp.guardian_change);
        // When maps changed, the stage's static Stagelist row supplies map_id and area_id. If the
        // reply contains that map and area, the area's tid_new is kept in
        // TemporarilySaved.newOpenTileID; otherwise the previous value stays.
        if (!dp.map_change.NullOrEmpty()) {
          Datapool.Staticdata.Stagelist sd = DatapoolFinderEx.findById<Stagelist, int>(DATAPOOL.ROOT.Stagelist, stageId);
          map_t map = Enumerable.FirstOrDefault<map_t>((IEnumerable<map_t>) dp.map_change, (Func<map_t, bool>) (m => m.map_id == sd.map_id));
          if (map != null) {
            area_t area = Enumerable.FirstOrDefault<area_t>((IEnumerable<area_t>) map.area, (Func<area_t, bool>) (a => a.id == sd.area_id));
            if (area != null)
              TemporarilySaved.newOpenTileID = area.tid_new;
          }
        }
      }));
    }

    /// <summary>
    /// Finishes a scenario through quest/advfinish. Unlike GetTreasureItem, the item change arrays
    /// are stored as given rather than merged into the item lists; only map changes are merged.
    /// Quest changes are applied before deletions, and questClearInfo is replaced only when
    /// quest_clear is present.
    /// </summary>
    public static IObservable<DATAPOOL> ScenarioEnd(int scenarioId, int questId = 0)
    {
      return Observable.Do<DATAPOOL>(ObservableJsonrpcClient.RequestApp("quest/advfinish", new object[2]{ (object) scenarioId, (object) questId }, (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => {
        ObservableJRpc.map_change(dp.map_change);
        DATAPOOL.ROOT.item_func_change = dp.item_func_change;
        DATAPOOL.ROOT.item_gear_change = dp.item_gear_change;
        DATAPOOL.ROOT.item_guardian_change = dp.item_guardian_change;
        DATAPOOL.ROOT.item_stone_change = dp.item_stone_change;
        DATAPOOL.ROOT.item_ticket_change = dp.item_ticket_change;
        DATAPOOL.ROOT.questReceives.Change(dp.quest_receive_change);
        DATAPOOL.ROOT.questReceives.Remove(dp.quest_receive_delete);
        DATAPOOL.ROOT.reward = dp.reward;
        DATAPOOL.ROOT.userdata_changes = dp.userdata_changes;
        if (dp.quest_clear == null)
          return;
        DATAPOOL.ROOT.questClearInfo = new QuestClearedInfo(dp.quest_clear);
      }));
    }

    /// <summary>
    /// Opens a treasure: the four item categories and the maps are merged through the upsert
    /// helpers, and reward is replaced.
    /// </summary>
    public static IObservable<DATAPOOL> GetTreasureItem(int treasureId)
    {
      object[] objArray = new object[1]{ (object) treasureId };
      return Observable.Do<DATAPOOL>(ObservableJsonrpcClient.RequestApp("map/treasurestart", objArray, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp =>
      {
        ObservableJRpc.item_ticket_change(dp.item_ticket_change);
        ObservableJRpc.item_gear_change(dp.item_gear_change);
        ObservableJRpc.item_stone_change(dp.item_stone_change);
        ObservableJRpc.item_guardian_change(dp.item_guardian_change);
        ObservableJRpc.map_change(dp.map_change);
        DATAPOOL.ROOT.reward = dp.reward;
        // Only ap is copied here; the JSON-RPC client has already kept the reply's whole userdata.
        DATAPOOL.ROOT.userdata.ap = dp.userdata.ap;
      }));
    }

    /// <summary>
    /// Starts a stage with a helper uid and stores battleinit and userdata. It also writes
    /// battleinit as JSON to stagestart_battleinit.json through CodexUtil.
    /// </summary>
    public static IObservable<Unit> StageStart(int stageId, string helperUID)
    {
      object[] objArray = new object[2]{ (object) stageId, (object) helperUID };
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("map/stagestart", objArray, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp =>
      {
        DATAPOOL.ROOT.battleinit = dp.battleinit;
        DATAPOOL.ROOT.userdata = dp.userdata;
        CodexUtil.WriteToFile("stagestart_battleinit.json", CodexUtil.DebugToJson((object) DATAPOOL.ROOT.battleinit));
      }));
    }

    /// <summary>
    /// Sends stageId followed by each helper uid to fakeroom/quickstart. It stores battleinit,
    /// leaves userdata alone, and writes the same JSON file as StageStart.
    /// </summary>
    public static IObservable<Unit> NPC_multi_start(int stageId, string[] helperUIDs)
    {
      List<object> objectList = new List<object>();
      objectList.Add((object) stageId);
      objectList.AddRange((IEnumerable<object>) helperUIDs);
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("fakeroom/quickstart", objectList.ToArray(), (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp =>
      {
        DATAPOOL.ROOT.battleinit = dp.battleinit;
        CodexUtil.WriteToFile("stagestart_battleinit.json", CodexUtil.DebugToJson((object) DATAPOOL.ROOT.battleinit));
      }));
    }

    /// <summary>
    /// Sends a map id to map/setviewmap and replaces userdata.
    /// </summary>
    public static IObservable<DATAPOOL> SetViewMap(string openMapId)
    {
      object[] objArray = new object[1]{ (object) openMapId };
      return Observable.Do<DATAPOOL>(ObservableJsonrpcClient.RequestApp("map/setviewmap", objArray, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => DATAPOOL.ROOT.userdata = dp.userdata));
    }

    /// <summary>
    /// Upserts gear items by id and re-sorts the list by id; a null array does nothing.
    /// </summary>
    private static void item_gear_change(item_gear_t[] itemGearChange)
    {
      if (itemGearChange == null)
        return;
      foreach (item_gear_t gear in itemGearChange)
      {
        DATAPOOL.ROOT.item_gear.RemoveAll((Predicate<item_gear_t>) (s => s.id == gear.id));
        DATAPOOL.ROOT.item_gear.Add(gear);
      }
      DATAPOOL.ROOT.item_gear = Enumerable.ToList<item_gear_t>(Enumerable.OrderBy<item_gear_t, int>((IEnumerable<item_gear_t>) DATAPOOL.ROOT.item_gear, (Func<item_gear_t, int>) (g => g.id)));
    }

    /// <summary>
    /// Upserts tickets by id and re-sorts the list by id; a null array does nothing.
    /// </summary>
    private static void item_ticket_change(item_ticket_t[] itemTicketChange)
    {
      if (itemTicketChange == null)
        return;
      foreach (item_ticket_t ticket in itemTicketChange)
      {
        DATAPOOL.ROOT.item_ticket.RemoveAll((Predicate<item_ticket_t>) (s => s.id == ticket.id));
        DATAPOOL.ROOT.item_ticket.Add(ticket);
      }
      DATAPOOL.ROOT.item_ticket = Enumerable.ToList<item_ticket_t>(Enumerable.OrderBy<item_ticket_t, int>((IEnumerable<item_ticket_t>) DATAPOOL.ROOT.item_ticket, (Func<item_ticket_t, int>) (g => g.id)));
    }

    /// <summary>
    /// Upserts maps by map_id and re-sorts by map_id. MapClearInfoRequest must have loaded the list
    /// first.
    /// </summary>
    private static void map_change(map_t[] mapChange)
    {
      if (mapChange == null)
        return;
      foreach (map_t map in mapChange)
      {
        DATAPOOL.ROOT.map.RemoveAll((Predicate<map_t>) (s => s.map_id == map.map_id));
        DATAPOOL.ROOT.map.Add(map);
      }
      DATAPOOL.ROOT.map = Enumerable.ToList<map_t>(Enumerable.OrderBy<map_t, int>((IEnumerable<map_t>) DATAPOOL.ROOT.map, (Func<map_t, int>) (g => g.map_id)));
    }

    /// <summary>
    /// Opens a route treasure, replaces userdata and reward, and merges stone, gear and map
    /// changes. It emits the rewards converted to CodexRewardData with no fourth value, so reward
    /// must be non-null.
    /// </summary>
    public static IObservable<CodexRewardData[]> OpenStageTreasure(int treasureId)
    {
      object[] objArray = new object[1]{ (object) treasureId };
      return Observable.Select<DATAPOOL, CodexRewardData[]>(ObservableJsonrpcClient.RequestApp("map/stageroutetreasure", objArray, (Action) null, (System.Action) null, true), (Func<DATAPOOL, CodexRewardData[]>) (dp =>
      {
        DATAPOOL.ROOT.userdata = dp.userdata;
        ObservableJRpc.item_stone_change(dp.item_stone_change);
        ObservableJRpc.gear_change(dp.gear_change);
        ObservableJRpc.map_change(dp.map_change);
        DATAPOOL.ROOT.reward = dp.reward;
        return Enumerable.ToArray<CodexRewardData>(Enumerable.Select<reward_t, CodexRewardData>((IEnumerable<reward_t>) dp.reward, (Func<reward_t, CodexRewardData>) (x => new CodexRewardData(x.id, x.type, x.num, new int?()))));
      }));
    }

    /// <summary>
    /// Calls map/stageroutenewfinish and merges its map changes.
    /// </summary>
    public static IObservable<Unit> StageRouteNewFinish()
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("map/stageroutenewfinish", (object[]) null, (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => ObservableJRpc.map_change(dp.map_change)));
    }

    /// <summary>
    /// Decides whether a cached ranking table should be reloaded. It sends the INFO form, four
    /// zeros, to ranking/trophy or ranking/event depending on IsTrophyRequest.
    /// </summary>
    public static IObservable<bool> IsNeedUpdateRankingTable(RANKING_REQUEST_TYPE type)
    {
      CodexUtil.DLog(PrimitiveTypeExtensions.Color(string.Format("IsNeedUpdateRankingTable [TYPE]{0}", (object) type), Color.white));
      object[] objArray = new object[4]{ (object) 0, (object) 0, (object) 0, (object) 0 };
      bool isTrophy = type.IsTrophyRequest();
      IObservable<DATAPOOL> observable = !isTrophy ? ObservableJsonrpcClient.RequestApp("ranking/event", objArray, (Action) null, (System.Action) null, true) : ObservableJsonrpcClient.RequestApp("ranking/trophy", objArray, (Action) null, (System.Action) null, true);
      return Observable.Select<DATAPOOL, bool>(observable, (Func<DATAPOOL, bool>) (dp =>
      {
        // For event types, a current_rid that differs from the cached one, or is 0, triggers a
        // reset. All ranking request times and both caches are cleared, the connection error
        // dialog opens with the rc_ranking_changed key, and the answer is false.
        if (type.IsEventRequest() && (DATAPOOL.ROOT.cacheEventRanking.info.current_rid != dp.ranking_event.info.current_rid || dp.ranking_event.info.current_rid == 0))
        {
          TemporarilySaved.RankingRequestCacheTime.Clear();
          DATAPOOL.ROOT.cacheEventRanking = (ranking_type_t) null;
          DATAPOOL.ROOT.cacheTrophyRanking = (ranking_type_t) null;
          GameObject errorObj = Resources.Load<GameObject>("Screen/Common/ConnectionErrorDialog");
          // StartAsCoroutine runs the dialog flow on its own; the returned observable does not
          // wait for it.
          Observable.StartAsCoroutine<Unit>(Observable.SelectMany<GameObject, Unit>(SingletonBase<ScreenManager>.Instance.ShowDialog(errorObj, (object) new ConnectionErrorDialogParams("rc_ranking_changed"), false), (Func<GameObject, IObservable<Unit>>) (error => error.GetComponent<ConnectionErrorDialog>().SetDialogObservable(null, null))), new CancellationToken());
          return false;
        }
        ranking_type_t cache = !isTrophy ? DATAPOOL.ROOT.cacheEventRanking : DATAPOOL.ROOT.cacheTrophyRanking;
        ranking_type_t table = !isTrophy ? dp.ranking_event : dp.ranking_trophy;
        // The comparison stamp is lasttime_stamp for last-time requests. Otherwise it is
        // addup_stamp_1 when current_table is nonzero and addup_stamp_0 when it is 0.
        long num = !type.IsLastTimeEventRequest() ? (long) (table.info.current_table != 0 ? table.info.addup_stamp_1 : table.info.addup_stamp_0) : (long) table.info.lasttime_stamp;
        long timeStamp;
        // && binds tighter than ||. A reload is needed when a stored request time is older than
        // the stamp (stored 100 against a stamp of 150 gives true) or when the cache does not hold
        // this type. With no stored time, only ConfirmIsCached decides.
        return TemporarilySaved.RankingRequestCacheTime.TryGetValue(type, out timeStamp) && timeStamp < num || !cache.ConfirmIsCached(type);
      }));
    }

    /// <summary>
    /// Fetches ranking tables into cacheTrophyRanking and cacheEventRanking through SetCacheTable.
    /// </summary>
    public static IObservable<Unit> GetRankingTable(RANKING_REQUEST_TYPE type)
    {
      // Near and top-50 types differ only in the second value (2 or 1). Last-time event types use
      // 2 as the first value where current types use 1, and INFO sends four zeros. Any other type,
      // ALL included, sends an empty array.
      object[] param;
      switch (type)
      {
        case RANKING_REQUEST_TYPE.TROPHY_NEAR:
          param = new object[4]{ (object) 1, (object) 2, (object) 50, (object) 50 };
          break;
        case RANKING_REQUEST_TYPE.TROPHY_TOP50:
          param = new object[4]{ (object) 1, (object) 1, (object) 50, (object) 50 };
          break;
        case RANKING_REQUEST_TYPE.EVENT_NEAR:
          param = new object[4]{ (object) 1, (object) 2, (object) 50, (object) 50 };
          break;
        case RANKING_REQUEST_TYPE.EVENT_TOP50:
          param = new object[4]{ (object) 1, (object) 1, (object) 50, (object) 50 };
          break;
        case RANKING_REQUEST_TYPE.LAST_TIME_EVENT_NEAR:
          param = new object[4]{ (object) 2, (object) 2, (object) 50, (object) 50 };
          break;
        case RANKING_REQUEST_TYPE.LAST_TIME_EVENT_TOP50:
          param = new object[4]{ (object) 2, (object) 1, (object) 50, (object) 50 };
          break;
        case RANKING_REQUEST_TYPE.INFO:
          param = new object[4]{ (object) 0, (object) 0, (object) 0, (object) 0 };
          break;
        default:
          param = new object[0];
          break;
      }
      // ALL and INFO request ranking/trophy first and then ranking/event with the same arguments,
      // storing each reply in its cache. Other types make one request, chosen by IsTrophyRequest.
      return type == RANKING_REQUEST_TYPE.ALL || type == RANKING_REQUEST_TYPE.INFO ? Observable.ForEachAsync<DATAPOOL>(Observable.SelectMany<Unit, DATAPOOL>(Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("ranking/trophy", param, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp =>
      {
        DATAPOOL.ROOT.cacheTrophyRanking = DATAPOOL.ROOT.cacheTrophyRanking.SetCacheTable(dp.ranking_trophy, type);
      })), (Func<Unit, IObservable<DATAPOOL>>) (_ => ObservableJsonrpcClient.RequestApp("ranking/event", param, (Action) null, (System.Action) null, true))), (Action<DATAPOOL>) (dp =>
      {
        DATAPOOL.ROOT.cacheEventRanking = DATAPOOL.ROOT.cacheEventRanking.SetCacheTable(dp.ranking_event, type);
      })) : (type.IsTrophyRequest() ? Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("ranking/trophy", param, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => DATAPOOL.ROOT.cacheTrophyRanking = DATAPOOL.ROOT.cacheTrophyRanking.SetCacheTable(dp.ranking_trophy, type))) : Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("ranking/event", param, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => DATAPOOL.ROOT.cacheEventRanking = DATAPOOL.ROOT.cacheEventRanking.SetCacheTable(dp.ranking_event, type))));
    }

    /// <summary>
    /// Requests only the event INFO table and stores it in cacheEventRanking.
    /// </summary>
    public static IObservable<Unit> GetRankingINFO()
    {
      object[] objArray = new object[4]{ (object) 0, (object) 0, (object) 0, (object) 0 };
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("ranking/event", objArray, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => DATAPOOL.ROOT.cacheEventRanking = DATAPOOL.ROOT.cacheEventRanking.SetCacheTable(dp.ranking_event, RANKING_REQUEST_TYPE.INFO)));
    }

    /// <summary>
    /// Fetches player/skill_enumerate and replaces playerskill and userdata.
    /// </summary>
    public static IObservable<Unit> PlayerSkillEnumerate()
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("player/skill_enumerate", (object[]) null, (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => {
        DATAPOOL.ROOT.playerskill = dp.playerskill;
        DATAPOOL.ROOT.userdata = dp.userdata;
      }));
    }

    /// <summary>
    /// Sends a skill id to player/skill_learning and replaces playerskill and userdata from the
    /// reply.
    /// </summary>
    public static IObservable<Unit> PlayerSkillLearning(int skillId)
    {
      object[] objArray = new object[1]{ (object) skillId };
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("player/skill_learning", objArray, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => {
        DATAPOOL.ROOT.playerskill = dp.playerskill;
        DATAPOOL.ROOT.userdata = dp.userdata;
      }));
    }

    /// <summary>
    /// Rebuilds QuestReceives and QuestClearedInfo from the full quest lists. QuestDestruct,
    /// QuestOrder, ScenarioEnd and StageFinishRequest then patch questReceives, so this must have
    /// run first.
    /// </summary>
    public static IObservable<Unit> QuestEnumerate()
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("quest/enumerate", (object[]) null, (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp =>
      {
        DATAPOOL.ROOT.questReceives = new QuestReceives(dp.quest_receive);
        DATAPOOL.ROOT.questClearInfo = new QuestClearedInfo(dp.quest_clear);
        DATAPOOL.ROOT.userdata = dp.userdata;
      }));
    }

    /// <summary>
    /// Sends quest/destruct and removes the quests the reply lists from questReceives, then
    /// replaces userdata.
    /// </summary>
    public static IObservable<Unit> QuestDestruct(int quest_id)
    {
      object[] objArray = new object[1]{ quest_id };
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("quest/destruct", objArray, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp =>
      {
        DATAPOOL.ROOT.questReceives.Remove(dp.quest_receive_delete);
        DATAPOOL.ROOT.userdata = dp.userdata;
      }));
    }

    /// <summary>
    /// Sends quest/order, replaces userdata and applies the reported quest changes.
    /// </summary>
    public static IObservable<Unit> QuestOrder(int quest_id)
    {
      object[] objArray = new object[1]{ quest_id };
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("quest/order", objArray, (Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp =>
      {
        DATAPOOL.ROOT.userdata = dp.userdata;
        DATAPOOL.ROOT.questReceives.Change(dp.quest_receive_change);
      }));
    }

    /// <summary>
    /// Starts a purchase with the five values in this order. cancelAction goes in RequestApp's
    /// third argument and the last argument is false. The reply's bridgeTransId and locale_price
    /// are stored, and userdata only when present.
    /// </summary>
    public static IObservable<Unit> PurchaseItemStart(short yen, decimal price, string priceLocale, string productId, string productDetails, System.Action cancelAction)
    {
      object[] objArray = new object[5]{ (object) yen, (object) price, (object) priceLocale, (object) productId, (object) productDetails };
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("shop/purchase_start", objArray, cancelAction, (System.Action) null, false), (Action<DATAPOOL>) (dp =>
      {
        DATAPOOL.ROOT.bridgeTransId = dp.bridgeTransId;
        DATAPOOL.ROOT.locale_price = dp.locale_price;
        if (dp.userdata == null)
          return;
        DATAPOOL.ROOT.userdata = dp.userdata;
      }));
    }

    /// <summary>
    /// iOS commit: the receipt data and transaction id fill the second and third slots, and the
    /// Android slots stay null.
    /// </summary>
    public static IObservable<Unit> PurchaseItemCommitIOS(int bridgeTransId, string receiptData, string receiptTransactionId, System.Action onCommitResult)
    {
      return PurchaseItemCommitInternal(bridgeTransId, receiptData, receiptTransactionId, (string) null, (string) null, onCommitResult);
    }

    public static IObservable<Unit> PurchaseItemCommitAndroid(int bridgeTransId, string receiptData, string dataSignature, System.Action onCommitResult)
    {
      // Android commit: the receipt text is UTF-8 encoded and Base64'd into the fourth slot, with
      // the signature in the fifth; the iOS slots stay null.
      return PurchaseItemCommitInternal(bridgeTransId, (string) null, (string) null, Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(receiptData)), dataSignature, onCommitResult);
    }

    /// <summary>
    /// Sends the five-slot commit to shop/purchase_commit with the last argument false. Errors are
    /// rethrown as a plain Exception carrying only the message.
    /// </summary>
    private static IObservable<Unit> PurchaseItemCommitInternal(int bridgeTransId, string receiptDataIOS, string receiptTransactionIdIOS, string purchaseDataAndroid, string dataSignatureAndroid, System.Action onCommitResult)
    {
      SingletonBase<PurchaseManager>.Instance.DebugLog("PurchaseItemCommitInternal");
      SingletonBase<PurchaseManager>.Instance.DebugLog("bridgeTransId:" + bridgeTransId);
      SingletonBase<PurchaseManager>.Instance.DebugLog("purchaseDataAndroid:" + purchaseDataAndroid);
      SingletonBase<PurchaseManager>.Instance.DebugLog("dataSignatureAndroid:" + dataSignatureAndroid);
      object[] objArray = new object[5]{ (object) bridgeTransId, (object) receiptDataIOS, (object) receiptTransactionIdIOS, (object) purchaseDataAndroid, (object) dataSignatureAndroid };

      return Observable.ForEachAsync<DATAPOOL>(Observable.Catch<DATAPOOL, Exception>(ObservableJsonrpcClient.RequestApp("shop/purchase_commit", objArray, (Action) null, (System.Action) null, false), (Func<Exception, IObservable<DATAPOOL>>) (ex => Observable.Throw<DATAPOOL>(new Exception(ex.Message)))), (Action<DATAPOOL>) (dp =>
      {
        SingletonBase<PurchaseManager>.Instance.DebugLog("shop/purchase_commit");
        // If PurchaseManager.PurchaseErrorTest2 is set, Application.Quit is called; the rest of
        // this callback still runs.
        if (PurchaseManager.PurchaseErrorTest2)
          Application.Quit();
        // A missing people_get is logged as an error but does not stop the commit handling.
        if (dp.people_get == null)
          Debug.LogError((object) "PurchaseItemCommitInternal dp.people_get is null");
        // purchase_commit is cached only on the iPhone player; onCommitResult then runs when one
        // was given.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
          DATAPOOL.ROOT.purchase_commit = dp.purchase_commit;
        if (onCommitResult == null)
          return;
        onCommitResult();
      }));
    }

    /// <summary>
    /// Sends a coin use id to shop/coin_use and replaces userdata.
    /// </summary>
    public static IObservable<Unit> UseCoinRequest(int id)
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJsonrpcClient.RequestApp("shop/coin_use", new object[1]{ (object) id }, (System.Action) null, (System.Action) null, true), (Action<DATAPOOL>) (dp => DATAPOOL.ROOT.userdata = dp.userdata));
    }

    /// <summary>
    /// Like every Test method built on EditorOnlyRequest, this gets one null reply without
    /// contacting the server. It then logs the endpoint name and emits one Unit.
    /// </summary>
    public static IObservable<Unit> TestSetCoin(int chargeCoin, int freeCoin)
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJRpc.EditorOnlyRequest("test/setcoin", new object[2]{ (object) chargeCoin, (object) freeCoin }), (Action<DATAPOOL>) (_ => CodexUtil.DLog("test/setcoin")));
    }

    public static IObservable<Unit> TestSetRankExp(int totalExp)
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJRpc.EditorOnlyRequest("test/setrankexp", new object[1]{ (object) totalExp }), (Action<DATAPOOL>) (_ => CodexUtil.DLog("test/setrankexp")));
    }

    public static IObservable<Unit> TestSetAp(int newAp)
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJRpc.EditorOnlyRequest("test/setap", new object[1]{ (object) newAp }), (Action<DATAPOOL>) (_ => CodexUtil.DLog("test/setap")));
    }

    public static IObservable<Unit> TestSetItemstone(int itemNum)
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJRpc.EditorOnlyRequest("test/setitemstone", new object[1]{ (object) itemNum }), (Action<DATAPOOL>) (_ => CodexUtil.DLog("test/setitemstone")));
    }

    public static IObservable<Unit> TestSetItemticket(int itemNum)
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJRpc.EditorOnlyRequest("test/setitemticket", new object[1]{ (object) itemNum }), (Action<DATAPOOL>) (_ => CodexUtil.DLog("test/setitemticket")));
    }

    public static IObservable<Unit> TestSetFriendPoint(int friendPoint)
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJRpc.EditorOnlyRequest("test/setfriendpoint", new object[1]{ (object) friendPoint }), (Action<DATAPOOL>) (_ => CodexUtil.DLog("test/setfriendpoint")));
    }

    public static IObservable<Unit> TestStageclear(int stageId)
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJRpc.EditorOnlyRequest("test/stageclear", new object[1]{ (object) stageId }), (Action<DATAPOOL>) (_ => CodexUtil.DLog("test/stageclear")));
    }

    public static IObservable<Unit> TestQuestEnemy(int stageId, int enemyId, int huntNum)
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJRpc.EditorOnlyRequest("test/questenemy", new object[3]{ (object) stageId, (object) enemyId, (object) huntNum }), (Action<DATAPOOL>) (_ => CodexUtil.DLog("test/questenemy")));
    }

    public static IObservable<Unit> TestQuestItem(int stageId, int questItemId, int itemNum)
    {
      return Observable.ForEachAsync<DATAPOOL>(ObservableJRpc.EditorOnlyRequest("test/questitem", new object[3]{ (object) stageId, (object) questItemId, (object) itemNum }), (Action<DATAPOOL>) (_ => CodexUtil.DLog("test/questitem")));
    }

    /// <summary>
    /// Unlike the other test calls, this one really calls test/battlestart and stores battleinit
    /// and userdata. It then switches PhotonManager to offline mode, sets the player property, and
    /// emits init data with roomId "single", so StageFinishRequest later sends the reward code.
    /// </summary>
    public static IObservable<GameInitializeData> TestStageStart(int stageId, int helpGuardianId, int helpGuardianLv)
    {
      object[] objArray = new object[3]{ (object) stageId, (object) helpGuardianId, (object) helpGuardianLv };
      return Observable.Select<DATAPOOL, GameInitializeData>(ObservableJsonrpcClient.RequestApp("test/battlestart", objArray, (Action) null, (System.Action) null, true), (Func<DATAPOOL, GameInitializeData>) (dp =>
      {
        DATAPOOL.ROOT.battleinit = dp.battleinit;
        DATAPOOL.ROOT.userdata = dp.userdata;
        PhotonManager.offlineMode();
        PhotonManager.Instance.SetPlayerProperty();
        return new GameInitializeData()
        {
          roomId = "single",
          stageId = stageId
        };
      }));
    }

    /// <summary>
    /// Returns an observable that emits one null DATAPOOL and completes, without making a request.
    /// </summary>
    private static IObservable<DATAPOOL> EditorOnlyRequest(string method, object[] args)
    {
      return Observable.Return<DATAPOOL>((DATAPOOL) null);
    }
  }
}
