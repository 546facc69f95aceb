/*
 * Holds the player hero's model, state, lives, collected count and grid movement data. The two
 * public reset methods share a private step that puts the hero into its transport-in state, then
 * each clears its own counters.
 */
namespace ZGDKWIN
{
	using Microsoft.Xna.Framework;

	using FENREVIA;
	using FENREVIA.D3D.Camera;
	using FENREVIA.D3D.Core;
	using FENREVIA.D3D.Entity;
	using FENREVIA.D3D.Model;

	public class HeroEntity
	{
		public ModelEntity _HeroModel;
		public HeroState _HeroState = HeroState.IDLE;

		public int _Lives = 5;
		public bool _IsDying = false;
		public int _Collected = 0;


		public float _Speed = 1.2f;
		public char _CurrentDir = ' ';
		public GridBlock _CurrentBlock = null;
		public GridBlock _TargetBlock = null;
		public GridBlock _LastQueBlock = null;

		/// <summary>
		/// Plays the death sound, switches to the dying state and makes the first material
		/// transparent; lives are not decremented here.
		/// </summary>
		public void ApplyDrying()
		{
			S.GR._SND_DEAD.Play();
			_HeroState = HeroState.DYING;
			_HeroModel.GetMeshGroup( 0 ).GetMaterial( 0 ).renderState = RenderState.TRANSPARENT;
		}

		public void ResetNewGame()
		{
			Reset();
			// Only a new game restores lives to 5; the next-level reset keeps the current count.
			_Lives = 5;
			_Collected = 0;
		}

		public void ResetNextLevel()
		{
			Reset();
			_Collected = 0;
		}

		private void Reset()
		{
			_HeroState = HeroState.TRANSPORT_IN;
			_HeroModel.Scale( 1.1f, 1.1f, 1.1f );
			// The offset is relative, so each reset moves the model a further 150 units down.
			_HeroModel.posY -= 150f;
			_HeroModel.GetMeshGroup( 0 ).GetMaterial( 0 ).renderState = RenderState.TRANSPARENT_BACKFACE;
		}
	}
}
