/*
 * Axis-aligned rectangle given by its centre and full size; contains counts points lying exactly
 * on an edge as inside.
 */
using UnityEngine;

public struct Rectangle2
{
	public Vector2 center;
	public Vector2 size;
	public bool contains(Vector2 position)
	{
		bool inside = false;
		
		float maxx = center.x + size.x * 0.5f;
		float minx = center.x - size.x * 0.5f;
		
		float maxy = center.y + size.y * 0.5f;
		float miny = center.y - size.y * 0.5f;
		
		if (maxx >= position.x && minx <= position.x
			&& maxy >= position.y && miny <= position.y)
		{
			inside = true;
		}
		
		return inside;
	}
}
