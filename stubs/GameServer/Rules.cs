// Stand-in for the game's server (rules part): players kept in memory, the plainest rules that let
// every client path run, and no balance beyond them. Numbers the client shows come from its
// Utils/Constants.cs, Spinner/SpinnerResult.cs, Wheel.cs and Manager/DailyRewardManager.cs.
//
// Rules:
// - Replies echo the request message with the stored player in `user`. Every request but login
//   and metrics needs a stored player (login creates it; else 403); a non-empty token that
//   differs from the player's is refused with 403 ("changed"). Each request first refills energy:
//   5 per hour (Constants.EnergyAmountPerTimeFrame/EnergyTimeFrame) up to the cap, which is 30 in
//   the tutorial before step 6 and 50 after (Constants.MaxSpinAmount); energyRefillTimer is the ms
//   time of the next refill.
// - Login (/access/login, /access/loginNoFb): by socialId when one is given, else by id; unknown
//   ones make a new player (the given id kept, else a new GUID id; a new token; level 1, 10000
//   coins, full energy, tutorialStep 0). Answers serverTime (ms), prices, stealMain (the richest
//   other player), active = true (the rate prompt is on: Client.sneakyRate) and, while an attack
//   (state 1) or steal (state 2) is pending, its targets.
// - Spin: refused 403 while an attack/steal is pending, 405 without energy; costs one energy and
//   picks one of the wheel's 16 slots with System.Random(1508) (Wheel.cs's slot of each result,
//   SpinnerResult.ResultType's numbers): 0-5 coins 1000/5000/10000/25000/50000/100000, 6 attack
//   (state 1, one target), 7 steal (state 2, three targets, richest first, their `coins` being the
//   loot: a tenth of the target's coins), 8 one shield (at most 3), 9 five energy. Tutorial spins
//   land on coin slots only (no raid before the tutorial's end).
// - Targets are other stored players (for an attack, only those with an item to hit: a level other
//   than 0 or ±100, as the client marks them), topped up with generated rivals (kept in `generated`).
//   Attack (the spun target), revenge and target (a named player) need state 1: shields>0 spend a
//   shield and fail (+100000 coins, Constants.AttackFailAmount); else the item is hit (level L>0 ->
//   -L damaged, damaged -> 100 destroyed) for +300000 coins (AttackSuccess, bonusZone 0). The
//   victim gets a battle log entry (type 1 try, 2 damage, 3 destroy; revenge 6/4/5), revenge
//   closes the revenger's entries from that player. Steal moves the chosen target's loot (type 0
//   entry, result = coins). Each ends the pending state.
// - Buy: item level 0-4 -> +1, destroyed (100) -> 1, priced from `prices` (2000 * town level *
//   new level * (item + 1)); repair: damaged -L -> L at price/200*100, destroyed -> 1 at the
//   first price; other levels 403, too few coins 405. One xp per buy or repair. When all five
//   items reach 5: level + 1, items back to 0, and the reply's prices are the new level's.
// - Tutorial: a spin at step 0-2 advances one step; a buy/repair at step 3-5 goes to 6; the name
//   at step 6 goes to 7; a spin at step 7 goes to 8; a spin at step 8 finishes it.
// - Rewards: daily (once per UTC day; lastDailyReward = yyyyMMdd, specialRewardCount + 1), ticket
//   (spends a ticket, 405 without), special (needs specialRewardCount >= 5, resets it) draw a
//   result 0-10: coins 10000 ... 5000000, 9 a shield, 10 a ticket. Rate +200000 coins, video +1
//   energy (Constants.RateAwardAmount, VideoRewardAmount).
// - Name, e-mail, avatar, social id (setFb) are stored; invites, devices, metric events, campaigns,
//   loads and validation attempts are kept in lists; rankings list stored players and generated
//   rivals by xp, generating rivals until there are 5 besides the player (or only the stored
//   players among the friends asked for); /payment/validate never credits: it answers 402.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using Messages;

namespace GameServer
{
	public partial class Server
	{
		const long c_EnergyTimeFrame = 3600000;
		const int c_EnergyPerTimeFrame = 5;
		const int c_MaxShields = 3;
		const int c_RankedRivals = 5;
		static readonly int[] s_SlotResults = { 4, 1, 6, 0, 5, 3, 9, 2, 4, 1, 8, 0, 5, 3, 7, 2 };
		static readonly int[] s_SpinCoins = { 1000, 5000, 10000, 25000, 50000, 100000 };
		static readonly int[] s_RewardCoins = { 10000, 25000, 50000, 100000, 250000, 500000, 750000, 1000000, 5000000 };

