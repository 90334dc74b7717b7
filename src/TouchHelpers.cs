using UnityEngine;

/// <summary>
/// Simple helper class to extend Unity UI button helper features
/// I am sure there is a better way but this is for the hack game to state simple.
/// </summary>
public static class TouchHelpers
{
	/// <summary>
	/// Chcek to see if a point is within the collider bounds
	/// </summary>
	/// <param name="rect">rectangle with corner points</param>
	/// <param name="point">Point to test</param>
	public static bool PointInsideRect(RectWithCornerPoints rect, Vector2 point)
	{
		// Strict comparisons, so a point exactly on an edge counts as outside. If min exceeds max
		// on either axis, no point is ever inside.
		if(point.x > rect.minX && point.x < rect.maxX && point.y < rect.maxY && point.y > rect.minY)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Basic wrapper for a rectangle with corner points
	/// </summary>
	public struct RectWithCornerPoints
	{
		/// <summary>
		/// Minimum X corner
		/// </summary>
		public float minX;

		/// <summary>
		/// Maximum X corner
		/// </summary>
		public float maxX;

		/// <summary>
		/// Minimum Y corner
		/// </summary>
		public float minY;

		/// <summary>
		/// Maximum Y corner
		/// </summary>
		public float maxY;

		/// <summary>
		/// Constructore to construct the Rectangle
		/// </summary>
		/// <param name="_minX">Minimum X corner</param>
		/// <param name="_maxX">Maximum X corner</param>
		/// <param name="_minY">Minimum Y corner</param>
		/// <param name="_maxY">Maximum Y corner</param>
 		public RectWithCornerPoints(float _minX, float _maxX, float _minY, float _maxY)
		{
			// No ordering is enforced between min and max. Callers must pass min below max for
			// PointInsideRect to ever return true.
			minX = _minX;
			maxX = _maxX;
			minY = _minY;
			maxY = _maxY;
		}
	}
}
