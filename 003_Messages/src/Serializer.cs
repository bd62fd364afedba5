/*
 * Encodes and decodes a fixed set of message types in the protobuf wire format through
 * protobuf-net's TypeModel extension points. A static table gives each supported type a key from 0
 * to 31. The base model looks up a key with GetKeyImpl and then calls Serialize or Deserialize,
 * which switch on that key to the matching private Write or Read method. Write methods emit only
 * non-default fields in ascending field-number order. Nested messages and list items are written
 * through the same methods inside length-prefixed sub-items. Read methods merge incoming fields
 * into an existing instance or a new one, skip unknown field numbers, and return a non-null object
 * even for an empty message. The field numbers in each Write/Read pair are the contract with
 * whoever sits on the other end of the stream, so each number must stay identical in both methods
 * of a pair.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Messages;

namespace Messages {
	/// <summary>
	/// Concrete TypeModel that protobuf-net drives in two steps: it first asks for a type's integer
	/// key, then calls Serialize or Deserialize with that key. The three places that use keys, the
	/// static constructor, Serialize and Deserialize, must list the same type under the same
	/// number. Otherwise a type is encoded with another type's field layout or cast to the wrong
	/// class and throws.
	/// </summary>
	public sealed class Serializer : ProtoBuf.Meta.TypeModel {
		/// <summary>
		/// Maps each exact runtime type to its dispatch key. Lookup is by exact Type, so a subclass
		/// of a listed message is not found here and gets no key. The initial capacity of 32 equals
		/// the number of entries the static constructor adds, so the table is filled without
		/// resizing.
		/// </summary>
		private static readonly Dictionary<System.Type, int> knownTypes = new Dictionary<System.Type, int>(32);

		/// <summary>
		/// Holds no instance state: the key table is static, so every Serializer instance shares
		/// the same mapping and the constructor has nothing to set up.
		/// </summary>
		public Serializer() {
		}

		/// <summary>
		/// Runs once, before the first use of the class, and fills the key table. Dictionary.Add
		/// throws on a duplicate type, so registering the same type twice fails the type
		/// initializer and makes the whole model unusable. Each number added here is the case label
		/// that Serialize and Deserialize use for that type.
		/// </summary>
		static Serializer() {
			knownTypes.Add(typeof(global::Messages.AttackPayload), 0);
			knownTypes.Add(typeof(global::Messages.AvatarPayload), 1);
			knownTypes.Add(typeof(global::Messages.BattleLog), 2);
			knownTypes.Add(typeof(global::Messages.BuyPayload), 3);
			knownTypes.Add(typeof(global::Messages.CountryPayload), 4);
			knownTypes.Add(typeof(global::Messages.DevicePayload), 5);
			knownTypes.Add(typeof(global::Messages.EmailPayload), 6);
			knownTypes.Add(typeof(global::Messages.Error), 7);
			knownTypes.Add(typeof(global::Messages.EventPayload), 8);
			knownTypes.Add(typeof(global::Messages.FbConnectPayload), 9);
			knownTypes.Add(typeof(global::Messages.GoogleAnalyticsPayload), 10);
			knownTypes.Add(typeof(global::Messages.InfoPayload), 11);
			knownTypes.Add(typeof(global::Messages.InvitePayload), 12);
			knownTypes.Add(typeof(global::Messages.LoginPayload), 13);
			knownTypes.Add(typeof(global::Messages.NamePayload), 14);
			knownTypes.Add(typeof(global::Messages.News), 15);
			knownTypes.Add(typeof(global::Messages.PreferenceData), 16);
			knownTypes.Add(typeof(global::Messages.Prices), 17);
			knownTypes.Add(typeof(global::Messages.PurchasePayload), 18);
			knownTypes.Add(typeof(global::Messages.RankingPayload), 19);
			knownTypes.Add(typeof(global::Messages.RatePayload), 20);
			knownTypes.Add(typeof(global::Messages.RepairPayload), 21);
			knownTypes.Add(typeof(global::Messages.RevengePayload), 22);
			knownTypes.Add(typeof(global::Messages.RewardPayload), 23);
			knownTypes.Add(typeof(global::Messages.SocialData), 24);
			knownTypes.Add(typeof(global::Messages.SpinPayload), 25);
			knownTypes.Add(typeof(global::Messages.StealPayload), 26);
			knownTypes.Add(typeof(global::Messages.StorePayload), 27);
			knownTypes.Add(typeof(global::Messages.StoreProduct), 28);
			knownTypes.Add(typeof(global::Messages.TargetPayload), 29);
			knownTypes.Add(typeof(global::Messages.User), 30);
			// Keys run without gaps from 0 to 31 in alphabetical order of type name. A new type
			// would take key 32 here and needs a case 32 in both Serialize and Deserialize.
			knownTypes.Add(typeof(global::Messages.VideoRewardPayload), 31);

		}

		//Messages.AttackPayload
		private static void WriteAttackPayload(AttackPayload value, ProtoWriter writer) {
			// Only the exact declared type is accepted. A derived instance throws instead of being
			// encoded with just the base fields, because this method writes no field that a
			// subclass might add. The same guard opens every Write method in this class.
			if(value.GetType() != typeof(AttackPayload)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(AttackPayload), value.GetType());
			// A null user writes nothing at all: no header and no empty sub-message. On reading,
			// the absent field leaves whatever user the target instance already held.
			if(value.user != null) {
				// The header combines the field number and the wire type as (field << 3) |
				// wireType. For field 1 with length-delimited type 2 that is (1 << 3) | 2 = 10, so
				// the single byte 0x0A is written before the nested user's bytes.
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				// StartSubItem and EndSubItem must be called as a pair around the nested write.
				// The token lets the writer go back and fill in the byte length of everything
				// WriteUser emitted, so a reader can bound the nested message without knowing its
				// fields.
				SubItemToken token = ProtoWriter.StartSubItem(value.user, writer);
				WriteUser(value.user, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			// Zero is the default and is left out of the stream, so a reader that receives no
			// field 2 keeps its own value. For bonusZone = 300 the bytes are the header 0x10,
			// which is (2 << 3) | 0, followed by the varint 0xAC 0x02: the low seven bits 0x2C
			// with the continuation bit set, then 300 >> 7 = 2.
			if(value.bonusZone != 0) {
				ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.bonusZone, writer);
			}
			// false is treated as the default and is not written. A true value costs two bytes:
			// header 0x18 for field 3 as a varint, then 0x01.
			if(value.success) {
				ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
				ProtoWriter.WriteBoolean(value.success, writer);
			}
			if(value.selection != 0) {
				ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.selection, writer);
			}
			// Only null is skipped. An empty string is still written, as header 0x2A for field 5
			// length-delimited followed by a zero length byte, so on the other side it arrives as
			// "" and not null.
			if(value.version != null) {
				ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
				ProtoWriter.WriteString(value.version, writer);
			}
		}
		/// <summary>
		/// Decodes one AttackPayload from the current position up to the end of the enclosing item.
		/// When value is non-null, the fields that arrive overwrite its members and absent fields
		/// keep their old contents, so the call is a merge and not a reset. Every Read method in
		/// this class follows this loop-switch-fallback shape.
		/// </summary>
		private static AttackPayload ReadAttackPayload(AttackPayload value, ProtoReader reader) {
			int field;
			// ReadFieldHeader returns 0 once the current sub-item or the stream is exhausted,
			// which ends the loop. Any positive result is a field number, and the reader already
			// knows its wire type for the read call that follows.
			while((field = reader.ReadFieldHeader()) > 0) {
				// The instance is only created once a first field has been seen. An existing value
				// passed in by the caller is used as is.
				if(value == null) {
					value = new AttackPayload();
					// NoteObject registers the new instance with the reader at once, before any
					// nested item such as the user in field 1 is read. That way the reader already
					// knows about the object while its children are being decoded.
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						// The current value.user is passed in, so a user arriving in field 1 is
						// merged into an existing User object instead of replacing it. If field 1
						// appears twice, the second occurrence updates the result of the first.
						User user = ReadUser(value.user, reader);
						ProtoReader.EndSubItem(token, reader);
						// ReadUser ends with a fallback that creates a User when none existed, so
						// it returns non-null and this assignment takes place whenever field 1 is
						// present.
						if(user != null) value.user = user;
						break;
					}
					// Plain integer and boolean fields are assigned directly. If the same number
					// appears more than once, the last occurrence wins.
					case 2: value.bonusZone = reader.ReadInt32(); break;
					case 3: value.success = reader.ReadBoolean(); break;
					case 4: value.selection = reader.ReadInt32(); break;
					case 5: {
						string text = reader.ReadString();
						// The null guard means a string field can only replace the member's value,
						// never clear it. An empty string on the wire still overwrites an earlier
						// value with "".
						if(text != null) value.version = text;
						break;
					}
					// Unknown field numbers are skipped according to their wire type, so data that
					// carries extra fields still decodes, and those extra fields are dropped.
					default: reader.SkipField(); break;
				}
			}
			// An empty sub-message, or a stream with no fields, never enters the loop. This
			// fallback still hands back a fresh registered instance, so Deserialize returns an
			// object for this key and not null.
			if(value == null) {
				value = new AttackPayload();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.AvatarPayload
		private static void WriteAvatarPayload(AvatarPayload value, ProtoWriter writer) {
			// Same shape as AttackPayload but with a different layout: user is field 1 and version
			// is field 2. A sender that uses AttackPayload's version number 5 here would have that
			// field skipped by the reader.
			if(value.GetType() != typeof(AvatarPayload)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(AvatarPayload), value.GetType());
			if(value.user != null) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.user, writer);
				WriteUser(value.user, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			if(value.version != null) {
				ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
				ProtoWriter.WriteString(value.version, writer);
			}
		}
		/// <summary>
		/// Reads user from field 1 by merging into any existing user, and version from field 2.
		/// Everything else is skipped.
		/// </summary>
		private static AvatarPayload ReadAvatarPayload(AvatarPayload value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new AvatarPayload();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.user, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.user = user;
						break;
					}
					case 2: {
						string text = reader.ReadString();
						if(text != null) value.version = text;
						break;
					}
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new AvatarPayload();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.BattleLog
		private static void WriteBattleLog(BattleLog value, ProtoWriter writer) {
			// BattleLog has no nested message. Its eleven fields are either strings, skipped when
			// null, or numbers and a flag, skipped when zero or false. A log entry with every
			// member at its default therefore encodes to zero bytes.
			if(value.GetType() != typeof(BattleLog)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(BattleLog), value.GetType());
			if(value.id != 0) {
				ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.id, writer);
			}
			if(value.userId != null) {
				ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
				ProtoWriter.WriteString(value.userId, writer);
			}
			if(value.userName != null) {
				ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
				ProtoWriter.WriteString(value.userName, writer);
			}
			if(value.target != null) {
				ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
				ProtoWriter.WriteString(value.target, writer);
			}
			if(value.type != 0) {
				ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.type, writer);
			}
			if(value.result != 0) {
				ProtoWriter.WriteFieldHeader(6, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.result, writer);
			}
			// time is a 64-bit value written as a varint, so small values stay short while large
			// timestamps take more bytes. Zero is left out like the other numeric defaults.
			if(value.time != 0L) {
				ProtoWriter.WriteFieldHeader(7, WireType.Variant, writer);
				ProtoWriter.WriteInt64(value.time, writer);
			}
			if(value.socialId != null) {
				ProtoWriter.WriteFieldHeader(8, WireType.String, writer);
				ProtoWriter.WriteString(value.socialId, writer);
			}
			// canRevenge follows the bool rule: only true is written, as header 0x48 for field 9
			// followed by 0x01.
			if(value.canRevenge) {
				ProtoWriter.WriteFieldHeader(9, WireType.Variant, writer);
				ProtoWriter.WriteBoolean(value.canRevenge, writer);
			}
			if(value.xp != 0) {
				ProtoWriter.WriteFieldHeader(10, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.xp, writer);
			}
			if(value.avatar != 0) {
				ProtoWriter.WriteFieldHeader(11, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.avatar, writer);
			}
		}
		/// <summary>
		/// Decodes a BattleLog. It is reached both through Deserialize with key 2 and from ReadUser
		/// for each entry of a user's battleLog list. In the list case value is null and every
		/// entry becomes a new object.
		/// </summary>
		private static BattleLog ReadBattleLog(BattleLog value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new BattleLog();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: value.id = reader.ReadInt32(); break;
					case 2: {
						string text = reader.ReadString();
						if(text != null) value.userId = text;
						break;
					}
					case 3: {
						string text = reader.ReadString();
						if(text != null) value.userName = text;
						break;
					}
					case 4: {
						string text = reader.ReadString();
						if(text != null) value.target = text;
						break;
					}
					case 5: value.type = reader.ReadInt32(); break;
					case 6: value.result = reader.ReadInt32(); break;
					// Read as a 64-bit varint to match WriteInt64 on the write side. Reading it
					// with ReadInt32 would not fit values above the 32-bit range.
					case 7: value.time = reader.ReadInt64(); break;
					case 8: {
						string text = reader.ReadString();
						if(text != null) value.socialId = text;
						break;
					}
					case 9: value.canRevenge = reader.ReadBoolean(); break;
					case 10: value.xp = reader.ReadInt32(); break;
					case 11: value.avatar = reader.ReadInt32(); break;
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new BattleLog();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.BuyPayload
		private static void WriteBuyPayload(BuyPayload value, ProtoWriter writer) {
			if(value.GetType() != typeof(BuyPayload)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(BuyPayload), value.GetType());
			if(value.user != null) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.user, writer);
				WriteUser(value.user, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			if(value.selection != 0) {
				ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.selection, writer);
			}
			// Each Prices element is written as its own field 3 entry with its own header and
			// length prefix; the list is not packed. A null list writes nothing. An empty list
			// also writes nothing, so after a round trip the reader never assigns prices and the
			// field keeps whatever a new BuyPayload holds.
			if(value.prices != null) {
				foreach(Prices item in value.prices) {
					// For two elements the output is 0x1A, length, bytes of the first, then 0x1A,
					// length, bytes of the second. 0x1A is (3 << 3) | 2.
					ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
					SubItemToken token = ProtoWriter.StartSubItem(item, writer);
					WritePrices(item, writer);
					ProtoWriter.EndSubItem(token, writer);
				}
			}
			if(value.version != null) {
				ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
				ProtoWriter.WriteString(value.version, writer);
			}
		}
		private static BuyPayload ReadBuyPayload(BuyPayload value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new BuyPayload();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.user, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.user = user;
						break;
					}
					case 2: value.selection = reader.ReadInt32(); break;
					// Entries with the same field number that follow each other are collected into
					// one new list. The do-while reads the first entry, whose header is already
					// consumed, then keeps going while the next header is also field 3. The list
					// replaces value.prices instead of appending to it. If other fields sit
					// between two runs of field 3, the later run's list is the one that remains.
					case 3: {
						List<Prices> list = new List<Prices>();
						// The field number is captured before the loop because TryReadFieldHeader
						// compares the next header with it. A next header with a different number
						// is left unread for the outer while loop to handle.
						int fieldNumber = reader.FieldNumber;
						do {
							SubItemToken token = ProtoReader.StartSubItem(reader);
							// Each element is read with a null target so that every list entry is
							// a separate Prices object. No element is merged into another.
							Prices item = ReadPrices(null, reader);
							ProtoReader.EndSubItem(token, reader);
							list.Add(item);
						} while(reader.TryReadFieldHeader(fieldNumber));
						value.prices = list;
						break;
					}
					case 4: {
						string text = reader.ReadString();
						if(text != null) value.version = text;
						break;
					}
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new BuyPayload();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.CountryPayload
		private static void WriteCountryPayload(CountryPayload value, ProtoWriter writer) {
			// Same two-field layout as AvatarPayload: the nested user is field 1 and the version
			// string is field 2.
			if(value.GetType() != typeof(CountryPayload)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(CountryPayload), value.GetType());
			if(value.user != null) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.user, writer);
				WriteUser(value.user, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			if(value.version != null) {
				ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
				ProtoWriter.WriteString(value.version, writer);
			}
		}
		/// <summary>
		/// Mirror of the writer. Field 1 merges into the existing user, field 2 overwrites version
		/// if present, and other numbers are skipped.
		/// </summary>
		private static CountryPayload ReadCountryPayload(CountryPayload value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new CountryPayload();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.user, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.user = user;
						break;
					}
					case 2: {
						string text = reader.ReadString();
						if(text != null) value.version = text;
						break;
					}
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new CountryPayload();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.DevicePayload
		private static void WriteDevicePayload(DevicePayload value, ProtoWriter writer) {
			// After the nested user, all four remaining fields are strings written in ascending
			// field order. Each is skipped when null and written even when empty.
			if(value.GetType() != typeof(DevicePayload)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(DevicePayload), value.GetType());
			if(value.user != null) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.user, writer);
				WriteUser(value.user, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			if(value.deviceId != null) {
				ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
				ProtoWriter.WriteString(value.deviceId, writer);
			}
			if(value.type != null) {
				ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
				ProtoWriter.WriteString(value.type, writer);
			}
			if(value.version != null) {
				ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
				ProtoWriter.WriteString(value.version, writer);
			}
			if(value.token != null) {
				ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
				ProtoWriter.WriteString(value.token, writer);
			}
		}
		/// <summary>
		/// Decodes the device fields. Field 3 fills the member named type, a string here, unlike
		/// the integer type in BattleLog, so the wire type for field 3 differs between the two
		/// messages.
		/// </summary>
		private static DevicePayload ReadDevicePayload(DevicePayload value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new DevicePayload();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.user, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.user = user;
						break;
					}
					case 2: {
						string text = reader.ReadString();
						if(text != null) value.deviceId = text;
						break;
					}
					case 3: {
						string text = reader.ReadString();
						if(text != null) value.type = text;
						break;
					}
					case 4: {
						string text = reader.ReadString();
						if(text != null) value.version = text;
						break;
					}
					case 5: {
						string text = reader.ReadString();
						if(text != null) value.token = text;
						break;
					}
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new DevicePayload();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.EmailPayload
		private static void WriteEmailPayload(EmailPayload value, ProtoWriter writer) {
			// Same two-field layout as AvatarPayload: the user is field 1 and the version is field
			// 2.
			if(value.GetType() != typeof(EmailPayload)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(EmailPayload), value.GetType());
			if(value.user != null) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.user, writer);
				WriteUser(value.user, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			if(value.version != null) {
				ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
				ProtoWriter.WriteString(value.version, writer);
			}
		}
		/// <summary>
		/// Field 1 merges into the existing user and field 2 replaces version. Any other number is
		/// skipped.
		/// </summary>
		private static EmailPayload ReadEmailPayload(EmailPayload value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new EmailPayload();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.user, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.user = user;
						break;
					}
					case 2: {
						string text = reader.ReadString();
						if(text != null) value.version = text;
						break;
					}
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new EmailPayload();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.Error
		private static void WriteError(Error value, ProtoWriter writer) {
			// Unlike the payload messages, Error puts the numeric id first and the nested user
			// last, as field 3. Any code that reads the user from an encoded Error has to look at
			// field 3, not field 1.
			if(value.GetType() != typeof(Error)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Error), value.GetType());
			if(value.id != 0) {
				ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.id, writer);
			}
			if(value.description != null) {
				ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
				ProtoWriter.WriteString(value.description, writer);
			}
			if(value.user != null) {
				ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.user, writer);
				WriteUser(value.user, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
		}
		/// <summary>
		/// Decodes an Error. Field 3 is the nested user, read through the same StartSubItem,
		/// ReadUser and EndSubItem sequence used for field 1 elsewhere.
		/// </summary>
		private static Error ReadError(Error value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new Error();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: value.id = reader.ReadInt32(); break;
					case 2: {
						string text = reader.ReadString();
						if(text != null) value.description = text;
						break;
					}
					case 3: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.user, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.user = user;
						break;
					}
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new Error();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.EventPayload
		private static void WriteEventPayload(EventPayload value, ProtoWriter writer) {
			if(value.GetType() != typeof(EventPayload)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(EventPayload), value.GetType());
			if(value.user != null) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.user, writer);
				WriteUser(value.user, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			if(value.type != null) {
				ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
				ProtoWriter.WriteString(value.type, writer);
			}
			if(value.origin != null) {
				ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
				ProtoWriter.WriteString(value.origin, writer);
			}
			// Each string in parameters becomes its own field 4 entry. A null entry inside the
			// list is passed straight to WriteString without a check, unlike the single string
			// fields, which are guarded by a null test.
			if(value.parameters != null) {
				foreach(string item in value.parameters) {
					ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
					ProtoWriter.WriteString(item, writer);
				}
			}
			if(value.version != null) {
				ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
				ProtoWriter.WriteString(value.version, writer);
			}
		}
		private static EventPayload ReadEventPayload(EventPayload value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new EventPayload();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.user, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.user = user;
						break;
					}
					case 2: {
						string text = reader.ReadString();
						if(text != null) value.type = text;
						break;
					}
					case 3: {
						string text = reader.ReadString();
						if(text != null) value.origin = text;
						break;
					}
					case 4: {
						List<string> list = new List<string>();
						int fieldNumber = reader.FieldNumber;
						// Collects consecutive field 4 strings into a fresh list. With no null
						// check here, whatever ReadString returns for each entry is added as is.
						// Like the message lists, the new list replaces any earlier parameters.
						do list.Add(reader.ReadString()); while(reader.TryReadFieldHeader(fieldNumber));
						value.parameters = list;
						break;
					}
					case 5: {
						string text = reader.ReadString();
						if(text != null) value.version = text;
						break;
					}
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new EventPayload();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.FbConnectPayload
		private static void WriteFbConnectPayload(FbConnectPayload value, ProtoWriter writer) {
			// Same two-field layout as AvatarPayload: the user is field 1 and the version is field
			// 2.
			if(value.GetType() != typeof(FbConnectPayload)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(FbConnectPayload), value.GetType());
			if(value.user != null) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.user, writer);
				WriteUser(value.user, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			if(value.version != null) {
				ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
				ProtoWriter.WriteString(value.version, writer);
			}
		}
		/// <summary>
		/// Merges a user from field 1 and reads version from field 2. Other numbers are skipped.
		/// </summary>
		private static FbConnectPayload ReadFbConnectPayload(FbConnectPayload value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new FbConnectPayload();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.user, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.user = user;
						break;
					}
					case 2: {
						string text = reader.ReadString();
						if(text != null) value.version = text;
						break;
					}
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new FbConnectPayload();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.GoogleAnalyticsPayload
		private static void WriteGoogleAnalyticsPayload(GoogleAnalyticsPayload value, ProtoWriter writer) {
			// After user and version, the remaining fields are plain integers and two strings,
			// each skipped at its default. A negative int is still written as a varint, which
			// takes ten bytes because it is sign-extended to 64 bits.
			if(value.GetType() != typeof(GoogleAnalyticsPayload)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(GoogleAnalyticsPayload), value.GetType());
			if(value.user != null) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.user, writer);
				WriteUser(value.user, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			if(value.version != null) {
				ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
				ProtoWriter.WriteString(value.version, writer);
			}
			if(value.averageSessionLength != 0) {
				ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.averageSessionLength, writer);
			}
			if(value.churnProbability != 0) {
				ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.churnProbability, writer);
			}
			if(value.daysSinceLastPlayed != 0) {
				ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.daysSinceLastPlayed, writer);
			}
			if(value.deviceId != null) {
				ProtoWriter.WriteFieldHeader(6, WireType.String, writer);
				ProtoWriter.WriteString(value.deviceId, writer);
			}
			if(value.googlePlayId != null) {
				ProtoWriter.WriteFieldHeader(7, WireType.String, writer);
				ProtoWriter.WriteString(value.googlePlayId, writer);
			}
			if(value.numberOfPurchases != 0) {
				ProtoWriter.WriteFieldHeader(8, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.numberOfPurchases, writer);
			}
			if(value.numberOfSessions != 0) {
				ProtoWriter.WriteFieldHeader(9, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.numberOfSessions, writer);
			}
			if(value.sessionPercentile != 0) {
				ProtoWriter.WriteFieldHeader(10, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.sessionPercentile, writer);
			}
			if(value.spendPercentile != 0) {
				ProtoWriter.WriteFieldHeader(11, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.spendPercentile, writer);
			}
			if(value.spendProbability != 0) {
				ProtoWriter.WriteFieldHeader(12, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.spendProbability, writer);
			}
		}
		/// <summary>
		/// Decodes the analytics fields one to one by number. Integer fields come back as written,
		/// and any field missing from the stream keeps the value of the target instance.
		/// </summary>
		private static GoogleAnalyticsPayload ReadGoogleAnalyticsPayload(GoogleAnalyticsPayload value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new GoogleAnalyticsPayload();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.user, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.user = user;
						break;
					}
					case 2: {
						string text = reader.ReadString();
						if(text != null) value.version = text;
						break;
					}
					case 3: value.averageSessionLength = reader.ReadInt32(); break;
					case 4: value.churnProbability = reader.ReadInt32(); break;
					case 5: value.daysSinceLastPlayed = reader.ReadInt32(); break;
					case 6: {
						string text = reader.ReadString();
						if(text != null) value.deviceId = text;
						break;
					}
					case 7: {
						string text = reader.ReadString();
						if(text != null) value.googlePlayId = text;
						break;
					}
					case 8: value.numberOfPurchases = reader.ReadInt32(); break;
					case 9: value.numberOfSessions = reader.ReadInt32(); break;
					case 10: value.sessionPercentile = reader.ReadInt32(); break;
					case 11: value.spendPercentile = reader.ReadInt32(); break;
					case 12: value.spendProbability = reader.ReadInt32(); break;
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new GoogleAnalyticsPayload();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.InfoPayload
		private static void WriteInfoPayload(InfoPayload value, ProtoWriter writer) {
			if(value.GetType() != typeof(InfoPayload)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(InfoPayload), value.GetType());
			if(value.user != null) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.user, writer);
				WriteUser(value.user, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			// targets is a repeated nested message under field 2. Each User is framed separately,
			// so the reader sees the same header once per element.
			if(value.targets != null) {
				foreach(User item in value.targets) {
					ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
					SubItemToken token = ProtoWriter.StartSubItem(item, writer);
					WriteUser(item, writer);
					ProtoWriter.EndSubItem(token, writer);
				}
			}
			if(value.version != null) {
				ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
				ProtoWriter.WriteString(value.version, writer);
			}
		}
		/// <summary>
		/// Field 2 builds a new list of independently read User objects. Unlike the single user in
		/// field 1, these elements are never merged into an existing instance.
		/// </summary>
		private static InfoPayload ReadInfoPayload(InfoPayload value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new InfoPayload();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.user, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.user = user;
						break;
					}
					case 2: {
						List<User> list = new List<User>();
						int fieldNumber = reader.FieldNumber;
						do {
							SubItemToken token = ProtoReader.StartSubItem(reader);
							User item = ReadUser(null, reader);
							ProtoReader.EndSubItem(token, reader);
							list.Add(item);
						} while(reader.TryReadFieldHeader(fieldNumber));
						value.targets = list;
						break;
					}
					case 3: {
						string text = reader.ReadString();
						if(text != null) value.version = text;
						break;
					}
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new InfoPayload();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.InvitePayload
		private static void WriteInvitePayload(InvitePayload value, ProtoWriter writer) {
			if(value.GetType() != typeof(InvitePayload)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(InvitePayload), value.GetType());
			if(value.user != null) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.user, writer);
				WriteUser(value.user, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			if(value.targets != null) {
				foreach(User item in value.targets) {
					ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
					SubItemToken token = ProtoWriter.StartSubItem(item, writer);
					WriteUser(item, writer);
					ProtoWriter.EndSubItem(token, writer);
				}
			}
			if(value.version != null) {
				ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
				ProtoWriter.WriteString(value.version, writer);
			}
			// all follows the boolean rule: false is not written, so a reader merging into an
			// existing instance where all is true would leave it true.
			if(value.all) {
				ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
				ProtoWriter.WriteBoolean(value.all, writer);
			}
			if(value.channel != null) {
				ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
				ProtoWriter.WriteString(value.channel, writer);
			}
		}
		/// <summary>
		/// Decodes user, the targets list, version, the all flag and channel. The list is rebuilt
		/// on every run of field 2, while single fields merge or overwrite.
		/// </summary>
		private static InvitePayload ReadInvitePayload(InvitePayload value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new InvitePayload();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.user, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.user = user;
						break;
					}
					case 2: {
						List<User> list = new List<User>();
						int fieldNumber = reader.FieldNumber;
						do {
							SubItemToken token = ProtoReader.StartSubItem(reader);
							User item = ReadUser(null, reader);
							ProtoReader.EndSubItem(token, reader);
							list.Add(item);
						} while(reader.TryReadFieldHeader(fieldNumber));
						value.targets = list;
						break;
					}
					case 3: {
						string text = reader.ReadString();
						if(text != null) value.version = text;
						break;
					}
					case 4: value.all = reader.ReadBoolean(); break;
					case 5: {
						string text = reader.ReadString();
						if(text != null) value.channel = text;
						break;
					}
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new InvitePayload();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.LoginPayload
		private static void WriteLoginPayload(LoginPayload value, ProtoWriter writer) {
			// Field numbers 2, 7, 9 and 10 are not used by this message. The remaining fields are
			// written in ascending order from 1 to 13.
			if(value.GetType() != typeof(LoginPayload)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(LoginPayload), value.GetType());
			if(value.user != null) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.user, writer);
				WriteUser(value.user, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			// serverTime uses field 3 with a 64-bit varint. A zero time is left out of the stream.
			if(value.serverTime != 0L) {
				ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
				ProtoWriter.WriteInt64(value.serverTime, writer);
			}
			if(value.targets != null) {
				foreach(User item in value.targets) {
					ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
					SubItemToken token = ProtoWriter.StartSubItem(item, writer);
					WriteUser(item, writer);
					ProtoWriter.EndSubItem(token, writer);
				}
			}
			// stealMain is a second nested User under its own field number 5, framed in the same
			// length-prefixed way as user.
			if(value.stealMain != null) {
				ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.stealMain, writer);
				WriteUser(value.stealMain, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			// prices is a repeated Prices message under field 6, one framed sub-item per element,
			// in list order.
			if(value.prices != null) {
				foreach(Prices item in value.prices) {
					ProtoWriter.WriteFieldHeader(6, WireType.String, writer);
					SubItemToken token = ProtoWriter.StartSubItem(item, writer);
					WritePrices(item, writer);
					ProtoWriter.EndSubItem(token, writer);
				}
			}
			if(value.version != null) {
				ProtoWriter.WriteFieldHeader(8, WireType.String, writer);
				ProtoWriter.WriteString(value.version, writer);
			}
			if(value.fbToken != null) {
				ProtoWriter.WriteFieldHeader(11, WireType.String, writer);
				ProtoWriter.WriteString(value.fbToken, writer);
			}
			// friends is a repeated string under field 12. Every string gets its own header byte
			// 0x62, which is (12 << 3) | 2.
			if(value.friends != null) {
				foreach(string item in value.friends) {
					ProtoWriter.WriteFieldHeader(12, WireType.String, writer);
					ProtoWriter.WriteString(item, writer);
				}
			}
			if(value.active) {
				ProtoWriter.WriteFieldHeader(13, WireType.Variant, writer);
				ProtoWriter.WriteBoolean(value.active, writer);
			}
		}
		/// <summary>
		/// Decodes a LoginPayload with three kinds of field: single nested users that merge (1 and
		/// 5), lists rebuilt from consecutive runs (4, 6 and 12), and scalars (3, 8, 11 and 13).
		/// Field numbers this switch does not know, including the unused 2, 7, 9 and 10, fall
		/// through to SkipField.
		/// </summary>
		private static LoginPayload ReadLoginPayload(LoginPayload value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new LoginPayload();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.user, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.user = user;
						break;
					}
					case 3: value.serverTime = reader.ReadInt64(); break;
					case 4: {
						List<User> list = new List<User>();
						int fieldNumber = reader.FieldNumber;
						do {
							SubItemToken token = ProtoReader.StartSubItem(reader);
							User item = ReadUser(null, reader);
							ProtoReader.EndSubItem(token, reader);
							list.Add(item);
						} while(reader.TryReadFieldHeader(fieldNumber));
						value.targets = list;
						break;
					}
					case 5: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						// Passing value.stealMain merges the incoming user into an existing
						// stealMain instead of creating a new one, the same way field 1 treats
						// user.
						User user = ReadUser(value.stealMain, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.stealMain = user;
						break;
					}
					case 6: {
						List<Prices> list = new List<Prices>();
						int fieldNumber = reader.FieldNumber;
						do {
							SubItemToken token = ProtoReader.StartSubItem(reader);
							Prices item = ReadPrices(null, reader);
							ProtoReader.EndSubItem(token, reader);
							list.Add(item);
						} while(reader.TryReadFieldHeader(fieldNumber));
						value.prices = list;
						break;
					}
					case 8: {
						string text = reader.ReadString();
						if(text != null) value.version = text;
						break;
					}
					case 11: {
						string text = reader.ReadString();
						if(text != null) value.fbToken = text;
						break;
					}
					case 12: {
						List<string> list = new List<string>();
						int fieldNumber = reader.FieldNumber;
						// Reads consecutive field 12 strings into a new friends list. A break in
						// the run, or a later repeat of field 12, starts another list that
						// replaces this one.
						do list.Add(reader.ReadString()); while(reader.TryReadFieldHeader(fieldNumber));
						value.friends = list;
						break;
					}
					case 13: value.active = reader.ReadBoolean(); break;
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new LoginPayload();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.NamePayload
		private static void WriteNamePayload(NamePayload value, ProtoWriter writer) {
			// Same two-field layout as AvatarPayload: the user is field 1 and the version is field
			// 2.
			if(value.GetType() != typeof(NamePayload)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(NamePayload), value.GetType());
			if(value.user != null) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.user, writer);
				WriteUser(value.user, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			if(value.version != null) {
				ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
				ProtoWriter.WriteString(value.version, writer);
			}
		}
		/// <summary>
		/// Field 1 merges into user and field 2 overwrites version. Everything else is skipped.
		/// </summary>
		private static NamePayload ReadNamePayload(NamePayload value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new NamePayload();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.user, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.user = user;
						break;
					}
					case 2: {
						string text = reader.ReadString();
						if(text != null) value.version = text;
						break;
					}
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new NamePayload();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.News
		private static void WriteNews(News value, ProtoWriter writer) {
			if(value.GetType() != typeof(News)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(News), value.GetType());
			// ids are written unpacked: every integer gets its own header. For ids [1, 2] the
			// bytes are 0x08 0x01 0x08 0x02, where 0x08 is field 1 as a varint.
			if(value.ids != null) {
				foreach(int item in value.ids) {
					ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
					ProtoWriter.WriteInt32(item, writer);
				}
			}
		}
		/// <summary>
		/// Decodes News, whose only field is the integer list in field 1. An empty or missing list
		/// still produces a News object with ids untouched.
		/// </summary>
		private static News ReadNews(News value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new News();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						List<int> list = new List<int>();
						// The reader accepts both encodings of a repeated integer. A varint header
						// means the unpacked form, where consecutive field 1 entries are read one
						// by one.
						if(reader.WireType != WireType.String) {
							int fieldNumber = reader.FieldNumber;
							do list.Add(reader.ReadInt32()); while(reader.TryReadFieldHeader(fieldNumber));
						} else {
							// A length-delimited header means the packed form: one sub-item
							// holding bare varints. HasSubValue keeps reading until that
							// sub-item's length is used up. For ids [1, 2] packed, the bytes 0x0A
							// 0x02 0x01 0x02 give the same list as the unpacked form.
							SubItemToken token = ProtoReader.StartSubItem(reader);
							while(ProtoReader.HasSubValue(WireType.Variant, reader)) list.Add(reader.ReadInt32());
							ProtoReader.EndSubItem(token, reader);
						}
						value.ids = list;
						break;
					}
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new News();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.PreferenceData
		private static void WritePreferenceData(PreferenceData value, ProtoWriter writer) {
			// Five optional strings with no nested message. Only null members are left out; empty
			// strings are written.
			if(value.GetType() != typeof(PreferenceData)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(PreferenceData), value.GetType());
			if(value.id != null) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				ProtoWriter.WriteString(value.id, writer);
			}
			if(value.socialId != null) {
				ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
				ProtoWriter.WriteString(value.socialId, writer);
			}
			if(value.lastSocialId != null) {
				ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
				ProtoWriter.WriteString(value.lastSocialId, writer);
			}
			if(value.lastName != null) {
				ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
				ProtoWriter.WriteString(value.lastName, writer);
			}
			if(value.lastId != null) {
				ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
				ProtoWriter.WriteString(value.lastId, writer);
			}
		}
		/// <summary>
		/// Each of the five string fields is overwritten only when present, so merging into an
		/// existing PreferenceData keeps any member the stream does not mention.
		/// </summary>
		private static PreferenceData ReadPreferenceData(PreferenceData value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new PreferenceData();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						string text = reader.ReadString();
						if(text != null) value.id = text;
						break;
					}
					case 2: {
						string text = reader.ReadString();
						if(text != null) value.socialId = text;
						break;
					}
					case 3: {
						string text = reader.ReadString();
						if(text != null) value.lastSocialId = text;
						break;
					}
					case 4: {
						string text = reader.ReadString();
						if(text != null) value.lastName = text;
						break;
					}
					case 5: {
						string text = reader.ReadString();
						if(text != null) value.lastId = text;
						break;
					}
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new PreferenceData();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.Prices
		private static void WritePrices(Prices value, ProtoWriter writer) {
			if(value.GetType() != typeof(Prices)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Prices), value.GetType());
			// Prices carries a single repeated integer, written unpacked like News.ids. It is used
			// on its own through key 17 and also as a nested element in BuyPayload, LoginPayload
			// and RepairPayload.
			if(value.prices != null) {
				foreach(int item in value.prices) {
					ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
					ProtoWriter.WriteInt32(item, writer);
				}
			}
		}
		/// <summary>
		/// Decodes one Prices message, accepting both packed and unpacked forms of field 1. Callers
		/// that read list elements pass null and bracket the call with StartSubItem and EndSubItem,
		/// so the loop ends at that element's length boundary.
		/// </summary>
		private static Prices ReadPrices(Prices value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new Prices();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						List<int> list = new List<int>();
						if(reader.WireType != WireType.String) {
							int fieldNumber = reader.FieldNumber;
							do list.Add(reader.ReadInt32()); while(reader.TryReadFieldHeader(fieldNumber));
						} else {
							SubItemToken token = ProtoReader.StartSubItem(reader);
							while(ProtoReader.HasSubValue(WireType.Variant, reader)) list.Add(reader.ReadInt32());
							ProtoReader.EndSubItem(token, reader);
						}
						value.prices = list;
						break;
					}
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new Prices();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.PurchasePayload
		private static void WritePurchasePayload(PurchasePayload value, ProtoWriter writer) {
			// Besides user and version, this message carries two free-form strings, payload and
			// origin, each written only when non-null.
			if(value.GetType() != typeof(PurchasePayload)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(PurchasePayload), value.GetType());
			if(value.user != null) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.user, writer);
				WriteUser(value.user, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			if(value.payload != null) {
				ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
				ProtoWriter.WriteString(value.payload, writer);
			}
			if(value.origin != null) {
				ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
				ProtoWriter.WriteString(value.origin, writer);
			}
			if(value.version != null) {
				ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
				ProtoWriter.WriteString(value.version, writer);
			}
		}
		/// <summary>
		/// Mirrors the writer: user merges from field 1, and fields 2 to 4 overwrite their strings
		/// when present.
		/// </summary>
		private static PurchasePayload ReadPurchasePayload(PurchasePayload value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new PurchasePayload();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.user, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.user = user;
						break;
					}
					case 2: {
						string text = reader.ReadString();
						if(text != null) value.payload = text;
						break;
					}
					case 3: {
						string text = reader.ReadString();
						if(text != null) value.origin = text;
						break;
					}
					case 4: {
						string text = reader.ReadString();
						if(text != null) value.version = text;
						break;
					}
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new PurchasePayload();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.RankingPayload
		private static void WriteRankingPayload(RankingPayload value, ProtoWriter writer) {
			if(value.GetType() != typeof(RankingPayload)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(RankingPayload), value.GetType());
			if(value.user != null) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.user, writer);
				WriteUser(value.user, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			// Two separate User lists are written under fields 2 and 4, with version between them
			// as field 3, so the output stays in ascending field order.
			if(value.ranking != null) {
				foreach(User item in value.ranking) {
					ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
					SubItemToken token = ProtoWriter.StartSubItem(item, writer);
					WriteUser(item, writer);
					ProtoWriter.EndSubItem(token, writer);
				}
			}
			if(value.version != null) {
				ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
				ProtoWriter.WriteString(value.version, writer);
			}
			if(value.targets != null) {
				foreach(User item in value.targets) {
					ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
					SubItemToken token = ProtoWriter.StartSubItem(item, writer);
					WriteUser(item, writer);
					ProtoWriter.EndSubItem(token, writer);
				}
			}
		}
		/// <summary>
		/// ranking and targets are decoded by identical loops that differ only in the field number
		/// and the member they assign. Each builds a new list from consecutive entries of its own
		/// number.
		/// </summary>
		private static RankingPayload ReadRankingPayload(RankingPayload value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new RankingPayload();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.user, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.user = user;
						break;
					}
					case 2: {
						List<User> list = new List<User>();
						int fieldNumber = reader.FieldNumber;
						do {
							SubItemToken token = ProtoReader.StartSubItem(reader);
							User item = ReadUser(null, reader);
							ProtoReader.EndSubItem(token, reader);
							list.Add(item);
						} while(reader.TryReadFieldHeader(fieldNumber));
						value.ranking = list;
						break;
					}
					case 3: {
						string text = reader.ReadString();
						if(text != null) value.version = text;
						break;
					}
					case 4: {
						List<User> list = new List<User>();
						int fieldNumber = reader.FieldNumber;
						do {
							SubItemToken token = ProtoReader.StartSubItem(reader);
							User item = ReadUser(null, reader);
							ProtoReader.EndSubItem(token, reader);
							list.Add(item);
						} while(reader.TryReadFieldHeader(fieldNumber));
						value.targets = list;
						break;
					}
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new RankingPayload();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.RatePayload
		private static void WriteRatePayload(RatePayload value, ProtoWriter writer) {
			// Same two-field layout as AvatarPayload: the user is field 1 and the version is field
			// 2.
			if(value.GetType() != typeof(RatePayload)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(RatePayload), value.GetType());
			if(value.user != null) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.user, writer);
				WriteUser(value.user, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			if(value.version != null) {
				ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
				ProtoWriter.WriteString(value.version, writer);
			}
		}
		/// <summary>
		/// Field 1 merges into user and field 2 overwrites version. Other numbers are skipped.
		/// </summary>
		private static RatePayload ReadRatePayload(RatePayload value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new RatePayload();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.user, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.user = user;
						break;
					}
					case 2: {
						string text = reader.ReadString();
						if(text != null) value.version = text;
						break;
					}
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new RatePayload();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.RepairPayload
		private static void WriteRepairPayload(RepairPayload value, ProtoWriter writer) {
			if(value.GetType() != typeof(RepairPayload)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(RepairPayload), value.GetType());
			if(value.user != null) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.user, writer);
				WriteUser(value.user, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			if(value.selection != 0) {
				ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.selection, writer);
			}
			if(value.version != null) {
				ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
				ProtoWriter.WriteString(value.version, writer);
			}
			// The prices list comes last as field 4, after version as field 3. This differs from
			// BuyPayload, where prices is field 3 and version field 4, so the two payloads are not
			// interchangeable on the wire.
			if(value.prices != null) {
				foreach(Prices item in value.prices) {
					ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
					SubItemToken token = ProtoWriter.StartSubItem(item, writer);
					WritePrices(item, writer);
					ProtoWriter.EndSubItem(token, writer);
				}
			}
		}
		/// <summary>
		/// Decodes user, selection, version and the repeated prices list. Each Prices element is
		/// read into its own new object.
		/// </summary>
		private static RepairPayload ReadRepairPayload(RepairPayload value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new RepairPayload();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.user, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.user = user;
						break;
					}
					case 2: value.selection = reader.ReadInt32(); break;
					case 3: {
						string text = reader.ReadString();
						if(text != null) value.version = text;
						break;
					}
					case 4: {
						List<Prices> list = new List<Prices>();
						int fieldNumber = reader.FieldNumber;
						do {
							SubItemToken token = ProtoReader.StartSubItem(reader);
							Prices item = ReadPrices(null, reader);
							ProtoReader.EndSubItem(token, reader);
							list.Add(item);
						} while(reader.TryReadFieldHeader(fieldNumber));
						value.prices = list;
						break;
					}
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new RepairPayload();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.RevengePayload
		private static void WriteRevengePayload(RevengePayload value, ProtoWriter writer) {
			// Shares its numbering with TargetPayload: user 1, bonusZone 2, success 3, selection
			// 4, nested target 5, version 6. The first four also match AttackPayload, but version
			// moves from 5 to 6 to make room for target.
			if(value.GetType() != typeof(RevengePayload)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(RevengePayload), value.GetType());
			if(value.user != null) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.user, writer);
				WriteUser(value.user, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			if(value.bonusZone != 0) {
				ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.bonusZone, writer);
			}
			if(value.success) {
				ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
				ProtoWriter.WriteBoolean(value.success, writer);
			}
			if(value.selection != 0) {
				ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.selection, writer);
			}
			// target is a full nested User framed like user. A null target writes nothing.
			if(value.target != null) {
				ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.target, writer);
				WriteUser(value.target, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			if(value.version != null) {
				ProtoWriter.WriteFieldHeader(6, WireType.String, writer);
				ProtoWriter.WriteString(value.version, writer);
			}
		}
		/// <summary>
		/// Both nested users, fields 1 and 5, are merged into the existing user and target objects
		/// when present, and created otherwise.
		/// </summary>
		private static RevengePayload ReadRevengePayload(RevengePayload value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new RevengePayload();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.user, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.user = user;
						break;
					}
					case 2: value.bonusZone = reader.ReadInt32(); break;
					case 3: value.success = reader.ReadBoolean(); break;
					case 4: value.selection = reader.ReadInt32(); break;
					case 5: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.target, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.target = user;
						break;
					}
					case 6: {
						string text = reader.ReadString();
						if(text != null) value.version = text;
						break;
					}
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new RevengePayload();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.RewardPayload
		private static void WriteRewardPayload(RewardPayload value, ProtoWriter writer) {
			// Three fields: the nested user, an integer result that is skipped when zero, and the
			// version string as field 3.
			if(value.GetType() != typeof(RewardPayload)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(RewardPayload), value.GetType());
			if(value.user != null) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.user, writer);
				WriteUser(value.user, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			if(value.result != 0) {
				ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.result, writer);
			}
			if(value.version != null) {
				ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
				ProtoWriter.WriteString(value.version, writer);
			}
		}
		/// <summary>
		/// Decodes user, result and version. A result of 0 is indistinguishable from no result,
		/// because the writer never emits 0.
		/// </summary>
		private static RewardPayload ReadRewardPayload(RewardPayload value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new RewardPayload();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.user, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.user = user;
						break;
					}
					case 2: value.result = reader.ReadInt32(); break;
					case 3: {
						string text = reader.ReadString();
						if(text != null) value.version = text;
						break;
					}
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new RewardPayload();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.SocialData
		private static void WriteSocialData(SocialData value, ProtoWriter writer) {
			// invitationTime is a 64-bit varint left out when zero, socialNames is one field 2
			// entry per string, and the boolean in field 3 is written only when true.
			if(value.GetType() != typeof(SocialData)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(SocialData), value.GetType());
			if(value.invitationTime != 0L) {
				ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
				ProtoWriter.WriteInt64(value.invitationTime, writer);
			}
			if(value.socialNames != null) {
				foreach(string item in value.socialNames) {
					ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
					ProtoWriter.WriteString(item, writer);
				}
			}
			if(value.allInvitedRewardCollected) {
				ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
				ProtoWriter.WriteBoolean(value.allInvitedRewardCollected, writer);
			}
		}
		/// <summary>
		/// Decodes SocialData. The string list is rebuilt from consecutive field 2 entries and
		/// replaces any existing socialNames.
		/// </summary>
		private static SocialData ReadSocialData(SocialData value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new SocialData();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: value.invitationTime = reader.ReadInt64(); break;
					case 2: {
						List<string> list = new List<string>();
						int fieldNumber = reader.FieldNumber;
						do list.Add(reader.ReadString()); while(reader.TryReadFieldHeader(fieldNumber));
						value.socialNames = list;
						break;
					}
					case 3: value.allInvitedRewardCollected = reader.ReadBoolean(); break;
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new SocialData();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.SpinPayload
		private static void WriteSpinPayload(SpinPayload value, ProtoWriter writer) {
			// Besides user and version, carries a repeated User list as field 2, an integer result
			// as field 3 and a method string as field 4.
			if(value.GetType() != typeof(SpinPayload)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(SpinPayload), value.GetType());
			if(value.user != null) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.user, writer);
				WriteUser(value.user, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			if(value.targets != null) {
				foreach(User item in value.targets) {
					ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
					SubItemToken token = ProtoWriter.StartSubItem(item, writer);
					WriteUser(item, writer);
					ProtoWriter.EndSubItem(token, writer);
				}
			}
			if(value.result != 0) {
				ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.result, writer);
			}
			if(value.method != null) {
				ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
				ProtoWriter.WriteString(value.method, writer);
			}
			if(value.version != null) {
				ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
				ProtoWriter.WriteString(value.version, writer);
			}
		}
		/// <summary>
		/// Field 2 produces a new list of independently decoded users. Fields 3 and 4 overwrite
		/// result and method when present.
		/// </summary>
		private static SpinPayload ReadSpinPayload(SpinPayload value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new SpinPayload();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.user, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.user = user;
						break;
					}
					case 2: {
						List<User> list = new List<User>();
						int fieldNumber = reader.FieldNumber;
						do {
							SubItemToken token = ProtoReader.StartSubItem(reader);
							User item = ReadUser(null, reader);
							ProtoReader.EndSubItem(token, reader);
							list.Add(item);
						} while(reader.TryReadFieldHeader(fieldNumber));
						value.targets = list;
						break;
					}
					case 3: value.result = reader.ReadInt32(); break;
					case 4: {
						string text = reader.ReadString();
						if(text != null) value.method = text;
						break;
					}
					case 5: {
						string text = reader.ReadString();
						if(text != null) value.version = text;
						break;
					}
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new SpinPayload();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.StealPayload
		private static void WriteStealPayload(StealPayload value, ProtoWriter writer) {
			// Combines a nested user, a nested stealMain as field 3, two integer selections,
			// version, a repeated friends string list as field 6 and an integer stolen count as
			// field 7.
			if(value.GetType() != typeof(StealPayload)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(StealPayload), value.GetType());
			if(value.user != null) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.user, writer);
				WriteUser(value.user, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			if(value.selection != 0) {
				ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.selection, writer);
			}
			if(value.stealMain != null) {
				ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.stealMain, writer);
				WriteUser(value.stealMain, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			if(value.userSelection != 0) {
				ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.userSelection, writer);
			}
			if(value.version != null) {
				ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
				ProtoWriter.WriteString(value.version, writer);
			}
			if(value.friends != null) {
				foreach(string item in value.friends) {
					ProtoWriter.WriteFieldHeader(6, WireType.String, writer);
					ProtoWriter.WriteString(item, writer);
				}
			}
			if(value.stolen != 0) {
				ProtoWriter.WriteFieldHeader(7, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.stolen, writer);
			}
		}
		/// <summary>
		/// Decodes all seven StealPayload fields. Both nested users merge into existing objects,
		/// and the friends list is rebuilt from consecutive field 6 entries.
		/// </summary>
		private static StealPayload ReadStealPayload(StealPayload value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new StealPayload();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.user, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.user = user;
						break;
					}
					case 2: value.selection = reader.ReadInt32(); break;
					case 3: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.stealMain, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.stealMain = user;
						break;
					}
					case 4: value.userSelection = reader.ReadInt32(); break;
					case 5: {
						string text = reader.ReadString();
						if(text != null) value.version = text;
						break;
					}
					case 6: {
						List<string> list = new List<string>();
						int fieldNumber = reader.FieldNumber;
						do list.Add(reader.ReadString()); while(reader.TryReadFieldHeader(fieldNumber));
						value.friends = list;
						break;
					}
					case 7: value.stolen = reader.ReadInt32(); break;
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new StealPayload();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.StorePayload
		private static void WriteStorePayload(StorePayload value, ProtoWriter writer) {
			if(value.GetType() != typeof(StorePayload)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(StorePayload), value.GetType());
			if(value.user != null) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.user, writer);
				WriteUser(value.user, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			// Each StoreProduct becomes its own framed field 2 entry, written through
			// WriteStoreProduct, which applies the same exact-type check to each element.
			if(value.products != null) {
				foreach(StoreProduct item in value.products) {
					ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
					SubItemToken token = ProtoWriter.StartSubItem(item, writer);
					WriteStoreProduct(item, writer);
					ProtoWriter.EndSubItem(token, writer);
				}
			}
			if(value.version != null) {
				ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
				ProtoWriter.WriteString(value.version, writer);
			}
		}
		/// <summary>
		/// Field 2 builds a new products list, decoding each element into a fresh StoreProduct.
		/// </summary>
		private static StorePayload ReadStorePayload(StorePayload value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new StorePayload();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.user, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.user = user;
						break;
					}
					case 2: {
						List<StoreProduct> list = new List<StoreProduct>();
						int fieldNumber = reader.FieldNumber;
						do {
							SubItemToken token = ProtoReader.StartSubItem(reader);
							StoreProduct item = ReadStoreProduct(null, reader);
							ProtoReader.EndSubItem(token, reader);
							list.Add(item);
						} while(reader.TryReadFieldHeader(fieldNumber));
						value.products = list;
						break;
					}
					case 3: {
						string text = reader.ReadString();
						if(text != null) value.version = text;
						break;
					}
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new StorePayload();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.StoreProduct
		private static void WriteStoreProduct(StoreProduct value, ProtoWriter writer) {
			// A flat message: two strings, an integer amount, a 64-bit fbId and a location string,
			// each left out at its default.
			if(value.GetType() != typeof(StoreProduct)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(StoreProduct), value.GetType());
			if(value.id != null) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				ProtoWriter.WriteString(value.id, writer);
			}
			if(value.type != null) {
				ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
				ProtoWriter.WriteString(value.type, writer);
			}
			if(value.amount != 0) {
				ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.amount, writer);
			}
			if(value.fbId != 0L) {
				ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
				ProtoWriter.WriteInt64(value.fbId, writer);
			}
			if(value.locationId != null) {
				ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
				ProtoWriter.WriteString(value.locationId, writer);
			}
		}
		/// <summary>
		/// Decodes StoreProduct. fbId is read as Int64 to match the 64-bit write, and amount as
		/// Int32.
		/// </summary>
		private static StoreProduct ReadStoreProduct(StoreProduct value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new StoreProduct();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						string text = reader.ReadString();
						if(text != null) value.id = text;
						break;
					}
					case 2: {
						string text = reader.ReadString();
						if(text != null) value.type = text;
						break;
					}
					case 3: value.amount = reader.ReadInt32(); break;
					case 4: value.fbId = reader.ReadInt64(); break;
					case 5: {
						string text = reader.ReadString();
						if(text != null) value.locationId = text;
						break;
					}
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new StoreProduct();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.TargetPayload
		private static void WriteTargetPayload(TargetPayload value, ProtoWriter writer) {
			// Field layout identical to RevengePayload, so the bytes of one decode field for field
			// as the other. Only the key in the type table tells them apart.
			if(value.GetType() != typeof(TargetPayload)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(TargetPayload), value.GetType());
			if(value.user != null) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.user, writer);
				WriteUser(value.user, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			if(value.bonusZone != 0) {
				ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.bonusZone, writer);
			}
			if(value.success) {
				ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
				ProtoWriter.WriteBoolean(value.success, writer);
			}
			if(value.selection != 0) {
				ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.selection, writer);
			}
			if(value.target != null) {
				ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.target, writer);
				WriteUser(value.target, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			if(value.version != null) {
				ProtoWriter.WriteFieldHeader(6, WireType.String, writer);
				ProtoWriter.WriteString(value.version, writer);
			}
		}
		/// <summary>
		/// Same decoding as RevengePayload: user and target merge into existing objects, and the
		/// scalars overwrite.
		/// </summary>
		private static TargetPayload ReadTargetPayload(TargetPayload value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new TargetPayload();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.user, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.user = user;
						break;
					}
					case 2: value.bonusZone = reader.ReadInt32(); break;
					case 3: value.success = reader.ReadBoolean(); break;
					case 4: value.selection = reader.ReadInt32(); break;
					case 5: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.target, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.target = user;
						break;
					}
					case 6: {
						string text = reader.ReadString();
						if(text != null) value.version = text;
						break;
					}
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new TargetPayload();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.User
		private static void WriteUser(User value, ProtoWriter writer) {
			// The largest message, with 35 fields numbered 1 to 37; numbers 4 and 5 are not used.
			// Fields 16 and above need a two-byte header, since the header value (field << 3) |
			// wireType reaches 128 at field 16.
			if(value.GetType() != typeof(User)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(User), value.GetType());
			if(value.id != null) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				ProtoWriter.WriteString(value.id, writer);
			}
			if(value.name != null) {
				ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
				ProtoWriter.WriteString(value.name, writer);
			}
			if(value.socialId != null) {
				ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
				ProtoWriter.WriteString(value.socialId, writer);
			}
			// Numeric counters from field 6 onward are left out at zero, so a user with 0 coins
			// and a user whose coins were never set produce the same bytes.
			if(value.coins != 0) {
				ProtoWriter.WriteFieldHeader(6, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.coins, writer);
			}
			if(value.energy != 0) {
				ProtoWriter.WriteFieldHeader(7, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.energy, writer);
			}
			if(value.shields != 0) {
				ProtoWriter.WriteFieldHeader(8, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.shields, writer);
			}
			// energyRefillTimer is the only 64-bit field in User and is written as an Int64
			// varint.
			if(value.energyRefillTimer != 0L) {
				ProtoWriter.WriteFieldHeader(9, WireType.Variant, writer);
				ProtoWriter.WriteInt64(value.energyRefillTimer, writer);
			}
			if(value.state != 0) {
				ProtoWriter.WriteFieldHeader(10, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.state, writer);
			}
			if(value.xp != 0) {
				ProtoWriter.WriteFieldHeader(11, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.xp, writer);
			}
			if(value.level != 0) {
				ProtoWriter.WriteFieldHeader(12, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.level, writer);
			}
			if(value.item0 != 0) {
				ProtoWriter.WriteFieldHeader(13, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.item0, writer);
			}
			if(value.item1 != 0) {
				ProtoWriter.WriteFieldHeader(14, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.item1, writer);
			}
			if(value.item2 != 0) {
				ProtoWriter.WriteFieldHeader(15, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.item2, writer);
			}
			if(value.item3 != 0) {
				ProtoWriter.WriteFieldHeader(16, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.item3, writer);
			}
			if(value.item4 != 0) {
				ProtoWriter.WriteFieldHeader(17, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.item4, writer);
			}
			// Each battle log entry is its own framed field 18 item. The header value (18 << 3) |
			// 2 = 146 is encoded as the varint 0x92 0x01.
			if(value.battleLog != null) {
				foreach(BattleLog item in value.battleLog) {
					ProtoWriter.WriteFieldHeader(18, WireType.String, writer);
					SubItemToken token = ProtoWriter.StartSubItem(item, writer);
					WriteBattleLog(item, writer);
					ProtoWriter.EndSubItem(token, writer);
				}
			}
			if(value.email != null) {
				ProtoWriter.WriteFieldHeader(19, WireType.String, writer);
				ProtoWriter.WriteString(value.email, writer);
			}
			// stealMain is itself a User, so WriteUser calls itself for it. Its nested item goes
			// inside this user's length-prefixed frame, and the nesting depth follows the chain of
			// stealMain references.
			if(value.stealMain != null) {
				ProtoWriter.WriteFieldHeader(20, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.stealMain, writer);
				WriteUser(value.stealMain, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			if(value.country != null) {
				ProtoWriter.WriteFieldHeader(21, WireType.String, writer);
				ProtoWriter.WriteString(value.country, writer);
			}
			if(value.modified != 0) {
				ProtoWriter.WriteFieldHeader(22, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.modified, writer);
			}
			if(value.lastFullInvite != 0) {
				ProtoWriter.WriteFieldHeader(23, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.lastFullInvite, writer);
			}
			if(value.tutorialStep != 0) {
				ProtoWriter.WriteFieldHeader(24, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.tutorialStep, writer);
			}
			if(value.inviteRewards != 0) {
				ProtoWriter.WriteFieldHeader(25, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.inviteRewards, writer);
			}
			// Both booleans, isTutorialFinished (26) and isSocialUser (32), are written only when
			// true, so false can only be expressed by leaving the field out.
			if(value.isTutorialFinished) {
				ProtoWriter.WriteFieldHeader(26, WireType.Variant, writer);
				ProtoWriter.WriteBoolean(value.isTutorialFinished, writer);
			}
			if(value.token != null) {
				ProtoWriter.WriteFieldHeader(27, WireType.String, writer);
				ProtoWriter.WriteString(value.token, writer);
			}
			if(value.lastActivity != null) {
				ProtoWriter.WriteFieldHeader(28, WireType.String, writer);
				ProtoWriter.WriteString(value.lastActivity, writer);
			}
			if(value.purchases != 0) {
				ProtoWriter.WriteFieldHeader(29, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.purchases, writer);
			}
			if(value.lastLogin != null) {
				ProtoWriter.WriteFieldHeader(30, WireType.String, writer);
				ProtoWriter.WriteString(value.lastLogin, writer);
			}
			if(value.previousLogin != null) {
				ProtoWriter.WriteFieldHeader(31, WireType.String, writer);
				ProtoWriter.WriteString(value.previousLogin, writer);
			}
			if(value.isSocialUser) {
				ProtoWriter.WriteFieldHeader(32, WireType.Variant, writer);
				ProtoWriter.WriteBoolean(value.isSocialUser, writer);
			}
			if(value.tickets != 0) {
				ProtoWriter.WriteFieldHeader(33, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.tickets, writer);
			}
			if(value.lastDailyReward != 0) {
				ProtoWriter.WriteFieldHeader(34, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.lastDailyReward, writer);
			}
			if(value.accumulatedRewards != 0) {
				ProtoWriter.WriteFieldHeader(35, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.accumulatedRewards, writer);
			}
			if(value.specialRewardCount != 0) {
				ProtoWriter.WriteFieldHeader(36, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.specialRewardCount, writer);
			}
			if(value.avatar != 0) {
				ProtoWriter.WriteFieldHeader(37, WireType.Variant, writer);
				ProtoWriter.WriteInt32(value.avatar, writer);
			}
		}
		/// <summary>
		/// Decodes a User. It is called directly for key 30 and from every message with a nested
		/// user, either merging into an existing instance or, with null, building a new one per
		/// list element.
		/// </summary>
		private static User ReadUser(User value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new User();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						string text = reader.ReadString();
						if(text != null) value.id = text;
						break;
					}
					case 2: {
						string text = reader.ReadString();
						if(text != null) value.name = text;
						break;
					}
					case 3: {
						string text = reader.ReadString();
						if(text != null) value.socialId = text;
						break;
					}
					case 6: value.coins = reader.ReadInt32(); break;
					case 7: value.energy = reader.ReadInt32(); break;
					case 8: value.shields = reader.ReadInt32(); break;
					case 9: value.energyRefillTimer = reader.ReadInt64(); break;
					case 10: value.state = reader.ReadInt32(); break;
					case 11: value.xp = reader.ReadInt32(); break;
					case 12: value.level = reader.ReadInt32(); break;
					case 13: value.item0 = reader.ReadInt32(); break;
					case 14: value.item1 = reader.ReadInt32(); break;
					case 15: value.item2 = reader.ReadInt32(); break;
					case 16: value.item3 = reader.ReadInt32(); break;
					case 17: value.item4 = reader.ReadInt32(); break;
					// Builds a new battleLog list from consecutive field 18 entries. Each entry is
					// decoded by ReadBattleLog into a new object inside its own sub-item bounds.
					case 18: {
						List<BattleLog> list = new List<BattleLog>();
						int fieldNumber = reader.FieldNumber;
						do {
							SubItemToken token = ProtoReader.StartSubItem(reader);
							BattleLog item = ReadBattleLog(null, reader);
							ProtoReader.EndSubItem(token, reader);
							list.Add(item);
						} while(reader.TryReadFieldHeader(fieldNumber));
						value.battleLog = list;
						break;
					}
					case 19: {
						string text = reader.ReadString();
						if(text != null) value.email = text;
						break;
					}
					case 20: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						// Recursive read of a nested stealMain, merged into the current stealMain
						// if one exists. Its frame limits what the inner ReadUser call consumes,
						// so the outer loop continues after it.
						User user = ReadUser(value.stealMain, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.stealMain = user;
						break;
					}
					case 21: {
						string text = reader.ReadString();
						if(text != null) value.country = text;
						break;
					}
					case 22: value.modified = reader.ReadInt32(); break;
					case 23: value.lastFullInvite = reader.ReadInt32(); break;
					case 24: value.tutorialStep = reader.ReadInt32(); break;
					case 25: value.inviteRewards = reader.ReadInt32(); break;
					case 26: value.isTutorialFinished = reader.ReadBoolean(); break;
					case 27: {
						string text = reader.ReadString();
						if(text != null) value.token = text;
						break;
					}
					case 28: {
						string text = reader.ReadString();
						if(text != null) value.lastActivity = text;
						break;
					}
					case 29: value.purchases = reader.ReadInt32(); break;
					case 30: {
						string text = reader.ReadString();
						if(text != null) value.lastLogin = text;
						break;
					}
					case 31: {
						string text = reader.ReadString();
						if(text != null) value.previousLogin = text;
						break;
					}
					case 32: value.isSocialUser = reader.ReadBoolean(); break;
					case 33: value.tickets = reader.ReadInt32(); break;
					case 34: value.lastDailyReward = reader.ReadInt32(); break;
					case 35: value.accumulatedRewards = reader.ReadInt32(); break;
					case 36: value.specialRewardCount = reader.ReadInt32(); break;
					case 37: value.avatar = reader.ReadInt32(); break;
					// Field numbers 4 and 5, and any number above 37, are skipped here, so older
					// or newer senders can add fields without breaking this reader.
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new User();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}

		//Messages.VideoRewardPayload
		private static void WriteVideoRewardPayload(VideoRewardPayload value, ProtoWriter writer) {
			// Same two-field layout as AvatarPayload: the user is field 1 and the version is field
			// 2.
			if(value.GetType() != typeof(VideoRewardPayload)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(VideoRewardPayload), value.GetType());
			if(value.user != null) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(value.user, writer);
				WriteUser(value.user, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			if(value.version != null) {
				ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
				ProtoWriter.WriteString(value.version, writer);
			}
		}
		/// <summary>
		/// Field 1 merges into user and field 2 overwrites version. Any other number is skipped.
		/// </summary>
		private static VideoRewardPayload ReadVideoRewardPayload(VideoRewardPayload value, ProtoReader reader) {
			int field;
			while((field = reader.ReadFieldHeader()) > 0) {
				if(value == null) {
					value = new VideoRewardPayload();
					ProtoReader.NoteObject(value, reader);
				}
				switch(field) {
					case 1: {
						SubItemToken token = ProtoReader.StartSubItem(reader);
						User user = ReadUser(value.user, reader);
						ProtoReader.EndSubItem(token, reader);
						if(user != null) value.user = user;
						break;
					}
					case 2: {
						string text = reader.ReadString();
						if(text != null) value.version = text;
						break;
					}
					default: reader.SkipField(); break;
				}
			}
			if(value == null) {
				value = new VideoRewardPayload();
				ProtoReader.NoteObject(value, reader);
			}
			return value;
		}
		/// <summary>
		/// Resolves a runtime type to its dispatch key by exact match. Any type not added in the
		/// static constructor, including subclasses of listed types, gets -1, which signals that
		/// this model has no key for it.
		/// </summary>
		protected override int GetKeyImpl(System.Type key) {
			int result;
			if(knownTypes.TryGetValue(key, out result)) return result;
			return -1;
		}
		/// <summary>
		/// Routes a key from GetKeyImpl to its writer. The cast cannot fail for keys obtained that
		/// way, since each key maps back to the type it came from. A key outside 0 to 31 matches no
		/// case and writes nothing.
		/// </summary>
		protected override void Serialize(int key, object value, ProtoWriter dest) {
			switch(key) {
				case 0: WriteAttackPayload((AttackPayload)value, dest); break;
				case 1: WriteAvatarPayload((AvatarPayload)value, dest); break;
				case 2: WriteBattleLog((BattleLog)value, dest); break;
				case 3: WriteBuyPayload((BuyPayload)value, dest); break;
				case 4: WriteCountryPayload((CountryPayload)value, dest); break;
				case 5: WriteDevicePayload((DevicePayload)value, dest); break;
				case 6: WriteEmailPayload((EmailPayload)value, dest); break;
				case 7: WriteError((Error)value, dest); break;
				case 8: WriteEventPayload((EventPayload)value, dest); break;
				case 9: WriteFbConnectPayload((FbConnectPayload)value, dest); break;
				case 10: WriteGoogleAnalyticsPayload((GoogleAnalyticsPayload)value, dest); break;
				case 11: WriteInfoPayload((InfoPayload)value, dest); break;
				case 12: WriteInvitePayload((InvitePayload)value, dest); break;
				case 13: WriteLoginPayload((LoginPayload)value, dest); break;
				case 14: WriteNamePayload((NamePayload)value, dest); break;
				case 15: WriteNews((News)value, dest); break;
				case 16: WritePreferenceData((PreferenceData)value, dest); break;
				case 17: WritePrices((Prices)value, dest); break;
				case 18: WritePurchasePayload((PurchasePayload)value, dest); break;
				case 19: WriteRankingPayload((RankingPayload)value, dest); break;
				case 20: WriteRatePayload((RatePayload)value, dest); break;
				case 21: WriteRepairPayload((RepairPayload)value, dest); break;
				case 22: WriteRevengePayload((RevengePayload)value, dest); break;
				case 23: WriteRewardPayload((RewardPayload)value, dest); break;
				case 24: WriteSocialData((SocialData)value, dest); break;
				case 25: WriteSpinPayload((SpinPayload)value, dest); break;
				case 26: WriteStealPayload((StealPayload)value, dest); break;
				case 27: WriteStorePayload((StorePayload)value, dest); break;
				case 28: WriteStoreProduct((StoreProduct)value, dest); break;
				case 29: WriteTargetPayload((TargetPayload)value, dest); break;
				case 30: WriteUser((User)value, dest); break;
				case 31: WriteVideoRewardPayload((VideoRewardPayload)value, dest); break;
			}
		}
		/// <summary>
		/// Routes a key to its reader and passes value as the merge target. A null value casts to
		/// null, and the reader then creates a fresh instance. A non-null value of another type
		/// throws InvalidCastException. Known keys return non-null objects, while an unknown key
		/// returns null.
		/// </summary>
		protected override object Deserialize(int key, object value, ProtoReader source) {
			switch(key) {
				case 0: return ReadAttackPayload((AttackPayload)value, source);
				case 1: return ReadAvatarPayload((AvatarPayload)value, source);
				case 2: return ReadBattleLog((BattleLog)value, source);
				case 3: return ReadBuyPayload((BuyPayload)value, source);
				case 4: return ReadCountryPayload((CountryPayload)value, source);
				case 5: return ReadDevicePayload((DevicePayload)value, source);
				case 6: return ReadEmailPayload((EmailPayload)value, source);
				case 7: return ReadError((Error)value, source);
				case 8: return ReadEventPayload((EventPayload)value, source);
				case 9: return ReadFbConnectPayload((FbConnectPayload)value, source);
				case 10: return ReadGoogleAnalyticsPayload((GoogleAnalyticsPayload)value, source);
				case 11: return ReadInfoPayload((InfoPayload)value, source);
				case 12: return ReadInvitePayload((InvitePayload)value, source);
				case 13: return ReadLoginPayload((LoginPayload)value, source);
				case 14: return ReadNamePayload((NamePayload)value, source);
				case 15: return ReadNews((News)value, source);
				case 16: return ReadPreferenceData((PreferenceData)value, source);
				case 17: return ReadPrices((Prices)value, source);
				case 18: return ReadPurchasePayload((PurchasePayload)value, source);
				case 19: return ReadRankingPayload((RankingPayload)value, source);
				case 20: return ReadRatePayload((RatePayload)value, source);
				case 21: return ReadRepairPayload((RepairPayload)value, source);
				case 22: return ReadRevengePayload((RevengePayload)value, source);
				case 23: return ReadRewardPayload((RewardPayload)value, source);
				case 24: return ReadSocialData((SocialData)value, source);
				case 25: return ReadSpinPayload((SpinPayload)value, source);
				case 26: return ReadStealPayload((StealPayload)value, source);
				case 27: return ReadStorePayload((StorePayload)value, source);
				case 28: return ReadStoreProduct((StoreProduct)value, source);
				case 29: return ReadTargetPayload((TargetPayload)value, source);
				case 30: return ReadUser((User)value, source);
				case 31: return ReadVideoRewardPayload((VideoRewardPayload)value, source);
				default: return null;
			}
		}
		/// <summary>
		/// Returning false tells the base model not to include DateTime kind information. None of
		/// the messages here has a DateTime member, so this choice affects none of the fields
		/// encoded above.
		/// </summary>
		protected override bool SerializeDateTimeKind() {
			return false;
		}
	}
}