		readonly Dictionary<string, User> m_Players = new Dictionary<string, User>();
		readonly Dictionary<string, User> m_Generated = new Dictionary<string, User>();
		readonly Dictionary<string, List<User>> m_Targets = new Dictionary<string, List<User>>();
		readonly List<EventPayload> m_Events = new List<EventPayload>();
		readonly List<EventPayload> m_Campaigns = new List<EventPayload>();
		readonly List<EventPayload> m_Loads = new List<EventPayload>();
		readonly List<DevicePayload> m_Devices = new List<DevicePayload>();
		readonly List<InvitePayload> m_Invites = new List<InvitePayload>();
		readonly List<PurchasePayload> m_Validations = new List<PurchasePayload>();
		readonly Random m_Random = new Random(1508);
		int m_NextLogId = 1;

		// Read these between requests (the listener thread writes them).
		public IReadOnlyDictionary<string, User> players { get { return m_Players; } }
		public IReadOnlyDictionary<string, User> generated { get { return m_Generated; } }
		public IReadOnlyList<EventPayload> events { get { return m_Events; } }
		public IReadOnlyList<EventPayload> campaigns { get { return m_Campaigns; } }
		public IReadOnlyList<EventPayload> loads { get { return m_Loads; } }
		public IReadOnlyList<DevicePayload> devices { get { return m_Devices; } }
		public IReadOnlyList<InvitePayload> invites { get { return m_Invites; } }
		public IReadOnlyList<PurchasePayload> validations { get { return m_Validations; } }

		public static List<Prices> PricesFor(int level)
		{
			var prices = new List<Prices>();
			for (int item = 0; item < 5; item++)
				prices.Add(new Prices { prices = Enumerable.Range(1, 5).Select(l => Price(level, item, l)).ToList() });
			return prices;
		}

		static int Price(int level, int item, int itemLevel)
		{
			return 2000 * level * itemLevel * (item + 1);
		}

		object Answer(string path, object message)
		{
			var field = message.GetType().GetField("user");
			var request = (User)field.GetValue(message) ?? new User();
			switch (path)
			{
				case "/access/login":
				case "/access/loginNoFb": return Login((LoginPayload)message, request);
				case "/metrics/event": m_Events.Add((EventPayload)message); return message;
				case "/metrics/campaign": m_Campaigns.Add((EventPayload)message); return message;
				case "/metrics/load": m_Loads.Add((EventPayload)message); return message;
			}
			// The rest echo their message with the stored player in `user`.
			var u = Player(request);
			field.SetValue(message, u);
			switch (message)
			{
				case SpinPayload p: Spin(u, p); break;
				case AttackPayload p: p.success = Hit(u, Pending(u, 1)[0].id, p.selection, false); break;
				case RevengePayload p: Pending(u, 1); p.success = Hit(u, p.target.id, p.selection, true); break;
				case TargetPayload p: Pending(u, 1); p.success = Hit(u, p.target.id, p.selection, false); break;
				case StealPayload p: Steal(u, p); break;
				case BuyPayload p: Upgrade(u, p.selection, false); p.prices = PricesFor(u.level); break;
				case RepairPayload p: Upgrade(u, p.selection, true); p.prices = PricesFor(u.level); break;
				case EmailPayload p: u.email = request.email; break;
				case AvatarPayload p: u.avatar = request.avatar; break;
				case InvitePayload p: m_Invites.Add(p); p.targets = p.targets ?? new List<User>(); break;
				case DevicePayload p: m_Devices.Add(p); break;
				case StorePayload p: p.products = Products(); break;
				case RewardPayload p: p.result = Reward(path, u); break;
				case NamePayload p:
					u.name = request.name;
					if (!u.isTutorialFinished && u.tutorialStep == 6)
						u.tutorialStep = 7;
					break;
				case FbConnectPayload p:
					// The social id moves to this player.
					foreach (var other in m_Players.Values.Where(x => x.socialId == request.socialId))
						other.socialId = "";
					u.socialId = request.socialId;
					u.isSocialUser = true;
					break;
				case InfoPayload p:
					p.targets = (p.targets ?? new List<User>()).Select(t => Find(t.id) ?? BySocialId(t.socialId)).Where(t => t != null).ToList();
					break;
				case RankingPayload p:
					IEnumerable<User> ranked;
					if (p.targets != null && p.targets.Count > 0)
					{
						var ids = new HashSet<string>(p.targets.Select(t => t.socialId));
						ranked = m_Players.Values.Where(x => x.id != u.id && !string.IsNullOrEmpty(x.socialId) && ids.Contains(x.socialId));
					}
					else
					{
						// The global board: stored players and generated rivals, at least c_RankedRivals besides the player.
						while (m_Players.Count - 1 + m_Generated.Count < c_RankedRivals)
							Generate(u.level);
						ranked = m_Players.Values.Concat(m_Generated.Values);
					}
					p.ranking = ranked.OrderByDescending(x => x.xp).Take(25).ToList();
					break;
				case PurchasePayload p:
					m_Validations.Add(p);
					throw new Refusal(402, 402, "payment not verified: no store pays here", u);
				case RatePayload p:
					if (path == "/rewards/rate")
						u.coins += 200000;
					else
						u.energy += 1;
					break;
			}
			return message;
		}

