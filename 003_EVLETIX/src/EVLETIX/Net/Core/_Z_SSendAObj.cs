/*
 * Carries the player, byte buffer and one integer for an asynchronous send; CleanUp, called
 * directly or through _Z_DestroyPacket, drops both references and zeroes the integer.
 */
namespace EVLETIX.Net.Core
{
   /// <summary>
   /// This is a state object for the asynchronous send.
   /// </summary>
   internal class _Z_SSendAObj
   {
      internal SLobbyPlayer Player;
      internal byte[] SendBuffer;
      internal int Offset;
      internal SLobbyPlayer ZU000000098 { get { return Player; } set { Player=value; } }
      internal byte[] Buffer { get { return SendBuffer; } set { SendBuffer=value; } }
      internal int ZU000000046 { get { return Offset; } set { Offset=value; } }
      /// <summary>
      /// Size reads and writes the same Offset field as ZU000000046, so setting either one changes
      /// what the other returns.
      /// </summary>
      internal int Size { get { return Offset; } set { Offset=value; } }
      internal void _Z_DestroyPacket() { CleanUp(); }

      //
      //Method to cleanup.
      internal void CleanUp()
      {
         Player=null;
         SendBuffer=null;
         Offset=0;
      }
   }
}
