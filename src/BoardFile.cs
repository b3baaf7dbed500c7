using UnityEngine;

/// <summary>
/// A board as Board.loadBoard reads it: one tile per cell, indexed y * Board.c_width + x.
/// </summary>
public class BoardFile {
    public string name;
    public Tile[] m_tiles = new Tile[Board.c_width * Board.c_height];
}