		LoginPayload Login(LoginPayload p, User request)
		{
			string id = request.id;
			string socialId = request.socialId;
			User u = BySocialId(socialId);
			if (u == null && !string.IsNullOrEmpty(id))
				m_Players.TryGetValue(id, out u);
			if (u == null)
			{
				u = new User { id = string.IsNullOrEmpty(id) ? Guid.NewGuid().ToString() : id, token = Guid.NewGuid().ToString("N"), level = 1, coins = 10000 };
				u.energy = Cap(u);
				m_Players[u.id] = u;
			}
			if (!string.IsNullOrEmpty(socialId))
			{
				u.socialId = socialId;
				u.isSocialUser = true;
			}
			Touch(u);
			p.user = u;
			p.serverTime = Now();
			p.prices = PricesFor(u.level);
			p.stealMain = FatCat(u);
			p.active = true;
			p.targets = u.state != 0 && m_Targets.ContainsKey(u.id) ? m_Targets[u.id] : null;
			return p;
		}

		void Spin(User u, SpinPayload p)
		{
			if (u.state != 0)
				throw new Refusal(403, 403, "an attack or steal is pending", u);
			if (u.energy <= 0)
				throw new Refusal(405, 405, "not enough energy", u);
			u.energy--;
			int result;
			do
			{
				result = s_SlotResults[m_Random.Next(s_SlotResults.Length)];
			}
			while (!u.isTutorialFinished && result > 5);
			p.result = result;
			switch (result)
			{
				case 6:
					u.state = 1;
					p.targets = m_Targets[u.id] = Opponents(u, 1, true).ToList();
					break;
				case 7:
					u.state = 2;
					p.targets = m_Targets[u.id] = Opponents(u, 3).Select(Loot).OrderByDescending(t => t.coins).ToList();
					break;
				case 8: u.shields = Math.Min(c_MaxShields, u.shields + 1); break;
				case 9: u.energy += c_EnergyPerTimeFrame; break;
				default: u.coins += s_SpinCoins[result]; break;
			}
			if (!u.isTutorialFinished)
			{
				if (u.tutorialStep <= 2 || u.tutorialStep == 7)
					u.tutorialStep++;
				else if (u.tutorialStep >= 8)
					u.isTutorialFinished = true;
			}
		}

		void Steal(User u, StealPayload p)
		{
			var targets = Pending(u, 2);
			if (p.selection < 0 || p.selection >= targets.Count)
				throw new Refusal(403, 403, "no such target", u);
			var victim = Find(targets[p.selection].id);
			int stolen = Math.Min(targets[p.selection].coins, victim.coins);
			victim.coins -= stolen;
			u.coins += stolen;
			Log(victim, u, 0, stolen);
			u.state = 0;
			m_Targets.Remove(u.id);
			p.stolen = stolen;
			p.stealMain = FatCat(u);
		}

