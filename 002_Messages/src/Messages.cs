/*
 * Defines the protobuf-net messages the program exchanges as classes with only public fields and
 * no logic. Every class whose name ends in Payload carries a version string and the acting User at
 * tag 1; Error carries a User at tag 3. User nests its BattleLog records and another User, and
 * price tables travel as lists of Prices. On the wire a member is known only by its ProtoMember
 * number, so field names and source order do not change the bytes. Every list member uses
 * OverwriteList and has no initializer, so a list stays null until it is assigned or read with
 * elements.
 */
namespace Messages {

  /// <summary>
  /// ProtoContract makes protobuf-net serialize only the members tagged with ProtoMember.
  /// Serializable separately opts the class into the .NET runtime's own serializers, which match
  /// fields by name rather than by tag.
  /// </summary>
  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class AttackPayload {
    /// <summary>
    /// The user is written as an embedded message. A null reference is skipped on write, so a
    /// reader gets null back rather than an empty User.
    /// </summary>
    [ProtoBuf.ProtoMember(1)]
    public global::Messages.User user;
    [ProtoBuf.ProtoMember(2)]
    public int bonusZone = default(int);
    [ProtoBuf.ProtoMember(3)]
    public bool success;
    [ProtoBuf.ProtoMember(4)]
    public int selection = default(int);
    /// <summary>
    /// The version tag is local to each class: 5 here, 2 in many payloads, 8 in LoginPayload. Code
    /// that reads it must go by the concrete type, not by one shared number.
    /// </summary>
    [ProtoBuf.ProtoMember(5)]
    public string version = "";
  }

  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class AvatarPayload {
    [ProtoBuf.ProtoMember(1)]
    public global::Messages.User user;
    [ProtoBuf.ProtoMember(2)]
    public string version = "";
  }

  /// <summary>
  /// A BattleLog record travels inside User.battleLog at tag 18. It refers to users through string
  /// fields such as userId and socialId rather than through an embedded User.
  /// </summary>
  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class BattleLog {
    [ProtoBuf.ProtoMember(1)]
    public int id;
    [ProtoBuf.ProtoMember(2)]
    public string userId = "";
    [ProtoBuf.ProtoMember(3)]
    public string userName = "";
    [ProtoBuf.ProtoMember(4)]
    public string target = "";
    [ProtoBuf.ProtoMember(5)]
    public int type;
    /// <summary>
    /// Like the other int fields, this is written as a varint. A value of 3 costs one byte, but any
    /// negative value costs ten, because protobuf-net sign-extends int to 64 bits by default.
    /// </summary>
    [ProtoBuf.ProtoMember(6)]
    public int result;
    [ProtoBuf.ProtoMember(7)]
    public long time;
    [ProtoBuf.ProtoMember(8)]
    public string socialId = "";
    [ProtoBuf.ProtoMember(9)]
    public bool canRevenge;
    [ProtoBuf.ProtoMember(10)]
    public int xp;
    [ProtoBuf.ProtoMember(11)]
    public int avatar;
  }

  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class BuyPayload {
    [ProtoBuf.ProtoMember(1)]
    public global::Messages.User user;
    [ProtoBuf.ProtoMember(2)]
    public int selection = default(int);
    /// <summary>
    /// OverwriteList makes deserializing into an existing instance replace this list instead of
    /// appending the incoming items to it. This matters when an object is reused or merged.
    /// </summary>
    [ProtoBuf.ProtoMember(3, OverwriteList=true)]
    public global::System.Collections.Generic.List<Prices> prices;
    [ProtoBuf.ProtoMember(4)]
    public string version = "";
  }

  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class CountryPayload {
    [ProtoBuf.ProtoMember(1)]
    public global::Messages.User user;
    [ProtoBuf.ProtoMember(2)]
    public string version = "";
  }

  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class DevicePayload {
    [ProtoBuf.ProtoMember(1)]
    public global::Messages.User user;
    [ProtoBuf.ProtoMember(2)]
    public string deviceId = "";
    [ProtoBuf.ProtoMember(3)]
    public string type = "";
    [ProtoBuf.ProtoMember(4)]
    public string version = "";
    [ProtoBuf.ProtoMember(5)]
    public string token = "";
  }

  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class EmailPayload {
    [ProtoBuf.ProtoMember(1)]
    public global::Messages.User user;
    [ProtoBuf.ProtoMember(2)]
    public string version = "";
  }

