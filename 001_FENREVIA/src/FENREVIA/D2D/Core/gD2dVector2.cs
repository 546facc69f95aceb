/*
 * Internal two-float pair; sequential layout keeps X before Y in memory.
 */
using Microsoft.Xna.Framework;
using System;
using System.Runtime.InteropServices;

namespace FENREVIA.D2D.Core
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	[Serializable]
	internal struct fXY
	{
		internal float _X;
		internal float _Y;
	}
}
