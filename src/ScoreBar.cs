using UnityEngine;

/// <summary>
/// The pawn count of each side above the board, read from the game every frame.
/// </summary>
public class ScoreBar : MonoBehaviour {
    public TextMesh m_player1Text;
    public TextMesh m_player2Text;
    public SpriteRenderer m_player1Pawn;
    public SpriteRenderer m_player2Pawn;
    public Sprite[] m_pawnSprites = new Sprite[0];       // Indexed by Skill, optional

    public Skill m_hero1 = Skill.count;
    public Skill m_hero2 = Skill.count;
    public int m_player1Count = 0;
    public int m_player2Count = 0;

    /// <summary>
    /// (x, y) is the bar's anchor in meters: Board puts it half a meter in from the screen's right
    /// edge and half a meter above the board.
    /// </summary>
    public void initialize(Skill hero1, Skill hero2, float x, float y) {
        m_hero1 = hero1;
        m_hero2 = hero2;
        if ((int)hero1 < m_pawnSprites.Length) {
            m_player1Pawn.sprite = m_pawnSprites[(int)hero1];
        }
        if ((int)hero2 < m_pawnSprites.Length) {
            m_player2Pawn.sprite = m_pawnSprites[(int)hero2];
        }
        transform.position = new Vector3(x, y, transform.position.z);
        refresh();
    }

    void Update() {
        refresh();
    }

    private void refresh() {
        Game game = ApplicationManager.get().getGame();
        m_player1Count = game.getCharacterCount(0);
        m_player2Count = game.getCharacterCount(1);
        m_player1Text.text = m_player1Count.ToString();
        m_player2Text.text = m_player2Count.ToString();
    }
}