  /// <summary>
  /// Error holds its user at tag 3, while the payloads hold theirs at tag 1. A reader therefore
  /// cannot treat an Error as a payload by its tag layout.
  /// </summary>
  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class Error {
    [ProtoBuf.ProtoMember(1)]
    public int id;
    [ProtoBuf.ProtoMember(2)]
    public string description = "";
    [ProtoBuf.ProtoMember(3)]
    public global::Messages.User user;
  }

  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class EventPayload {
    [ProtoBuf.ProtoMember(1)]
    public global::Messages.User user;
    [ProtoBuf.ProtoMember(2)]
    public string type = "";
    [ProtoBuf.ProtoMember(3)]
    public string origin = "";
    /// <summary>
    /// An empty list writes no bytes and reads back as null rather than as an empty list. Consumers
    /// must null-check parameters before iterating.
    /// </summary>
    [ProtoBuf.ProtoMember(4, OverwriteList=true)]
    public global::System.Collections.Generic.List<string> parameters;
    [ProtoBuf.ProtoMember(5)]
    public string version = "";
  }

  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class FbConnectPayload {
    [ProtoBuf.ProtoMember(1)]
    public global::Messages.User user;
    [ProtoBuf.ProtoMember(2)]
    public string version = "";
  }

  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class GoogleAnalyticsPayload {
    [ProtoBuf.ProtoMember(1)]
    public global::Messages.User user;
    [ProtoBuf.ProtoMember(2)]
    public string version = "";
    [ProtoBuf.ProtoMember(3)]
    public int averageSessionLength;
    [ProtoBuf.ProtoMember(4)]
    public int churnProbability;
    [ProtoBuf.ProtoMember(5)]
    public int daysSinceLastPlayed;
    [ProtoBuf.ProtoMember(6)]
    public string deviceId = "";
    [ProtoBuf.ProtoMember(7)]
    public string googlePlayId = "";
    [ProtoBuf.ProtoMember(8)]
    public int numberOfPurchases;
    [ProtoBuf.ProtoMember(9)]
    public int numberOfSessions;
    [ProtoBuf.ProtoMember(10)]
    public int sessionPercentile;
    [ProtoBuf.ProtoMember(11)]
    public int spendPercentile;
    [ProtoBuf.ProtoMember(12)]
    public int spendProbability;
  }

  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class InfoPayload {
    [ProtoBuf.ProtoMember(1)]
    public global::Messages.User user;
    [ProtoBuf.ProtoMember(2, OverwriteList=true)]
    public global::System.Collections.Generic.List<User> targets;
    [ProtoBuf.ProtoMember(3)]
    public string version = "";
  }

  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class InvitePayload {
    [ProtoBuf.ProtoMember(1)]
    public global::Messages.User user;
    [ProtoBuf.ProtoMember(2, OverwriteList=true)]
    public global::System.Collections.Generic.List<User> targets;
    [ProtoBuf.ProtoMember(3)]
    public string version = "";
    [ProtoBuf.ProtoMember(4)]
    public bool all;
    [ProtoBuf.ProtoMember(5)]
    public string channel = "";
  }

