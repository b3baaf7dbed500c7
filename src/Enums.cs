/*
 * Enumerations shared by the game's types; each starts with none at zero, and ActionType's
 * trailing count equals the five members before it.
 */
using UnityEngine;

public enum	ActionType
{
	none = 0,
	clone,
	teleport,
	capture,
	fixing,
	count
}

public enum	AnimationID
{
	none = 0,
	appear,
	disappear,
	capture,
	enterTp,
	exitTp,
	enterHole,
	enterFixing,
	select,
	active,
	idle,
	tpDisappearAppear
}

public enum	BoardTip
{
	none = 0,
	fixing,
	teleporter,
	neutral,
	hole
}

public enum	Enemy
{
	none = 0,
	enemy_1,
	enemy_2,
	enemy_3
}

public enum	OffsetDirection
{
	none = 0,
	left,
	right
}
