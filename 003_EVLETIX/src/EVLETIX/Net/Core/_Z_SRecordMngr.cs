using System;
using System.Collections.Generic;
using System.Net.Sockets;

using EVLETIX.Net.Core;
using EVLETIX.Net.Enum;

namespace EVLETIX.Net.Core
{
   /// <summary>
   /// Object scoped to the LobbyServer.
   /// Load Manager of the LobbyServer system.
   /// The responsibility of this manager is to run the 
   /// Processed data manager engine for each LobbyPlayer 
   /// in the active player list.
   /// 
   /// Validates whether data requires forwarding and does
   /// the forwarding of any request or messaging based on 
   /// linked record area.
   /// 
   /// And does any other thing related to linked record area,
   /// like dropping the stuff there.
   /// 
   /// It is also responsible for the DROPPING of player
   /// from the Lobby.
   /// </summary>
   internal class _Z_SRecordMngr
   {
      private LobbyServer lobbyServer;
      internal Queue<uint> removalQueue;

      //
      //Constructor.
      internal _Z_SRecordMngr(LobbyServer server)
      {
         //
         //Store the reference to the parent server.
         lobbyServer=server;

         //
         //Allocate a queue.
         removalQueue=new Queue<uint>();
      }//_Z_SRecordMngr.

      //
      //Method to cleanup.
      internal void _Z_CleanUp()
      {
         removalQueue.Clear();
         removalQueue=null;
      }//_Z_CleanUp.

      //
      //Method to add to lobby removal.
      internal void _Z_AddToLobbyRemoval(uint lobbyID)
      {
         removalQueue.Enqueue(lobbyID);
      }//_Z_AddToLobbyRemoval.

      #region REVERTED.
      //
      //Method to do the player adding.
      internal void _Z_DoPlayerAdder()
      {
         if(!lobbyServer.acceptorMngr.IsAccepting || lobbyServer.ZU000000038) return;

         //
         //Use the bulk accept.
         int connectionsPending=lobbyServer.acceptorMngr.
            ZU000000520.GetCount();

         //
         //Check if there is anybody.
         if(connectionsPending<1) return;

         Socket sPlayerSocket=null;
         int i=0;
         while(i<connectionsPending)
         {
            //
            //Accept connection.
            sPlayerSocket=lobbyServer.acceptorMngr.
               ZU000000520.Dequeue();

            //
            //Very unlikely but should be checked.
            if(sPlayerSocket!=null)
               lobbyServer.LobbyMngr._Z_AddNewConnectingPlayer(
                  sPlayerSocket);
            i++;
         }//For each element.
      }//_Z_DoPlayerAdder().
      #endregion

