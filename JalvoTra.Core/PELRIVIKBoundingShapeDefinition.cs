/*
 * Plain data pairing a relative offset with a radius.
 */
using Microsoft.Xna.Framework;

namespace JalvoTra.Core {
	public class PELRIVIKBoundingShapeDefinition {
		#region Fields

		public Vector2 RelativeOffset;

		public float Radius;

		#endregion
	}
}
