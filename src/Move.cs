/*
 * Holds one game action as plain data: the action type, whether it is a skill, a source cell and
 * up to two target cells, with -1 coordinates marking a cell not given. equals compares every
 * field and treats two nulls as equal.
 */
using UnityEngine;

[System.Serializable]
public class Move
{
    public bool m_isSkill = false;

    public ActionType m_action = ActionType.clone;
    public Position m_from = new Position(-1, -1);
    public Position m_to = new Position(-1, -1);

    public Position m_to2 = new Position(-1, -1);

    public Move(ActionType action, bool isSkill, int fromX, int fromY, int toX, int toY, int toX2 = -1, int toY2 = -1)
    {
        m_action = action;

        m_isSkill = isSkill;

        m_from.x = fromX;
        m_from.y = fromY;

        m_to.x = toX;
        m_to.y = toY;

        m_to2.x = toX2;
        m_to2.y = toY2;
    }

    /// <summary>
    /// Copies coordinates field by field into this move's own Position fields, so later edits to
    /// the copy's positions leave the source move unchanged.
    /// </summary>
    public Move(Move move)
    {
        m_action = move.m_action;

        m_isSkill = move.m_isSkill;

        m_from.x = move.m_from.x;
        m_from.y = move.m_from.y;

        m_to.x = move.m_to.x;
        m_to.y = move.m_to.y;

        m_to2.x = move.m_to2.x;
        m_to2.y = move.m_to2.y;
    }

    public static bool equals(Move a, Move b)
    {
        if (a == null && b == null)
        {
            return true;
        }
        else if (a == null || b == null)
        {
            return false;
        }
        else
        {
            return (a.m_action == b.m_action &&
                    a.m_isSkill == b.m_isSkill &&
                    a.m_from.x == b.m_from.x &&
                    a.m_from.y == b.m_from.y &&
                    a.m_to.x == b.m_to.x &&
                    a.m_to.y == b.m_to.y &&
                    a.m_to2.x == b.m_to2.x &&
                    a.m_to2.y == b.m_to2.y);
        }
    }
}
