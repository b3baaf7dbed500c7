/*
 * Draws a GUILayout editor for a Pattern: a row of Clear, -Radius and +Radius buttons, then one
 * button per cell that cycles the cell's action type on each click. Every rebuild of the array
 * writes cells row by row and stores each cell's x and y offset from the centre, the layout that
 * Pattern.getAction reads. Resizing copies only the action types into fresh Action objects.
 */
using UnityEngine;

public class PatternEditor
{
	public static void drawPattern(Pattern p)
	{
		int radius = p.m_radius;
		
		GUILayout.BeginHorizontal();
		
		// A null or empty array is rebuilt exactly as Clear does, with every cell at none for the
		// current radius.
		if (p.m_actions == null || p.m_actions.Length == 0 || GUILayout.Button("Clear"))
		{
			p.m_actions = new Action[(radius * 2 + 1) * (radius * 2 + 1)];
			
			for(int i = 0; i < radius * 2 + 1; ++i)
			{
				for (int j = 0; j < radius * 2 + 1; ++j)
				{
					p.m_actions[i * (radius * 2 + 1) + j] = new Action();
					p.m_actions[i * (radius * 2 + 1) + j].m_xOffset = j - radius;
					p.m_actions[i * (radius * 2 + 1) + j].m_yOffset = i - radius;
				}
			}
		}
		
		if (GUILayout.Button("-Radius") && radius > 0)
		{
			// Shrinking keeps the inner ring: cell (i,j) takes the old cell (i+1,j+1), so the
			// outer border is dropped. Radius 0 does not shrink.
			Action[] tempActions = new Action[((radius - 1) * 2 + 1) * ((radius - 1) * 2 + 1)];
				
			for(int i = 0; i < (radius - 1) * 2 + 1; ++i)
			{
				for (int j = 0; j < (radius - 1) * 2 + 1; ++j)
				{
					tempActions[i * ((radius - 1) * 2 + 1) + j] = new Action();
					tempActions[i * ((radius - 1) * 2 + 1) + j].m_xOffset = j - (radius - 1);
					tempActions[i * ((radius - 1) * 2 + 1) + j].m_yOffset = i - (radius - 1);
					// With old radius 2, new cell (0,0) copies old cell (1,1); both have offset
					// (-1,-1), so each kept action stays at its offset.
					tempActions[i * ((radius - 1) * 2 + 1) + j].m_type = p.m_actions[(i + 1) * (radius * 2 + 1) + (j + 1)].m_type;
				}
			}
			
			p.m_actions = tempActions;

			// The local radius follows the field so the grid drawn below indexes the new, smaller
			// array.
			p.m_radius--;
			radius--;
		}
		
		if (GUILayout.Button("+Radius"))
		{
			Action[] tempActions = new Action[((radius + 1) * 2 + 1) * ((radius + 1) * 2 + 1)];
				
			for(int i = 0; i < (radius + 1) * 2 + 1; ++i)
			{
				for (int j = 0; j < (radius + 1) * 2 + 1; ++j)
				{
					tempActions[i * ((radius + 1) * 2 + 1) + j] = new Action();
					tempActions[i * ((radius + 1) * 2 + 1) + j].m_xOffset = j - (radius + 1);
					tempActions[i * ((radius + 1) * 2 + 1) + j].m_yOffset = i - (radius + 1);
					
					// The new outer ring stays none; an inner cell (i,j) copies old cell
					// (i-1,j-1), which keeps every action at its offset.
					if (i > 0 && i < (radius + 1) * 2
						&& j > 0 && j < (radius + 1) * 2)
							tempActions[i * ((radius + 1) * 2 + 1) + j].m_type = p.m_actions[(i - 1) * (radius * 2 + 1) + (j - 1)].m_type;
				}
			}
			
			p.m_actions = tempActions;

			p.m_radius++;
			radius++;
		}
		
		GUILayout.EndHorizontal();
		
		// Each line
		for (int i = radius * 2; i >= 0; --i)
		{
			GUILayout.BeginHorizontal();
			
			// Each button
			for (int j = 0; j < radius * 2 + 1; ++j)
			{
				// Rows are drawn from the highest index down, so cells with positive y offsets
				// appear at the top.
				Action tempAction = p.m_actions[i * (radius * 2 + 1) + j];
				
				// A click moves the type one step: none, clone, teleport, capture, fixing, then
				// back to none.
				switch (tempAction.m_type)
				{
				case ActionType.none:
					if (GUILayout.Button("_"))
						tempAction.m_type = ActionType.clone;
					break;
				case ActionType.clone:
					if (GUILayout.Button("c"))
						tempAction.m_type = ActionType.teleport;
					break;
				case ActionType.teleport:
					if (GUILayout.Button("t"))
						tempAction.m_type = ActionType.capture;
					break;
				case ActionType.capture:
					if (GUILayout.Button("a"))
						tempAction.m_type = ActionType.fixing;
					break;
				case ActionType.fixing:
					if (GUILayout.Button("f"))
						tempAction.m_type = ActionType.none;
					break;
				}
			}
			
			GUILayout.EndHorizontal();
		}
	}
}
