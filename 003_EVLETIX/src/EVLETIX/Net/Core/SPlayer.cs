/*
 * Holds the server-side record of one signed-in player: its identity, the game, session and zone
 * it is in or pending for, readiness flags, network addresses, timers, and piggyback metadata for
 * four player lists. The constructor runs _Z_Initialize to give most fields a starting value, and
 * _Z_CleanUp later drops the strings and clears the metadata objects. Engine code reaches the same
 * fields through many internal alias properties, while the public properties mostly only read
 * them. _Z_CheckForStatusChange compares five status values with copies saved by
 * _Z_ReCreateMirrorStatus. When one differs, it bumps a wrapping version number and rebuilds a
 * '!'-separated mirror status string.
 */
using System;

using EVLETIX.Net.Core;
using EVLETIX.Net.Enum;

namespace EVLETIX.Net.Core
{
    //  SPlayers are create at server side based on each client signing in, including the client himself.
    //  This means it exits in the server as two players information.

    public class SPlayer
    {
        #region Constructor

        /// <summary>
        /// Delegates to _Z_Initialize, so every field that method sets gets its starting value
        /// here.
        /// </summary>
        public SPlayer()
        {
            _Z_Initialize();
        }

        #endregion

        #region Z_Internals

        /// <summary>
        /// Zeroes identifiers and timers, clears the four flags, sets the strings to empty and
        /// allocates fresh metadata and auto-update objects. It does not set playerKey, the ticket,
        /// index, team and deletion fields, mirrorStatus, mirrorStatusVersion or the last-seen
        /// copies, so those keep their defaults or earlier values.
        /// </summary>
        internal void _Z_Initialize()
        {
            playerUid = 0;
            // linkedUids starts as a one-element array holding 0, not as an empty array.
            linkedUids = new uint[1];
            playerName = "";
            playerAlias = "";
            playerAcctNo = "";

            lobbyState = 0;

            gameUid = 0;
            pendingGameUid = 0;
            sessionUid = 0;
            pendingSessionUid = 0;
            zoneUid = 0;
            pendingZoneUid = 0;

            isReadyForLobbying = false;
            isSessionCreator = false;
            isReadyToPlay = false;
            isTagForLobbyRemoval = false;

            globalIP = "";
            localIP = "";
            port = 0;
            globalPort = 0;

            lobbyMetaData = new CMetaData();
            gameMetaData = new CMetaData();
            sessionMetaData = new CMetaData();
            zoneMetaData = new CMetaData();

            // Each meta string starts as "Z"; SetPiggyBackMetaData replaces it together with the
            // matching items array.
            lobbyMetaString = "Z";
            gameMetaString = "Z";
            sessionMetaString = "Z";
            zoneMetaString = "Z";

            timeStamp = 0;
            lastActiveTime = 0;
            lastPingTime = 0;

            // A fresh ListAutoUpdate has every list switch off.
            listAutoUpdate = new ListAutoUpdate();
        }

        /// <summary>
        /// Nulls the name, alias, address, mirror, meta and engine strings and has each of the four
        /// metadata objects clean itself up; the metadata objects stay referenced. It calls into
        /// all four of them, so it relies on _Z_Initialize having created them.
        /// </summary>
        internal void _Z_CleanUp()
        {
            playerName = null;
            playerAlias = null;
            globalIP = null;
            localIP = null;

            lobbyMetaData._Z_CleanUp();
            gameMetaData._Z_CleanUp();
            sessionMetaData._Z_CleanUp();
            zoneMetaData._Z_CleanUp();

            mirrorStatus = null;
            lobbyMetaString = null;
            gameMetaString = null;
            sessionMetaString = null;
            zoneMetaString = null;

            engineLobbyData = null;
            engineGameData = null;
            engineSessionData = null;
            engineZoneData = null;
        }        

        //  Internal variables.
        //  Accessor = internal/private.

        internal uint playerUid;
        internal string playerKey;
        internal uint[] linkedUids;
        internal string playerName;
        internal string playerAlias;
        internal string playerAcctNo;

        internal bool isReadyForLobbying;
        internal bool isSessionCreator;
        internal bool isReadyToPlay;
        internal bool isTagForLobbyRemoval;

        internal int lobbyState;

