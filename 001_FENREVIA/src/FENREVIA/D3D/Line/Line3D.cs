using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA.D3D.Camera;

namespace FENREVIA.D3D.Line
{
	// 3D line helpers: direction and length between two points, and the world point under a screen point.
	public static class Line3D
	{
		public static Vector3 CreateDirection(ref Vector3 pFrom, ref Vector3 pTo)
		{
			Vector3 dir = pTo - pFrom;
			dir.Normalize();
			return dir;
		}

		public static float CreateDistance(ref Vector3 pFrom, ref Vector3 pTo)
		{
			return Vector3.Distance(pFrom, pTo);
		}

		public static Vector3 GetWorldPositionFromScreen(float pScreenX, float pScreenY, CameraBase pCamera)
		{
			return pCamera.viewport.Unproject(new Vector3(pScreenX, pScreenY, 0f),
				pCamera.matrices.projection, pCamera.matrices.view, Matrix.Identity);
		}
	}
}
