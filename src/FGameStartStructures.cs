/*
 * Describes how a match starts: campaign, map, mode, difficulty and challenge settings, plus
 * per-player data keyed by player ID. There are two persistence paths. The DataContract attributes
 * mark what a data contract serializer writes, while Save/Load write a hand-ordered binary chunk
 * through FBinWriter and FBinReader, and the two sets differ. LocalPlayer, GameGUID, Seed and
 * PlayersToRandomize go only through the binary path, and GameStateID, MultiplayerMode, GameMode,
 * GameDifficulty, GameType and ChallengeIndexDefault only through the contract. Player
 * randomization runs in two steps: SetPlayersToRandomize, after Players is filled, then
 * RandomizePlayers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Runtime.Serialization;

[SaveVersion(0)]
[DataContract]
public class FGameStartPlayerData {

	[DataMember]
	public string PlayerName;
	/// <summary>
	/// Has no DataMember; only the binary Save/Load carry it.
	/// </summary>
	public bool LocalPlayer;
	[DataMember]
	public int FactionID = -1;
	[DataMember]
	public string DeckName = string.Empty;

	public FGameStartPlayerData() {
	}

	/// <summary>
	/// The write order must match Load exactly. The named chunk brackets the record, so a
	/// misaligned read is caught by the chunk checks.
	/// </summary>
	public void Save(FBinWriter writer) {
		writer.BeginChunk("FGameStartPlayerData");
		
		writer.Write(PlayerName);
		writer.Write(LocalPlayer);
		writer.Write(FactionID);
		writer.Write(DeckName);

		writer.EndChunk("FGameStartPlayerData");
	}

	public void Load(FBinReader reader) {
		// A failed BeginChunk aborts before any field changes, but a failed EndChunk throws after
		// all four fields have already been overwritten.
		if ( reader.BeginChunk("FGameStartPlayerData", true) == false ) {
			throw new FSavegameLoadException();
		}

		PlayerName = reader.ReadString();
		LocalPlayer = reader.ReadBool();
		FactionID = reader.ReadInt();
		DeckName = reader.ReadString();

		if ( reader.EndChunk("FGameStartPlayerData", true) == false ) {
			throw new FSavegameLoadException();
		}
	}
}

[DataContract]
[SaveVersion(1)]
public class FGameStartData {

	public const int cMinVersionForPlayerRandomization = 1;

	/// <summary>
	/// Carried only by the binary Save/Load, not the data contract.
	/// </summary>
	public string GameGUID;

	[DataMember]
	public Dictionary<int, FGameStartPlayerData> Players = new Dictionary<int, FGameStartPlayerData>();
	/// <summary>
	/// IDs whose player data RandomizePlayers permutes among themselves. SetPlayersToRandomize
	/// keeps it distinct and limited to keys in Players, but Load assigns it directly.
	/// </summary>
	public List<int> PlayersToRandomize = new List<int>();
	/// <summary>
	/// A negative value makes RandomizePlayers use FRandom.Generic; zero or more seeds a fresh
	/// FRandom for the shuffle.
	/// </summary>
	public int Seed = -1;

	public bool SkipPregame;
	/// <summary>
	/// Neither this nor SkipPregame is saved; IsSavegame is derived from whether this reader is
	/// set.
	/// </summary>
	public FBinReader SavegameReader;

	public FGameStartData() {
		GameDifficulty = GameDifficulties.Normal;
		DifficultyModifier = Fix64.One;
		TrackGameRecord = true;
	}

	public FGameStartData(string campaignname, string filename, GameModes mode, GameDifficulties difficulty = GameDifficulties.Normal) : this() {
		CampaignName = campaignname;
		MapFilename = filename;
		GameMode = mode;
		GameDifficulty = difficulty;
		DifficultyModifier = Fix64.One;
		TrackGameRecord = true;
	}

	[DataMember]
	public Guid GameStateID { get; set; }

	[DataMember]
	public string CampaignName { get; set; }
	[DataMember]
	public string MapFilename { get; set; }
	[DataMember]
	public MultiplayerMode MultiplayerMode { get; set; }
	[DataMember]
	public GameModes GameMode { get; set; }
	[DataMember]
	public GameDifficulties GameDifficulty { get; set; }
	[DataMember]
	public Fix64 DifficultyModifier { get; set; }
	[DataMember]
	public GameTypes GameType { get; set; }
	[DataMember]
	public int ChallengeIndex { get; set; }
	[DataMember]
	public int ChallengeIndexDefault { get; set; }
	[DataMember]
	public int ChallengeIndexMin { get; set; }
	[DataMember]
	public int ChallengeIndexMax { get; set; }
	[DataMember]
	public int ChallengeDropshipLevel { get; set; }
	[DataMember]
	public bool TrackGameRecord { get; set; }

	public bool IsSavegame { get { return ( SavegameReader != null ); } }

	/// <summary>
	/// Always builds a fresh list, dropping duplicates and IDs not in Players, so Players must be
	/// filled first. Example: ids {2, 2, 5} with Players {1, 2} gives [2]; null gives an empty
	/// list.
	/// </summary>
	public void SetPlayersToRandomize(int[] playerIDs) {
		PlayersToRandomize = new List<int>();
		if ( playerIDs != null ) {
			for ( int i = 0, length = playerIDs.Length;  i < length; ++i) {
				int ID = playerIDs[i];

				// We also check if they exist in the set of players we have.
				if ( PlayersToRandomize.Contains(ID) == false && Players.ContainsKey(ID) ) {
					PlayersToRandomize.Add(ID);
				}
			}
		}
	}

	public void RandomizePlayers() {
		// With fewer than two IDs there is nothing to shuffle, and Players is left as it is.
		if ( PlayersToRandomize != null && PlayersToRandomize.Count > 1 ) {
			FRandom random = Seed >= 0 ? new FRandom(Seed) : FRandom.Generic;


			// a is the field itself and b is a copy that gets shuffled. Example: a = [1, 3, 4] and
			// b = [4, 1, 3] map 1→4, 3→1 and 4→3, so the data formerly under ID 1 is stored under
			// ID 4.
			List<int> a = PlayersToRandomize;
			List<int> b = new List<int>(PlayersToRandomize);

			// Shuffles players Ids in the B list.
			b.Shuffle(random);

			// Cache a (player ID)->(random player ID) mapping using the two lists.
			Dictionary<int, int> swappedIDMap = new Dictionary<int, int>();
			for ( int i = 0; i < PlayersToRandomize.Count; ++i ) {
				// Dictionary.Add throws on a repeated ID, so the list must hold distinct IDs.
				// Because the targets are a permutation of the same distinct set, and other IDs
				// keep their key, the new keys never collide.
				swappedIDMap.Add( a[i], b[i] );
			}
			

			// Create a new Player Dictionary based on our old one and using the swapped ID map.
			Dictionary<int, FGameStartPlayerData> newPlayers = new Dictionary<int, FGameStartPlayerData>();
			foreach ( KeyValuePair<int, FGameStartPlayerData> playersPair in Players ) {

				int newID = -1;
				if ( swappedIDMap.TryGetValue(playersPair.Key, out newID) ) {
					// We found the key in the map, so we need to swap this.
					newPlayers.Add( newID, playersPair.Value );
				} else {
					// Did not find the key, so we don't need to swap IDs.
					newPlayers.Add( playersPair.Key, playersPair.Value );
				}
			}

			// Set our new players.
			Players = newPlayers;
		}
	}

	public bool GetIsMultiplayer() {
		return ( GameMode == GameModes.Multiplayer );
	}

	// Derpy way of creating start data for the legacy load.
	public static FGameStartData CreateGenericStartData(string campaignname, string filename, GameModes mode, GameDifficulties difficulty = GameDifficulties.Normal) {
		
		FGameStartData gameStart = new FGameStartData(campaignname, filename, mode, difficulty);

		gameStart.DifficultyModifier = Fix64.One;

		// HACK: This sets the let's just add some players for now.

		FGameStartPlayerData h_Player1 = new FGameStartPlayerData();

		// A single default player under ID 1, with FactionID -1, an empty deck name and no name.
		gameStart.Players[1] = h_Player1;

		return gameStart;
	}

	public static FGameStartData CreateGenericStartDataPractice(string filename, GameModes mode) {
		
		FGameStartData gameStart = new FGameStartData(null, filename, mode, GameDifficulties.Normal);

		FGameStartPlayerData h_Player1 = new FGameStartPlayerData();
		
		gameStart.Players[1] = h_Player1;

		// Practice starts have record tracking switched off; everything else matches the default
		// constructor.
		gameStart.TrackGameRecord = false;

		return gameStart;
	}

	public FGameStartPlayerData GetData(int playerID) {
		return Players.Get(playerID);
	}

	/// <summary>
	/// The order must mirror Load. Each player is written as its ID followed by its own nested
	/// chunk.
	/// </summary>
	public void Save(FBinWriter writer) {
		writer.BeginChunk("FGameStartData");

		writer.Write(CampaignName);
		writer.Write(MapFilename);

		writer.Write(Players.Count);
		foreach ( KeyValuePair<int, FGameStartPlayerData> kvp in Players ) {
			writer.Write( kvp.Key );
			kvp.Value.Save( writer );
		}

		writer.Write(PlayersToRandomize);
		writer.Write(Seed);

		writer.Write(GameGUID);

		writer.Write(DifficultyModifier);
		writer.Write(ChallengeIndex);
		writer.Write(ChallengeIndexMin);
		writer.Write(ChallengeIndexMax);
		writer.Write(ChallengeDropshipLevel);
		writer.Write(TrackGameRecord);			

		writer.EndChunk("FGameStartData");
	}

	public void Load(FBinReader reader) {
		if ( reader.BeginChunk("FGameStartData", true) == false ) {
			throw new FSavegameLoadException();
		}

		CampaignName = reader.ReadString();
		MapFilename = reader.ReadString();


		// Entries are set through the indexer, so loading into an instance that already has
		// players merges them: matching IDs are overwritten and the rest are kept.
		int playerCount = reader.ReadInt();
		for ( int i = 0; i < playerCount; ++i ) {
			int playerID = reader.ReadInt();
			FGameStartPlayerData data = new FGameStartPlayerData();
			data.Load( reader );
			Players[ playerID ] = data;
		}

		PlayersToRandomize = reader.ReadIntList(false);
		Seed = reader.ReadInt();

		GameGUID = reader.ReadString();

		DifficultyModifier = reader.ReadFix64();
		ChallengeIndex = reader.ReadInt();
		ChallengeIndexMin = reader.ReadInt();
		ChallengeIndexMax = reader.ReadInt();
		ChallengeDropshipLevel = reader.ReadInt();
		TrackGameRecord = reader.ReadBool();

		if ( reader.EndChunk("FGameStartData", true) == false ) {
			throw new FSavegameLoadException();
		}
	}
}