        internal uint gameUid;
        internal uint pendingGameUid;
        internal uint sessionUid;
        internal uint pendingSessionUid;
        internal uint zoneUid;
        internal uint pendingZoneUid;

        /// <summary>
        /// One metadata object per player list type, handed out by GetPiggyBackMetaData and filled
        /// by SetPiggyBackMetaData.
        /// </summary>
        internal CMetaData lobbyMetaData;
        internal CMetaData gameMetaData;
        internal CMetaData sessionMetaData;
        internal CMetaData zoneMetaData;

        /// <summary>
        /// The last raw string passed to SetPiggyBackMetaData for each list, kept next to its split
        /// form in the matching metadata object.
        /// </summary>
        internal string lobbyMetaString;
        internal string gameMetaString;
        internal string sessionMetaString;
        internal string zoneMetaString;

        internal string globalIP;
        internal string localIP;
        internal int port;
        internal int globalPort;

        internal int timeStamp;
        internal int lastPingTime;
        internal int lastActiveTime;

        internal ListAutoUpdate listAutoUpdate;
        internal string mirrorStatus;
        /// <summary>
        /// Counts the rebuilds triggered by _Z_CheckForStatusChange and wraps from 9999 back to 0.
        /// </summary>
        internal int mirrorStatusVersion;

        //  Keeps track of variable changes.
        //  Using this we can create mirror status easily to 
        //  only when any variables above changes.

        private bool lastIsSessionCreator;
        /// <summary>
        /// These copies are written only by _Z_ReCreateMirrorStatus and read only by
        /// _Z_CheckForStatusChange. Until the first rebuild they hold false and 0.
        /// </summary>
        private bool lastIsReadyToPlay;
        private uint lastGameUid;
        private uint lastSessionUid;
        private uint lastZoneUid;

        //  Always used by internal engine only.

        internal string engineLobbyData;
        internal string engineGameData;
        internal string engineSessionData;
        internal string engineZoneData;

        //  Kept for the game, session and removal book keeping.

        internal uint gameTicketNo;
        internal uint sessionTicketNo;
        internal int gameIndex;
        internal int deletionTime;
        internal int gameTypeNo;
        internal int teamID;
        internal bool sendReadyStatus;
        /// <summary>
        /// Created together with the object, not in _Z_Initialize, so calling _Z_Initialize again
        /// does not replace it.
        /// </summary>
        internal STeamPlayer TeamPlayer = new STeamPlayer();

        //  The same variables under the names the engine files use.

        internal uint ZU000000180 { get { return playerUid; } set { playerUid = value; } }
        internal uint UID { get { return playerUid; } }
        internal uint LocalUID { get { return playerUid; } set { playerUid = value; } }
        internal string AccountRightsHex { get { return playerAcctNo; } set { playerAcctNo = value; } }
        internal int GameIndex { get { return gameIndex; } set { gameIndex = value; } }
        internal uint GameTicketNo { get { return gameTicketNo; } set { gameTicketNo = value; } }
        internal uint SessionTicketNo { get { return sessionTicketNo; } set { sessionTicketNo = value; } }
        internal uint RoomTicketNo { get { return sessionTicketNo; } set { sessionTicketNo = value; } }
        /// <summary>
        /// Derived rather than stored: a gameUid of 0 gives false and 42 gives true. pendingGameUid
        /// is not considered.
        /// </summary>
        internal bool InGame { get { return gameUid != 0; } }
        /// <summary>
        /// IsDisposedFlag, IsMarkedForDeletion, IsScheduledForRemoval and the public
        /// IsTagForLobbyRemoval all report the same isTagForLobbyRemoval field.
        /// </summary>
        internal bool IsDisposedFlag { get { return isTagForLobbyRemoval; } }
        internal int LastMsgSt { get { return lastActiveTime; } set { lastActiveTime = value; } }
        internal ListAutoUpdate _Z_RluSetting { get { return listAutoUpdate; } }
        internal string Name { get { return playerName; } }
        /// <summary>
        /// Returns the same playerName as Name; no separate in-game name is stored.
        /// </summary>
        internal string NameInGame { get { return playerName; } }
        internal uint ZU000000067 { get { return gameUid; } set { gameUid = value; } }
        internal uint mGameUID { get { return gameUid; } set { gameUid = value; } }
        internal uint ZU000000179 { get { return sessionUid; } set { sessionUid = value; } }
        internal uint ZU000000303 { get { return zoneUid; } set { zoneUid = value; } }
        internal bool IsReady { get { return isReadyToPlay; } set { isReadyToPlay = value; } }
        internal uint mPlayerTicket { get { return gameTicketNo; } set { gameTicketNo = value; } }
        internal uint mPlayerTicketNo { get { return gameTicketNo; } set { gameTicketNo = value; } }
        internal int ZU000000330 { get { return lastActiveTime; } set { lastActiveTime = value; } }
        internal int ZU000000574 { get { return gameIndex; } set { gameIndex = value; } }
        internal bool IsMarkedForDeletion { get { return isTagForLobbyRemoval; } set { isTagForLobbyRemoval = value; } }
        internal bool IsScheduledForRemoval { get { return isTagForLobbyRemoval; } set { isTagForLobbyRemoval = value; } }
        internal int DeletionTime { get { return deletionTime; } set { deletionTime = value; } }
        internal uint[] mLobbiesInIDs { get { return linkedUids; } set { linkedUids = value; } }
        internal bool IsInLobby { get { return isReadyForLobbying; } set { isReadyForLobbying = value; } }
        internal string ZU000000604 { get { return mirrorStatus; } set { mirrorStatus = value; } }
        internal int ZU000000611 { get { return mirrorStatusVersion; } set { mirrorStatusVersion = value; } }
        internal int mPlayerStatus { get { return lobbyState; } set { lobbyState = value; } }
        internal int mGameTypeNo { get { return gameTypeNo; } set { gameTypeNo = value; } }
        internal int mPlayerTeamID { get { return teamID; } set { teamID = value; } }
        internal bool SendReadyStatus { get { return sendReadyStatus; } set { sendReadyStatus = value; } }