  /// <summary>
  /// Tags here run 1, 3–6, 8 and 11–13. A new member must take a number not already used in this
  /// class, because the wire matches fields by number alone.
  /// </summary>
  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class LoginPayload {
    [ProtoBuf.ProtoMember(1)]
    public global::Messages.User user;
    [ProtoBuf.ProtoMember(3)]
    public long serverTime;
    [ProtoBuf.ProtoMember(4, OverwriteList=true)]
    public global::System.Collections.Generic.List<User> targets;
    /// <summary>
    /// This has the same embedded-User shape as User.stealMain, but it sits at tag 5 of this
    /// payload rather than tag 20.
    /// </summary>
    [ProtoBuf.ProtoMember(5)]
    public global::Messages.User stealMain;
    [ProtoBuf.ProtoMember(6, OverwriteList=true)]
    public global::System.Collections.Generic.List<Prices> prices;
    [ProtoBuf.ProtoMember(8)]
    public string version = "";
    [ProtoBuf.ProtoMember(11)]
    public string fbToken = "";
    [ProtoBuf.ProtoMember(12, OverwriteList=true)]
    public global::System.Collections.Generic.List<string> friends;
    [ProtoBuf.ProtoMember(13)]
    public bool active;
  }

  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class NamePayload {
    [ProtoBuf.ProtoMember(1)]
    public global::Messages.User user;
    [ProtoBuf.ProtoMember(2)]
    public string version = "";
  }

  /// <summary>
  /// News wraps a single list of ids. A null list and an empty one both serialize to zero bytes and
  /// are indistinguishable once read.
  /// </summary>
  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class News {
    [ProtoBuf.ProtoMember(1, OverwriteList=true)]
    public global::System.Collections.Generic.List<int> ids;
  }

  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class PreferenceData {
    [ProtoBuf.ProtoMember(1)]
    public string id = "";
    [ProtoBuf.ProtoMember(2)]
    public string socialId = "";
    [ProtoBuf.ProtoMember(3)]
    public string lastSocialId = "";
    [ProtoBuf.ProtoMember(4)]
    public string lastName = "";
    [ProtoBuf.ProtoMember(5)]
    public string lastId = "";
  }

  /// <summary>
  /// A protobuf repeated field cannot hold another repeated field directly, so a list of int lists
  /// is carried as a list of Prices messages. For example, the table [[10,20],[30]] becomes two
  /// Prices entries, one per inner list.
  /// </summary>
  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class Prices {
    [ProtoBuf.ProtoMember(1, OverwriteList=true)]
    public global::System.Collections.Generic.List<int> prices;
  }

  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class PurchasePayload {
    [ProtoBuf.ProtoMember(1)]
    public global::Messages.User user;
    [ProtoBuf.ProtoMember(2)]
    public string payload = "";
    [ProtoBuf.ProtoMember(3)]
    public string origin = "";
    [ProtoBuf.ProtoMember(4)]
    public string version = "";
  }

  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class RankingPayload {
    [ProtoBuf.ProtoMember(1)]
    public global::Messages.User user;
    [ProtoBuf.ProtoMember(2, OverwriteList=true)]
    public global::System.Collections.Generic.List<User> ranking;
    [ProtoBuf.ProtoMember(3)]
    public string version = "";
    [ProtoBuf.ProtoMember(4, OverwriteList=true)]
    public global::System.Collections.Generic.List<User> targets;
  }

  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class RatePayload {
    [ProtoBuf.ProtoMember(1)]
    public global::Messages.User user;
    [ProtoBuf.ProtoMember(2)]
    public string version = "";
  }

  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class RepairPayload {
    [ProtoBuf.ProtoMember(1)]
    public global::Messages.User user;
    [ProtoBuf.ProtoMember(2)]
    public int selection = default(int);
    [ProtoBuf.ProtoMember(3)]
    public string version = "";
    [ProtoBuf.ProtoMember(4, OverwriteList=true)]
    public global::System.Collections.Generic.List<Prices> prices;
  }

  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class RevengePayload {
    [ProtoBuf.ProtoMember(1)]
    public global::Messages.User user;
    [ProtoBuf.ProtoMember(2)]
    public int bonusZone = default(int);
    [ProtoBuf.ProtoMember(3)]
    public bool success;
    [ProtoBuf.ProtoMember(4)]
    public int selection = default(int);
    [ProtoBuf.ProtoMember(5)]
    public global::Messages.User target;
    [ProtoBuf.ProtoMember(6)]
    public string version = "";
  }

  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class RewardPayload {
    [ProtoBuf.ProtoMember(1)]
    public global::Messages.User user;
    [ProtoBuf.ProtoMember(2)]
    public int result;
    [ProtoBuf.ProtoMember(3)]
    public string version = "";
  }

  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class SocialData {
    [ProtoBuf.ProtoMember(1)]
    public long invitationTime;
    [ProtoBuf.ProtoMember(2, OverwriteList=true)]
    public global::System.Collections.Generic.List<string> socialNames;
    [ProtoBuf.ProtoMember(3)]
    public bool allInvitedRewardCollected;
  }

