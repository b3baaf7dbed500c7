/*
 * Integer grid coordinate, copied by value, where (-1,-1) marks no position as isNone tests.
 */
using UnityEngine;

[System.Serializable]
public struct Position
{
	public int	x;
	public int	y;
	
	/// <summary>
	/// new Position() with no arguments gives (0,0), as C# uses the struct's built-in default; only
	/// a call with at least one argument fills the rest with -1.
	/// </summary>
	public Position(int px = -1, int py = -1)
	{
		x = px;
		y = py;
	}
	
	public Position(Position position)
	{
		x = position.x;
		y = position.y;
	}
	
	public void	set(int px, int py)
	{
		x = px;
		y = py;
	}
	
	public bool equals(int x, int y)
	{
		bool isTrue = (this.x == x && this.y == y);
		
		return (isTrue);
	}
	
	public bool	isNone()
	{
		return (x == -1 && y == -1);
	}
	
	public bool equals(Position other) { return (equals(other.x, other.y)); }
	
	// Operators
	public static bool	equals(Position a, Position b)
	{
		return (a.x == b.x && a.y == b.y);
	}
	
	public static Position add(Position a, Position b)
	{
		Position returnVal = new Position(a.x + b.x, a.y + b.y);
		
		return returnVal;
	}
	
	/// <summary>
	/// Max is applied before min, so if min exceeds max the result is min.
	/// </summary>
	public static Position clamp(Position value, Position min, Position max)
	{
		Position retVal = value;
		
		if (retVal.x > max.x)
			retVal.x = max.x;
		
		if (retVal.x < min.x)
			retVal.x = min.x;
		
		if (retVal.y > max.y)
			retVal.y = max.y;
		
		if (retVal.y < min.y)
			retVal.y = min.y;
		
		return retVal;
	}
}
