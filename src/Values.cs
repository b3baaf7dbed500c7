/*
 * Shared value types: enums for tutorial events, players, skills, unlocks, board tiles and clip
 * categories, plus a four-integer struct.
 */
using UnityEngine;

public enum TutorialEvent
{
	nextStep,
	anyCharacterSelected,
	cloned,
	teleported,
	clonedOrTeleported,
	captured,
	skillActivated,
	skillUsed,
	skillLoaded,
	aiPlayed,
	gameEnd,
	none,
	/// <summary>
	/// With default numbering, count equals the number of members above it, 12 here.
	/// </summary>
	count
}

public enum StartingPlayer
{
	player_1,
	player_2,
	random
}

public enum Skill
{
	warrior,
	priest,
	robot,
	ninja,
	neutral,
	count
}

public enum UnlockSkill
{
	none,
	skill_1,
	skill_2,
	skill_3
}

public enum Tile {
	ground,
	obstacle,

	player_1,
	player_2,

	neutral,
	fixing,

	tp_1,
	tp_2,
	tp_3,
	tp_4,

	fixing_p1,
	fixing_p2,

	/// <summary>
	/// Here count is 12, the number of tile kinds above.
	/// </summary>
	count
}

public struct Vec4i {
	public int x, y, z, w;
}

public enum RaceClipCategory
{
	Pawn_move,
	Pawn_select
}
