using System;

using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using FENREVIA;
using FENREVIA.D3D.Core;
using FENREVIA.D3D.Entity;

namespace FENREVIA.D3D.Line
{
	public class SLinesVpcList
	{
		#region internal variables
		internal UInt32 _UID = 0;
		internal SLineVPC[] lines = null;
		internal SLineVPC[] DLines { get { return lines; } set { lines = value; } }
		#endregion
	}
	public struct SLineVPC
	{
		#region public member data
		/// <summary>
		/// Start point data in VertexPositionColor format
		/// </summary>
		public VertexPositionColor Start;
		/// <summary>
		/// End point data in VertexPositionColor format
		/// </summary>
		public VertexPositionColor End;
		#endregion
		#region Constructor
		/// <summary>
		/// Constructor to convert line data Vector3 type to VertexPositionColor type
		/// </summary>
		/// <param name="start">Start Vector3 point data</param>
		/// <param name="end">End Vector3 point data</param>
		/// <param name="color">Color</param>
		public SLineVPC(Vector3 start, Vector3 end, Color color)
		{
			Start.Position = start;
			Start.Color = color;
			End.Position = end;
			End.Color = color;
		}
		#endregion
	}
}
