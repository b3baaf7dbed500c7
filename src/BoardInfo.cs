using UnityEngine;

/// <summary>
/// One campaign level as the scene lists it in ApplicationManager.m_boardInfos.
/// </summary>
[System.Serializable]
public class BoardInfo
{
    public string name = string.Empty;          // Board file in Resources
    public Enemy startEnemy;                    // Set on the first board of each universe
    public BoardTip boardTip;                   // Board element this level introduces
    public int difficulty;                      // 9 is the hard AI, else the easy AI's capture target
    public StartingPlayer startingPlayer;
}