  /// <summary>
  /// SpinPayload, like User, declares one member ahead of a lower-numbered one. protobuf-net writes
  /// members in tag order, so that placement has no effect on the bytes.
  /// </summary>
  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class SpinPayload {
    /// <summary>
    /// result is declared first but has tag 3. It is written after user (1) and targets (2).
    /// </summary>
    [ProtoBuf.ProtoMember(3)]
    public int result;
    [ProtoBuf.ProtoMember(1)]
    public global::Messages.User user;
    [ProtoBuf.ProtoMember(2, OverwriteList=true)]
    public global::System.Collections.Generic.List<User> targets;
    [ProtoBuf.ProtoMember(4)]
    public string method = "";
    [ProtoBuf.ProtoMember(5)]
    public string version = "";
  }

  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class StealPayload {
    [ProtoBuf.ProtoMember(1)]
    public global::Messages.User user;
    [ProtoBuf.ProtoMember(2)]
    public int selection = default(int);
    /// <summary>
    /// This nests a full User message, including that user's own battleLog and stealMain. The
    /// encoded size therefore grows with each nested level.
    /// </summary>
    [ProtoBuf.ProtoMember(3)]
    public global::Messages.User stealMain;
    /// <summary>
    /// protobuf-net does not write a member whose value equals its default, and a field absent on
    /// the wire keeps the initializer, so the initializer is that default: 0 is left out and
    /// arrives as 0. Changing this initializer without matching the peer shifts what an omitted
    /// value means.
    /// </summary>
    [ProtoBuf.ProtoMember(4)]
    public int userSelection = default(int);
    [ProtoBuf.ProtoMember(5)]
    public string version = "";
    [ProtoBuf.ProtoMember(6, OverwriteList=true)]
    public global::System.Collections.Generic.List<string> friends;
    /// <summary>
    /// stolen defaults to 0, so a zero count is left off the wire and reads back as 0.
    /// </summary>
    [ProtoBuf.ProtoMember(7)]
    public int stolen;
  }

  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class StorePayload {
    [ProtoBuf.ProtoMember(1)]
    public global::Messages.User user;
    [ProtoBuf.ProtoMember(2, OverwriteList=true)]
    public global::System.Collections.Generic.List<StoreProduct> products;
    [ProtoBuf.ProtoMember(3)]
    public string version = "";
  }

  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class StoreProduct {
    [ProtoBuf.ProtoMember(1)]
    public string id = "";
    [ProtoBuf.ProtoMember(2)]
    public string type = "";
    [ProtoBuf.ProtoMember(3)]
    public int amount;
    [ProtoBuf.ProtoMember(4)]
    public long fbId;
    [ProtoBuf.ProtoMember(5)]
    public string locationId = "";
  }

  /// <summary>
  /// TargetPayload uses the same fields and tag numbers as RevengePayload. Bytes written from one
  /// deserialize cleanly into the other, so only the class the reader picks tells them apart.
  /// </summary>
  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class TargetPayload {
    [ProtoBuf.ProtoMember(1)]
    public global::Messages.User user;
    [ProtoBuf.ProtoMember(2)]
    public int bonusZone = default(int);
    [ProtoBuf.ProtoMember(3)]
    public bool success;
    [ProtoBuf.ProtoMember(4)]
    public int selection = default(int);
    [ProtoBuf.ProtoMember(5)]
    public global::Messages.User target;
    [ProtoBuf.ProtoMember(6)]
    public string version = "";
  }

