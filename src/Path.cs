/*
 * Represents one node of a search over board states: a copy of the board grid and its special
 * tiles, per-player scores and skill charge, and child nodes added through addChildPath. The board
 * constructor builds a root from live arrays and counts scores from it. The copy constructor
 * clones board, tiles, scores and charge but starts with no children, parent or move, so the
 * caller sets those afterwards. addCharacter, removeCharacter and the score methods keep m_scores
 * in step with edits to m_board. ms_width and ms_height are shared by every node and must be set
 * before any node is built.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Path
{
    public static int ms_width = 0;
    public static int ms_height = 0;

    /// <summary>
    /// Cell value for an impassable tile; isFreeTile treats it as blocked.
    /// </summary>
    public const int obstacle = 127;

    public Move m_move = null;
    public int[,] m_board = null;
    public List<Path> m_paths = null;
    public Path m_parent = null;
    public int[] m_scores = new int[2] { 0, 0 };
    public int[] m_childsWorstScore = new int[2] { 65, 65 };
    public int[] m_skillLoading = new int[2] { 0, 0 };
    public int[,] m_specialTiles = null;
    public int m_tpKnownExits = 0;
    public bool m_isDeadPath = false;

    /// <summary>
    /// Scores are counted from cells holding 0 or 1, and 5 or 6 folded to 0 or 1 as addCharacter and
    /// removeCharacter fold them; fixed pieces and plain neutral pawns are not counted here.
    /// </summary>
    public Path(int[,] board, int[,] specialTiles, int[,] tpExits, int tpKnownExits)
    {
        m_board = new int[ms_height, ms_width];
        for (int i = 0; i < ms_height; ++i)
        {
            for (int j = 0; j < ms_width; ++j)
            {
                m_board[i, j] = board[i, j];

                if (board[i, j] == 0 || board[i, j] == 1 || board[i, j] == 5 || board[i, j] == 6)
                {
                    m_scores[board[i, j] % 5]++;
                }
            }
        }

        m_specialTiles = new int[ms_height, ms_width];
        for (int i = 0; i < ms_height; ++i)
        {
            for (int j = 0; j < ms_width; ++j)
            {
                // A non-zero teleporter exit overrides the special tile on the same cell.
                if (tpExits[i, j] != 0)
                {
                    m_specialTiles[i, j] = tpExits[i, j];
                }
                else
                {
                    m_specialTiles[i, j] = specialTiles[i, j];
                }
            }
        }

        m_tpKnownExits = tpKnownExits;

        m_paths = new List<Path>();
    }

    public Path(Path path)
    {
        m_scores = new int[2];
        path.m_scores.CopyTo(m_scores, 0);

        // This is not copied: each clone starts again at 65 for both players, and m_move and
        // m_parent stay null.
        m_childsWorstScore = new int[2] { 65, 65 };

        m_skillLoading = new int[2] { 0, 0 };
        path.m_skillLoading.CopyTo(m_skillLoading, 0);

        m_board = new int[ms_height, ms_width];
        for (int i = 0; i < ms_height; ++i)
        {
            for (int j = 0; j < ms_width; ++j)
            {
                m_board[i, j] = path.m_board[i, j];
            }
        }

        m_specialTiles = new int[ms_height, ms_width];
        for (int i = 0; i < ms_height; ++i)
        {
            for (int j = 0; j < ms_width; ++j)
            {
                m_specialTiles[i, j] = path.m_specialTiles[i, j];
            }
        }

        m_tpKnownExits = path.m_tpKnownExits;
        m_isDeadPath = path.m_isDeadPath;

        m_paths = new List<Path>();
    }

    /// <summary>
    /// ID must be 0, 1, 5 or 6, and 5 or 6 is stored as 0 or 1. For example, adding ID 6 at (2,3)
    /// sets m_board[3,2] to 1 and raises player 2's score.
    /// </summary>
    public void addCharacter(int x, int y, int ID)
    {
        if (ID == 5 || ID == 6)
        {
            ID -= 5;
        }

        m_scores[ID]++;
        m_board[y, x] = ID;
    }

    /// <summary>
    /// The cell must hold 0, 1, 5 or 6; that owner's score drops by one and the cell becomes
    /// Player.none.
    /// </summary>
    public void removeCharacter(int x, int y)
    {
        var id = m_board[y, x];
        if (id == 5 || id == 6)
        {
            id -= 5;
        }

        m_scores[id]--;
        m_board[y, x] = Player.none;
    }

    /// <summary>
    /// Neutral and other IDs are ignored; for the two players, one point of score and one of skill
    /// charge are added together.
    /// </summary>
    public void increaseScore(int player)
    {
        if (player == Player.player_1 || player == Player.player_2)
        {
            m_scores[player]++;
            m_skillLoading[player]++;
        }
    }

    public void increaseScore(int player, int score, int skillLoading)
    {
        if (player == Player.player_1 || player == Player.player_2)
        {
            m_scores[player] += score;
            m_skillLoading[player] += skillLoading;
        }
    }

    public void decreaseScore(int player)
    {
        if (player == Player.player_1 || player == Player.player_2)
        {
            m_scores[player]--;
        }
    }

    public void addChildPath(Path path)
    {
        m_paths.Add(path);
    }

    public void setSkillLoading(int player, int loading)
    {
        m_skillLoading[player] = loading;
    }

    public void addSkillLoading(int player, int loading)
    {
        m_skillLoading[player] += loading;
    }

    /// <summary>
    /// Player.skillLoadedValue charge points make a skill usable.
    /// </summary>
    public bool isSkillLoaded(int player)
    {
        return m_skillLoading[player] >= Player.skillLoadedValue;
    }

    /// <summary>
    /// Sums every score slot except player's own, which with two slots is the opponent's score.
    /// </summary>
    public int getOtherScoreSum(int player)
    {
        var sum = 0;

        for (int i = 0; i < m_scores.Length; ++i)
        {
            if (i != player)
            {
                sum += m_scores[i];
            }
        }

        return sum;
    }

    public int getScore(int player)
    {
        return m_scores[player];
    }

    public int getChildsWorstScore(int player)
    {
        return m_childsWorstScore[player];
    }

    /// <summary>
    /// Bounds are checked before indexing, so off-board coordinates return false instead of reading
    /// the array; note the [y, x] order.
    /// </summary>
    public bool isFreeTile(int x, int y)
    {
        return x >= 0 && x < ms_width && y >= 0 && y < ms_height && m_board[y, x] != obstacle;
    }

    /// <summary>
    /// Unlike isFreeTile, this has no bounds check, so x and y must lie on the board.
    /// </summary>
    public bool isFixingTile(int x, int y)
    {
        bool isFixingTile = m_specialTiles[y, x] == (int)Tile.fixing_p1 ||
                            m_specialTiles[y, x] == (int)Tile.fixing_p2;
                            
        return isFixingTile;
    }
}