      //
      //Method to update each player.
      internal void _Z_DoPlayerUpdater()
      {
         SLobbyPlayer sPlayer=null;
         uint lobbyID=0;
         string sName="";
         int length=lobbyServer.ZU000000099.
            ZU000000450.ZU000000318;
         int tick=Environment.TickCount;
         int i=0;
         while(i<length)
         {
            try
            {
               sPlayer=lobbyServer.ZU000000099.
                  ZU000000450.ZU000000319[i];
            }
            catch { return; }

            //
            //I know this is sloppy but, I have to eek
            //this out because this is a mission critical
            //kill switch.
            lobbyID=sPlayer.ZU000000098.ZU000000180;
            sName=sPlayer.ZU000000098.playerName;

            //
            //Check if player is schedule for Lobby drop.
            if(sPlayer.ZU000000098.isTagForLobbyRemoval)
            {
               //
               //Check if reserved period has elapsed.
               if(unchecked(tick-sPlayer.ZU000000098.deletionTime)>0)
               {
                  //
                  //Flag for Lobby drop.
                  lobbyServer.recordMngr.
                     _Z_AddToLobbyRemoval(lobbyID);
               }

               //
               //Continue anyway.
               i++;
               continue;
            }//End check.

            //
            //Check for too long of an idle.
            if(lobbyServer.serverSettings.
               ZU000000551>0)
            {
               //
               //Check idle time.
               int idleTime=tick-sPlayer.ZU000000098.
                  ZU000000330;
               if(idleTime>lobbyServer.serverSettings.
                  ZU000000551)
               {
                  //
                  //Disconnect player.
                  sPlayer.ZU000000098.isTagForLobbyRemoval=true;
                  sPlayer.ZU000000098.deletionTime=tick+
                     lobbyServer.serverSettings.
                     ZU000000552+300;

                  //
                  //Drop the player.
                  MessageState sMessage=new MessageState();
                  sMessage.ZU000000262=MessageType.SYSDATA;
                  sMessage.ZU000000270=169;
                  sMessage.ZU000000284.playerUid=lobbyID;
                  sMessage.ZU000000284.playerName=sName;
                  lobbyServer.MessageMngr.ProcessMessage(sMessage);

                  //
                  //Show.
                  if(lobbyServer.ZU000000030.ZU000000027)
                  {
                     lobbyServer.ZU000000030.InsertMessage(
                        "E| Player disconnected due to " + 
                        "MAX IDLETIME FAILS | Player = " +
                        lobbyID.ToString() + ":" +
                        sName);

                     lobbyServer.ZU000000030.InsertMessage(
                        "M| Player automatically " +
                        "scheduled for lobby disconnection " + 
                        "| Player = " + lobbyID.ToString() + 
                        ":" + sName);
                  }

                  //
                  //Next player.
                  i++;
                  continue;
               }//End check.
            }//Not infitite idle time.

            //
            //Process the received buffer.
            sPlayer._Z_UpdateProcessReceivedBuffer();
            
            //
            //Check if player is linked to a record.
            if(sPlayer.ZU000000098.isReadyForLobbying)
            {
               //
               //Check if the record access is attached to 
               //lobby player.
               if(sPlayer.ZU000000098.listAutoUpdate.isLobbyPlayerListAutoUpdate)
                  sPlayer._Z_LobbyPlayerRowMirroring();

               //
               //Check if the record access is attached to 
               //game player.
               if(sPlayer.ZU000000098.listAutoUpdate.isGamePlayerListAutoUpdate)
                  sPlayer._Z_GamePlayerRowMirroring();

               //
               //Check if the record access is attached to 
               //session list.
               if(sPlayer.ZU000000098.listAutoUpdate.isGameSessionListAutoUpdate)
                  sPlayer._Z_SessionListRowMirroring();

               //
               //Check if the record access is attached to 
               //session player.
               if(sPlayer.ZU000000098.listAutoUpdate.isSessionPlayerListAutoUpdate)
                  sPlayer._Z_SessionPlayerRowMirroring();

               //
               //Check if the record access is attached to
               //zone player list.
               if(sPlayer.ZU000000098.listAutoUpdate.isZonePlayerListAutoUpdate)
                  sPlayer._Z_ZonePlayerListRowMirroring();

            }//End linkage check.

            //
            //Next player.
            i++;
         }//For each active player.
      }//_Z_DoPlayerUpdater().

      //
      //Method to do the physical removal.
      internal void _Z_DoPlayerRemover()
      {
         if(removalQueue.Count==0) return;

         int pIndex=0;
         uint lobbyID=0;
         while(removalQueue.Count>0)
         {
            //
            //Dequeue.
            try
            {
               lobbyID=removalQueue.Dequeue();
            }
            catch { return; }

            //
            //Get index and remove from lobby.
            if(lobbyServer.LobbyMngr.GetPlayerIndex(
               lobbyID,out pIndex))
            {
               //
               //Reove from Lobby.
               lobbyServer.LobbyMngr._Z_RemovePlayer(pIndex);

               //
               //Show.
               if(lobbyServer.ZU000000030.ZU000000027)
               {
                  lobbyServer.ZU000000030.InsertMessage(
                     "E| Player  tag for disconeection " + 
                     "was physically remove from the lobby| " + 
                     "Player ID = " + lobbyID.ToString());
               }
            }//End index check.
         }//Continue while.
      }//_Z_DoPlayerRemoveer.

   }//End _Z_SRecordMngr.
}//End EVLETIX.Net.Core.