  /// <summary>
  /// Tags 4 and 5 are unused here, and name (2) is declared after socialId (3). As elsewhere, only
  /// the numbers matter on the wire.
  /// </summary>
  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class User {
    [ProtoBuf.ProtoMember(1)]
    public string id = "";
    [ProtoBuf.ProtoMember(3)]
    public string socialId = "";
    [ProtoBuf.ProtoMember(2)]
    public string name = "";
    [ProtoBuf.ProtoMember(6)]
    public int coins;
    [ProtoBuf.ProtoMember(7)]
    public int energy;
    [ProtoBuf.ProtoMember(8)]
    public int shields;
    [ProtoBuf.ProtoMember(9)]
    public long energyRefillTimer;
    [ProtoBuf.ProtoMember(10)]
    public int state;
    [ProtoBuf.ProtoMember(11)]
    public int xp;
    [ProtoBuf.ProtoMember(12)]
    public int level;
    [ProtoBuf.ProtoMember(13)]
    public int item0;
    [ProtoBuf.ProtoMember(14)]
    public int item1;
    [ProtoBuf.ProtoMember(15)]
    public int item2;
    [ProtoBuf.ProtoMember(16)]
    public int item3;
    [ProtoBuf.ProtoMember(17)]
    public int item4;
    /// <summary>
    /// battleLog entries are embedded messages. Each one adds its own length prefix to the encoded
    /// User, so the User's size grows with the number of entries.
    /// </summary>
    [ProtoBuf.ProtoMember(18, OverwriteList=true)]
    public global::System.Collections.Generic.List<BattleLog> battleLog;
    [ProtoBuf.ProtoMember(19)]
    public string email = "";
    /// <summary>
    /// This embeds another complete User, so one serialized User can carry a chain of nested users,
    /// each with its own fields and battleLog.
    /// </summary>
    [ProtoBuf.ProtoMember(20)]
    public global::Messages.User stealMain;
    [ProtoBuf.ProtoMember(21)]
    public string country = "";
    [ProtoBuf.ProtoMember(22)]
    public int modified;
    [ProtoBuf.ProtoMember(23)]
    public int lastFullInvite;
    [ProtoBuf.ProtoMember(24)]
    public int tutorialStep;
    [ProtoBuf.ProtoMember(25)]
    public int inviteRewards;
    /// <summary>
    /// false is the default and is omitted on write. A reader cannot tell an explicit false from a
    /// field that was never sent.
    /// </summary>
    [ProtoBuf.ProtoMember(26)]
    public bool isTutorialFinished;
    [ProtoBuf.ProtoMember(27)]
    public string token = "";
    [ProtoBuf.ProtoMember(28)]
    public string lastActivity = "";
    [ProtoBuf.ProtoMember(29)]
    public int purchases;
    [ProtoBuf.ProtoMember(30)]
    public string lastLogin = "";
    [ProtoBuf.ProtoMember(31)]
    public string previousLogin = "";
    [ProtoBuf.ProtoMember(32)]
    public bool isSocialUser;
    [ProtoBuf.ProtoMember(33)]
    public int tickets;
    [ProtoBuf.ProtoMember(34)]
    public int lastDailyReward;
    [ProtoBuf.ProtoMember(35)]
    public int accumulatedRewards;
    [ProtoBuf.ProtoMember(36)]
    public int specialRewardCount;
    /// <summary>
    /// The initializer equals the plain int default, so an avatar of 0 is omitted on write and
    /// reads back as 0.
    /// </summary>
    [ProtoBuf.ProtoMember(37)]
    public int avatar = default(int);
  }

  /// <summary>
  /// VideoRewardPayload has the same layout as AvatarPayload, CountryPayload, EmailPayload,
  /// FbConnectPayload, NamePayload and RatePayload: user at tag 1 and version at tag 2. Their bytes
  /// are interchangeable, and the type is known only from context outside the message.
  /// </summary>
  [System.Serializable]
  [ProtoBuf.ProtoContract]
  public class VideoRewardPayload {
    [ProtoBuf.ProtoMember(1)]
    public global::Messages.User user;
    [ProtoBuf.ProtoMember(2)]
    public string version = "";
  }
}