        #endregion

        #region Public Variables And Properties

        //  Public accessors are always readonly, with exception variables.
        public uint PlayerUID
        {
            get
            {
                return playerUid;
            }
            internal set { playerUid = value; }
        }
        public string PlayerName
        {
            get
            {
                return playerName;
            }
            internal set { playerName = value; }
        }
        /// <summary>
        ///  This is a string variable to store user accout no.
        ///  Developer can set any string to let server keep
        ///  and track any particular player's information.
        /// </summary>
        public string PlayerAcctNo
        {
            get
            {
                return playerAcctNo;
            }
            set
            {
                playerAcctNo = value;
            }
        }
        public uint GameUID
        {
            get
            {
                return gameUid;
            }
            internal set { gameUid = value; }
        }
        public uint SessionUID
        {
            get
            {
                return sessionUid;
            }
            internal set { sessionUid = value; }
        }
        /// <summary>
        /// Like PlayerAcctNo, this has a public setter. A new zoneUid counts as a status change at
        /// the next _Z_CheckForStatusChange.
        /// </summary>
        public uint ZoneUID
        {
            get
            {
                return zoneUid;
            }
            set
            {
                zoneUid = value;
            }
        }
        public bool IsReadyForLobbying
        {
            get
            {
                return isReadyForLobbying;
            }
        }
        public bool IsSessionCreator
        {
            get
            {
                return isSessionCreator;
            }
        }
        public bool IsReadyToPlay
        {
            get
            {
                return isReadyToPlay;
            }
        }
        public bool IsTagForLobbyRemoval
        {
            get
            {
                return isTagForLobbyRemoval;
            }
        }
        public string GlobalIP
        {
            get
            {
                return globalIP;

            }
        }
        public string LocalIP
        {
            get
            {
                return localIP;
            }
        }
        public int Port
        {
            get
            {
                return port;
            }
        }

        //  CMetaData is provided for you to piggyback any data you like.
        //  You may contruct a class that contains a collection class in
        //  there so as to hold more than one type of data at any one type.

        /// <summary>
        /// 
        ///  SPlayer piggy back meta data are used to alert both
        ///  the client and the server that this SPlayer object
        ///  is has some new additional information about it.
        /// 
        /// </summary>
        public CMetaData GetPiggyBackMetaData(PlayerListType playerListType)
        {
            // Returns the stored metadata object itself, so changes made through it affect this
            // player. Any list type other than these four yields null.
            if (playerListType == PlayerListType.LobbyPlayerList)
                return lobbyMetaData;
            else if (playerListType == PlayerListType.GamePlayerList)
                return gameMetaData;
            else if (playerListType == PlayerListType.SessionPlayerList)
                return sessionMetaData;
            else if (playerListType == PlayerListType.ZonePlayerList)
                return zoneMetaData;
            else
                return null;
        }