		bool Hit(User u, string targetId, int selection, bool revenge)
		{
			var target = Find(targetId);
			if (target == null || selection < 0 || selection > 4)
				throw new Refusal(403, 403, "no such target", u);
			bool success = target.shields <= 0;
			int type = 1;
			if (!success)
				target.shields--;
			else
			{
				int level = GetItem(target, selection);
				type = level < 0 ? 3 : 2;
				if (level != 0 && level != 100)
					SetItem(target, selection, level > 0 ? -level : 100);
			}
			if (revenge)
			{
				type = type == 1 ? 6 : type + 2;
				foreach (var entry in u.battleLog ?? new List<BattleLog>())
					if (entry.userId == target.id)
						entry.canRevenge = false;
			}
			u.coins += success ? 300000 : 100000;
			u.state = 0;
			m_Targets.Remove(u.id);
			Log(target, u, type, 0);
			return success;
		}

		void Upgrade(User u, int selection, bool repair)
		{
			if (selection < 0 || selection > 4)
				throw new Refusal(403, 403, "no such item", u);
			int level = GetItem(u, selection);
			int next = level == 100 ? 1 : repair && level < 0 ? -level : !repair && level >= 0 && level < 5 ? level + 1 : 0;
			if (next == 0)
				throw new Refusal(403, 403, "the item changed", u);
			int price = Price(u.level, selection, next);
			if (repair && level < 0)
				price = price / 200 * 100;
			if (u.coins < price)
				throw new Refusal(405, 405, "not enough coins", u);
			u.coins -= price;
			u.xp++;
			SetItem(u, selection, next);
			if (Enumerable.Range(0, 5).All(i => GetItem(u, i) == 5))
			{
				u.level++;
				for (int i = 0; i < 5; i++)
					SetItem(u, i, 0);
			}
			if (!u.isTutorialFinished && u.tutorialStep >= 3 && u.tutorialStep <= 5)
				u.tutorialStep = 6;
		}

