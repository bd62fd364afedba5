/*
 * Checks that the precompiled Messages.Serializer type model writes and reads the game's
 * protocol-buffer messages correctly. It covers a nested login payload's round trip, byte equality
 * with a model built by reflection, omission of default values, skipping of unknown fields,
 * merging into an existing instance, and refusal of an unregistered subclass. Write and Read wrap
 * a MemoryStream around TypeModel.Serialize and Deserialize.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Messages;
using ProtoBuf.Meta;
using Xunit;

namespace Game.Tests
{
	public class MessagesTests
	{
		/// <summary>
		/// One precompiled model is shared by every test; none of them change it.
		/// </summary>
		static readonly TypeModel s_Precompiled = new Messages.Serializer();

		static byte[] Write(TypeModel model, object value)
		{
			using (var stream = new MemoryStream())
			{
				model.Serialize(stream, value);
				return stream.ToArray();
			}
		}

		/// <summary>
		/// When into is null the model builds a new T; when it is given, the message is merged into
		/// that instance and the same object comes back.
		/// </summary>
		static T Read<T>(TypeModel model, byte[] bytes, T into = null) where T : class
		{
			using (var stream = new MemoryStream(bytes))
			{
				// The target type is passed explicitly, so even an empty stream yields a T rather
				// than null.
				return (T)model.Deserialize(stream, into, typeof(T));
			}
		}

		[Fact]
		public void LoginPayloadRoundTripsAndMatchesTheReflectionModel()
		{
			var login = new LoginPayload
			{
				user = new User
				{
					id = "u1", name = "Ann", coins = 300, energy = 5, level = 2, item3 = -2,
					battleLog = new List<BattleLog> { new BattleLog { id = 7, userId = "u2", userName = "Bob", type = 1 } },
				},
				serverTime = 1234567890123,
				targets = new List<User> { new User { id = "t1", coins = 50 } },
				prices = new List<Prices> { new Prices { prices = new List<int> { 100, 250 } } },
				friends = new List<string> { "f1", "f2" },
				version = "1.0",
				active = true,
			};

			byte[] bytes = Write(s_Precompiled, login);
			var back = Read<LoginPayload>(s_Precompiled, bytes);

			Assert.Equal("Ann", back.user.name);
			Assert.Equal(-2, back.user.item3);
			Assert.Equal("Bob", back.user.battleLog[0].userName);
			Assert.Equal(1234567890123, back.serverTime);
			Assert.Equal("t1", back.targets[0].id);
			Assert.Equal(new List<int> { 100, 250 }, back.prices[0].prices);
			Assert.Equal(new List<string> { "f1", "f2" }, back.friends);
			Assert.True(back.active);
			// RuntimeTypeModel.Create builds its model by reflection, so byte-for-byte equality
			// shows the precompiled field order and encodings match it.
			Assert.Equal(Write(RuntimeTypeModel.Create(), login), bytes);
		}

		[Fact]
		public void DefaultsAreNotWrittenAndAnEmptyMessageReadsAsAFreshInstance()
		{
			// Null references, zero numbers and false flags are left out; 300 is the varint 0xAC 0x02.
			Assert.Empty(Write(s_Precompiled, new Prices()));
			byte[] blank = Write(s_Precompiled, new User());
			// Setting fields to their defaults explicitly writes the same bytes as leaving them
			// unset.
			Assert.Equal(blank, Write(s_Precompiled, new User { coins = 0, isSocialUser = false, stealMain = null }));
			// The extra 3 bytes are one key byte plus the two varint bytes of 300.
			Assert.Equal(blank.Length + 3, Write(s_Precompiled, new User { coins = 300 }).Length);

			var empty = Read<User>(s_Precompiled, new byte[0]);
			Assert.NotNull(empty);
			// With no fields present, the instance's own initial values stand: id is the empty
			// string, not null.
			Assert.Equal("", empty.id);
		}

		[Fact]
		public void AZeroUserSelectionArrivesAsZero()
		{
			// The steal's user selection 0 is left out on the wire; the reader must not put another value in its place.
			var back = Read<StealPayload>(s_Precompiled, Write(s_Precompiled, new StealPayload { userSelection = 0, selection = 2 }));
			Assert.Equal(0, back.userSelection);
			Assert.Equal(2, back.selection);
		}

		[Fact]
		public void UnknownFieldsAreSkipped()
		{
			// Field 99 (varint 5) before coins = 7: the reader skips what it does not know.
			byte[] bytes = { 0x98, 0x06, 0x05, 0x30, 0x07 };
			Assert.Equal(7, Read<User>(s_Precompiled, bytes).coins);
		}

		[Fact]
		public void MergingReplacesAnOverwriteListInsteadOfAppending()
		{
			var into = new News { ids = new List<int> { 1, 2, 3 } };
			byte[] bytes = Write(s_Precompiled, new News { ids = new List<int> { 9 } });
			// T is inferred from into, so this call merges.
			var merged = Read(s_Precompiled, bytes, into);
			Assert.Same(into, merged);
			// Appending would give 1, 2, 3, 9; the whole list is replaced instead.
			Assert.Equal(new List<int> { 9 }, merged.ids);
		}

		/// <summary>
		/// Derives from User but is not registered in the precompiled model.
		/// </summary>
		class SpecialUser : User
		{
		}

		[Fact]
		public void ASubclassOfARegisteredTypeIsRefused()
		{
			// Only that some exception is thrown is checked, not its type.
			Assert.ThrowsAny<Exception>(() => Write(s_Precompiled, new SpecialUser { coins = 1 }));
		}
	}
}