        /// <summary>
        /// 
        ///  SPlayer piggy back meta data are used to alert both
        ///  the client and the server that this SPlayer object
        ///  is has some new additional information about it.
        /// 
        /// </summary>
        public void SetPiggyBackMetaData(MetaDataWriter metaData, PlayerListType playerListType)
        {
            // Stores the raw string and splits it on ':' into items. For example, "a:b:c" gives
            // three items and a string without ':' gives one. Other list types change nothing.
            // metaData and its metaString must be non-null, or the Split call throws.
            if (playerListType == PlayerListType.LobbyPlayerList)
            {
                lobbyMetaString = metaData.metaString;
                lobbyMetaData.items = metaData.metaString.Split(':');
            }
            else if (playerListType == PlayerListType.GamePlayerList)
            {
                gameMetaString = metaData.metaString;
                gameMetaData.items = metaData.metaString.Split(':');
            }
            else if (playerListType == PlayerListType.SessionPlayerList)
            {
                sessionMetaString = metaData.metaString;
                sessionMetaData.items = metaData.metaString.Split(':');
            }
            else if (playerListType == PlayerListType.ZonePlayerList)
            {
                zoneMetaString = metaData.metaString;
                zoneMetaData.items = metaData.metaString.Split(':');
            }
        }

        public int TimeStamp
        {
            get
            {
                return timeStamp;
            }
        }
        /// <summary>
        /// 
        ///  This is an object variable that enable/disable
        ///  possible auto update on specific player list.
        /// 
        /// </summary>
        public ListAutoUpdate ListAutoUpdate
        {
            get
            {
                return listAutoUpdate;
            }
        }

        #endregion

        #region Z_Methods

        /// <summary>
        /// The else-if chain stops at the first differing value, because one is enough to force a
        /// rebuild. playerUid and playerName are not compared, so a rename alone does not refresh
        /// the mirror string.
        /// </summary>
        internal void _Z_CheckForStatusChange()
        {
            bool isChanged = false;

            if (isSessionCreator != lastIsSessionCreator)
                isChanged = true;
            else if (isReadyToPlay != lastIsReadyToPlay)
                isChanged = true;
            else if (gameUid != lastGameUid)
                isChanged = true;
            else if (sessionUid != lastSessionUid)
                isChanged = true;
            else if (zoneUid != lastZoneUid)
                isChanged = true;

            if (isChanged)
            {
                // Example: version 9999 becomes 10000, exceeds 9999 and is set to 0. So a version
                // that starts within 0 to 9999 stays in that range.
                mirrorStatusVersion++;

                if (mirrorStatusVersion > 9999)
                    mirrorStatusVersion = 0;

                // The rebuild also refreshes the last-seen copies, so a second check with nothing
                // changed in between does nothing.
                _Z_ReCreateMirrorStatus();
            }
        }

        /// <summary>
        /// Joins seven values with '!': uid, name, game, session, zone, creator flag, ready flag.
        /// For example, uid 7, name "P1", game 3, session 0, zone 2, not creator and ready gives
        /// "7!P1!3!0!2!0!1".
        /// </summary>
        internal void _Z_ReCreateMirrorStatus()
        {
            mirrorStatus =
                playerUid.ToString() + "!" +
                playerName + "!" +
                gameUid.ToString() + "!" +
                sessionUid.ToString() + "!" +
                zoneUid.ToString() + "!" +
                (isSessionCreator ? "1" : "0") + "!" +
                (isReadyToPlay ? "1" : "0");

            // Saving the copies after building the string sets the baseline that
            // _Z_CheckForStatusChange compares against. Calling this method directly therefore
            // also resets that baseline without bumping the version.
            lastIsSessionCreator = isSessionCreator;
            lastIsReadyToPlay = isReadyToPlay;
            lastGameUid = gameUid;
            lastSessionUid = sessionUid;
            lastZoneUid = zoneUid;
        }

        #endregion

    }
}