		int Reward(string path, User u)
		{
			int today = int.Parse(DateTime.UtcNow.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
			if (path == "/rewards/daily")
			{
				if (u.lastDailyReward == today)
					throw new Refusal(403, 403, "today's reward was taken", u);
				u.lastDailyReward = today;
				u.specialRewardCount++;
			}
			else if (path == "/rewards/ticket")
			{
				if (u.tickets <= 0)
					throw new Refusal(405, 405, "no tickets", u);
				u.tickets--;
			}
			else
			{
				if (u.specialRewardCount < 5)
					throw new Refusal(403, 403, "the special reward is not ready", u);
				u.specialRewardCount = 0;
			}
			int result = m_Random.Next(11);
			if (result == 9)
				u.shields = Math.Min(c_MaxShields, u.shields + 1);
			else if (result == 10)
				u.tickets++;
			else
				u.coins += s_RewardCoins[result];
			return result;
		}

		string Cheat(string what, NameValueCollection query)
		{
			User u;
			int value;
			if (query["id"] == null || !m_Players.TryGetValue(query["id"], out u) || !int.TryParse(query[what], out value))
				return "unknown player or value";
			if (what == "energy")
				u.energy = value;
			else if (what == "coins")
				u.coins = value;
			else if (what == "shields")
				u.shields = value;
			else
				return "unknown cheat";
			return "ok";
		}

		User Player(User request)
		{
			User u = null;
			if (request == null || string.IsNullOrEmpty(request.id) || !m_Players.TryGetValue(request.id, out u))
				throw new Refusal(403, 403, "unknown player");
			if (!string.IsNullOrEmpty(request.token) && request.token != u.token)
				throw new Refusal(403, 403, "changed");
			Touch(u);
			return u;
		}

		List<User> Pending(User u, int state)
		{
			if (u.state != state || !m_Targets.ContainsKey(u.id))
				throw new Refusal(403, 403, state == 1 ? "no attack pending" : "no steal pending", u);
			return m_Targets[u.id];
		}

		void Touch(User u)
		{
			long now = Now();
			int cap = Cap(u);
			if (u.energy >= cap)
				u.energyRefillTimer = now + c_EnergyTimeFrame;
			else
			{
				if (u.energyRefillTimer == 0)
					u.energyRefillTimer = now + c_EnergyTimeFrame;
				while (u.energy < cap && now >= u.energyRefillTimer)
				{
					u.energy = Math.Min(cap, u.energy + c_EnergyPerTimeFrame);
					u.energyRefillTimer += c_EnergyTimeFrame;
				}
			}
			// The client reads it as a JavaScript date string (TimeHelper.HasMilSecondsPass).
			u.lastActivity = DateTime.UtcNow.ToString("ddd MMM dd yyyy HH:mm:ss", CultureInfo.InvariantCulture) + " GMT+0000 (UTC)";
		}

		static int Cap(User u)
		{
			return !u.isTutorialFinished && u.tutorialStep < 6 ? 30 : 50;
		}

		static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		User Find(string id)
		{
			User u;
			if (string.IsNullOrEmpty(id))
				return null;
			if (m_Players.TryGetValue(id, out u) || m_Generated.TryGetValue(id, out u))
				return u;
			return null;
		}

		User BySocialId(string socialId)
		{
			return string.IsNullOrEmpty(socialId) ? null : m_Players.Values.FirstOrDefault(x => x.socialId == socialId);
		}

		IEnumerable<User> Opponents(User u, int count, bool attack = false)
		{
			var pool = m_Players.Values.Where(x => x.id != u.id).Concat(m_Generated.Values)
				.Where(x => !attack || Enumerable.Range(0, 5).Select(i => GetItem(x, i)).Any(level => level != 0 && Math.Abs(level) != 100)).ToList();
			while (pool.Count < count)
				pool.Add(Generate(u.level));
			return pool.OrderBy(x => m_Random.Next()).Take(count);
		}

		User FatCat(User u)
		{
			var pool = m_Players.Values.Where(x => x.id != u.id).Concat(m_Generated.Values).ToList();
			return pool.Count == 0 ? Generate(u.level) : pool.OrderByDescending(x => x.coins).First();
		}

		User Generate(int level)
		{
			var rival = new User { id = Guid.NewGuid().ToString(), name = "Rival " + (m_Generated.Count + 1), level = Math.Max(1, level), coins = 10000 * m_Random.Next(5, 100) };
			for (int i = 0; i < 5; i++)
				SetItem(rival, i, m_Random.Next(1, 6));
			m_Generated[rival.id] = rival;
			return rival;
		}

		User Loot(User target)
		{
			var copy = Clone(target);
			copy.coins = target.coins / 10;
			return copy;
		}

		User Clone(User u)
		{
			using (var ms = new MemoryStream())
			{
				m_Model.Serialize(ms, u);
				ms.Position = 0;
				return (User)m_Model.Deserialize(ms, null, typeof(User));
			}
		}

		void Log(User victim, User actor, int type, int result)
		{
			if (victim.battleLog == null)
				victim.battleLog = new List<BattleLog>();
			string name = string.IsNullOrEmpty(actor.name) ? actor.id.Split('-')[0] : actor.name;
			victim.battleLog.Insert(0, new BattleLog { id = m_NextLogId++, userId = actor.id, userName = name, target = victim.id, type = type, result = result, time = Now(), socialId = actor.socialId, canRevenge = true, xp = actor.xp, avatar = actor.avatar });
			if (victim.battleLog.Count > 20)
				victim.battleLog.RemoveAt(20);
		}

		static List<StoreProduct> Products()
		{
			return new List<StoreProduct>
			{
				new StoreProduct { id = "coins_1", type = "coins", amount = 100000, locationId = "shop" },
				new StoreProduct { id = "coins_2", type = "coins", amount = 500000, locationId = "shop" },
				new StoreProduct { id = "coins_3", type = "coins", amount = 2000000, locationId = "shop" },
				new StoreProduct { id = "energy_1", type = "energy", amount = 50, locationId = "shop" },
				new StoreProduct { id = "energy_2", type = "energy", amount = 200, locationId = "shop" },
				new StoreProduct { id = "coins_popup_1", type = "coins", amount = 100000, locationId = "popup" },
				new StoreProduct { id = "coins_popup_2", type = "coins", amount = 1000000, locationId = "popup" },
				new StoreProduct { id = "energy_popup", type = "energy", amount = 50, locationId = "popup" },
				new StoreProduct { id = "tickets_popup", type = "tickets", amount = 3, locationId = "popup" },
			};
		}

		static int GetItem(User u, int i)
		{
			return i == 0 ? u.item0 : i == 1 ? u.item1 : i == 2 ? u.item2 : i == 3 ? u.item3 : u.item4;
		}

		static void SetItem(User u, int i, int value)
		{
			if (i == 0) u.item0 = value;
			else if (i == 1) u.item1 = value;
			else if (i == 2) u.item2 = value;
			else if (i == 3) u.item3 = value;
			else u.item4 = value;
		}
	}
}
