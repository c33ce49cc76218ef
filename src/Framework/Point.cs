/// <summary>
/// A cell of the board grid. Two points are equal when their coordinates are.
/// </summary>
public struct Point
{
	#region Variables

	public int x;
	public int y;
	#endregion


	#region Constructor

	public Point(int x, int y)
	{
		this.x = x;
		this.y = y;
	}
	#endregion


	#region Equality

	public static bool operator ==(Point a, Point b)
	{
		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=(Point a, Point b)
	{
		return !(a == b);
	}

	public override bool Equals(object obj)
	{
		return obj is Point && this == (Point)obj;
	}

	public override int GetHashCode()
	{
		return (x * 397) ^ y;
	}
	#endregion
}
