/*
 * Chooses a move for the computer-controlled side by building a two-level tree of Path nodes from
 * the current game state. bruteForce copies the game's grid into a root Path. It then expands
 * PLAYER_2's moves from the root and PLAYER_1's replies below each of them. Each generator copies
 * its parent, applies placement, captures, fixing tiles and teleporters, and lowers the parent's
 * worst-child scores through updateWorstScore. getMove filters the root's children by difficulty
 * and picks one at random into m_move. The long loops poll the volatile m_abort so abortThread can
 * stop a search, and initializeThread must clear it before each run.
 */
using System.Collections.Generic;
using System;

public class AI {

	public enum Difficulty:int {easy = 0, medium, hard};

	private const int BOARD_SIZE = 8;
	/// <summary>
	/// Number of score-gain buckets in generatePossibleEasyPaths; gains of 16 or more share the
	/// last bucket.
	/// </summary>
	private const int MAX_SCORE_GAP = 16;
	/// <summary>
	/// Cell codes stored in Path.m_board: player IDs 0 and 1, VOID_TILE, FIXED_OFFSET plus a player
	/// ID for a fixed piece, NEUTRAL_MOVED_OFFSET plus a player ID, EMPTY_TILE, and BLOCKED_TILE
	/// for obstacles and for pieces already fixed when the root is built.
	/// </summary>
	private const int PLAYER_1 = 0;
	private const int PLAYER_2 = 1;
	private const int VOID_TILE = 2;
	private const int FIXED_OFFSET = 3;
	private const int NEUTRAL_MOVED_OFFSET = 5;
	private const int EMPTY_TILE = 7;
	/// <summary>
	/// Added to a player ID and written into m_specialTiles by handleFixing for the cells around a
	/// fixing tile.
	/// </summary>
	private const int FIXING_TILE_OFFSET = 10;
	private const int BLOCKED_TILE = 127;
	/// <summary>
	/// Extra score for landing on a fixing tile; SCORE_CAPTURE_BONUS_VOID is added on top of the
	/// regular capture gain when a void cell is taken.
	/// </summary>
	private const int SCORE_MOVE_BONUS_FIX = 4;
	private const int SCORE_CAPTURE_BONUS_VOID = 1;
	/// <summary>
	/// Skill loading written into a child Path once its skill has been used.
	/// </summary>
	private const int SKILL_TURN_OFF = 0;
	
	private System.Random m_random;
	
	private Difficulty m_difficulty;

	/// <summary>
	/// Wanted rise in PLAYER_2's score for easy and medium, before the random offset from
	/// m_moveProbability.
	/// </summary>
	private int m_targetCapture = 8;
	/// <summary>
	/// When true, generatePossibleEasyPaths aims at m_targetCapture exactly instead of adding a
	/// random 0 to 3.
	/// </summary>
	public bool m_fixedTargetCapture;
	
	private Board m_board;
	
	private Game m_game;

	/// <summary>
	/// Built by bruteForce; its children are PLAYER_2's candidate moves, and their children are
	/// PLAYER_1's replies.
	/// </summary>
	private Path m_root;
	private List<Path> m_possiblePaths;
	/// <summary>
	/// Static, so it is shared by every AI instance; incremented for each node added and
	/// decremented for each duplicate removed.
	/// </summary>
	private static int ms_pathCount;

	/// <summary>
	/// Read as cumulative thresholds: a draw below 0.5 adds 0 to the target, below 0.8125 adds 1,
	/// below 0.9375 adds 2, otherwise 3.
	/// </summary>
	private float[] m_moveProbability = {0.5f, 0.3125f, 0.125f, 0.0625f};

	/// <summary>
	/// Passed to the root Path's constructor by bruteForce, together with m_tpKnownExits.
	/// </summary>
	public int[,] m_tpExits;
	public int m_tpKnownExits;

	/// <summary>
	/// Volatile so a write from another thread is seen by the search loops, which return early and
	/// leave the tree partly built.
	/// </summary>
	private volatile bool m_abort;

	/// <summary>
	/// Result of getMove; stays null when the search is aborted, because initializeThread clears
	/// it.
	/// </summary>
	public Move m_move;
	
	
	public AI(Game game, Board board, System.Random random){

		m_game = game;
		m_board = board;
		m_possiblePaths = new List<Path>();

		m_tpExits = new int[BOARD_SIZE, BOARD_SIZE];
		m_tpKnownExits = 0;

		m_random = random;
	}
	
	/// <summary>
	/// Recursion depth used by permutation; static and shared by every instance, and
	/// addNeutralMoves resets it to -1 before each run.
	/// </summary>
	public static int ms_premutationLevel = -1;

	/// <summary>
	/// Must run before each getMove so a previous result or abort request does not leak into the
	/// new search.
	/// </summary>
	public void initializeThread(){
		m_move = null;
		m_abort = false;
	}

	public void abortThread(){
		m_abort = true;
	}
	
	public void setDifficulty(Difficulty difficulty){
		m_difficulty = difficulty;
	}
	
	public Difficulty getDifficulty(){
		return m_difficulty;
	}
	
	public void setTargetCapture(int targetCapture){
		m_targetCapture = targetCapture;
	}

	public void setFixedTargetCapture(bool fixedTargetCapture){
		m_fixedTargetCapture = fixedTargetCapture;
	}
	
	/// <summary>
	/// Medium picks its move as easy does.
	/// </summary>
	public void getMove(){
		// Each stage checks m_abort, so an abort at any point leaves m_move untouched.
		bruteForce();
		if(!m_abort){
			// The hard generator only appends to m_possiblePaths, so it must start empty; the easy
			// generator replaces the list reference instead.
			m_possiblePaths.Clear();
			switch(m_difficulty){
				case Difficulty.easy:
				case Difficulty.medium:
					generatePossibleEasyPaths(m_root);
				break;
				case Difficulty.hard:
					generatePossibleHardPaths(m_root);
				break;
			}
			if(!m_abort){
				m_move = chooseBetweenPossiblePaths().m_move;
			}
		}
	}
	
	/// <summary>
	/// Groups start's children by how much they raise PLAYER_2's score above the root and returns
	/// the bucket nearest a randomised target, preferring gains at or above it.
	/// </summary>
	public void generatePossibleEasyPaths(Path start){
		List<Path>[] allPaths = new List<Path>[MAX_SCORE_GAP];
		for(int i = 0; i < MAX_SCORE_GAP; i++){
			allPaths[i] = new List<Path>();
		}
		
		for(int i = 0; i < start.m_paths.Count; i++){
			Path buff = start.m_paths[i];
			// Gain is always measured from m_root. Example: root score 5 and child score 12 give
			// gain 7 and bucket index 6. A gain of 20 is clamped to 15, index 14. Children with
			// gain 0 or less go in no bucket.
			int gain = buff.getScore(PLAYER_2) - m_root.getScore(PLAYER_2);
			if(gain > MAX_SCORE_GAP - 1){
				gain = MAX_SCORE_GAP - 1;
			}
			if(gain > 0){
				allPaths[gain - 1].Add(buff);
			}
		}
		
		
		// Example: target 8 and draw 0.6; 0.6 is not below 0.5 but is below 0.8125, so finalScore
		// becomes 9.
		float draw = (float)m_random.NextDouble();
		int finalScore = m_targetCapture;
		if(!m_fixedTargetCapture){
			if(draw < m_moveProbability[0]){
				finalScore = m_targetCapture;
			} else if(draw < m_moveProbability[0] + m_moveProbability[1]){
				finalScore = m_targetCapture + 1;
			} else if(draw < m_moveProbability[0] + m_moveProbability[1] + m_moveProbability[2]){
				finalScore = m_targetCapture + 2;
			} else {
				finalScore = m_targetCapture + 3;
			}
		}
		// Keeps finalScore - 1 a valid index for the searches below.
		if(finalScore == 0){
			finalScore++;
		}
		// A target past the last bucket aims at the last bucket.
		if(finalScore > MAX_SCORE_GAP){
			finalScore = MAX_SCORE_GAP;
		}
		
		// Searches upward from the target's bucket. Example: target 9 with gains 8 and 11 present
		// starts at index 8 and stops at index 10, gain 11.
		for(int i = finalScore - 1; i < allPaths.Length; i++){
			if(allPaths[i].Count > 0){
				m_possiblePaths = allPaths[i];
				break;
			}
		}
		
		// Only when nothing reaches the target does it search downward from one below it; in the
		// example, gain 8 is picked only if gain 11 is absent.
		if(m_possiblePaths.Count == 0){
			for(int j = finalScore - 2; j >= 0; j--){
				if(allPaths[j].Count > 0){
					m_possiblePaths = allPaths[j];
					break;
				}
			}
		}

		// When no child raises the score, the first child is used; this assumes start has at least
		// one child.
		if(m_possiblePaths.Count == 0){
			List<Path> deadPaths = new List<Path>();
			deadPaths.Add(start.m_paths[0]);
			m_possiblePaths = deadPaths;
		}
	}
	
	/// <summary>
	/// Keeps the children with the highest PLAYER_2 score, breaks ties by the higher worst-child
	/// score for PLAYER_2, and keeps every child tied on both.
	/// </summary>
	public void generatePossibleHardPaths(Path start){
		// Seeding with the lowest-scoring child means the second loop adds at least one path to
		// the list.
		Path bestPath = start.m_paths[0];
		for(int i = 0; i < start.m_paths.Count; i++){
			if(start.m_paths[i].getScore(PLAYER_2) < bestPath.getScore(PLAYER_2)){
				bestPath = start.m_paths[i];
			}
		}
		
		for(int i = 0; i < m_root.m_paths.Count; i++){
			Path buff = start.m_paths[i];
			if(buff.getScore(PLAYER_2) > bestPath.getScore(PLAYER_2)){
				bestPath = buff;
				m_possiblePaths.Clear();
				m_possiblePaths.Add(buff);
			} else if(buff.getScore(PLAYER_2) == bestPath.getScore(PLAYER_2)){
				if(buff.getChildsWorstScore(PLAYER_2) > bestPath.getChildsWorstScore(PLAYER_2)){
					bestPath = buff;
					m_possiblePaths.Clear();
					m_possiblePaths.Add(buff);
				} else if(buff.getChildsWorstScore(PLAYER_2) == bestPath.getChildsWorstScore(PLAYER_2)){
					m_possiblePaths.Add(buff);
				}
			}
		}
	}
	
	/// <summary>
	/// Narrows the candidates twice, then picks uniformly at random. Dead paths are dropped when
	/// any live one exists, and skill moves are dropped when any plain move remains.
	/// </summary>
	public Path chooseBetweenPossiblePaths(){
		
		bool foundANonDeadPath = false; 
		for(int i = 0; !foundANonDeadPath && i < m_possiblePaths.Count; i++){
			foundANonDeadPath = !m_possiblePaths[i].m_isDeadPath;
		}
		
		for (int i = 0; i < m_possiblePaths.Count; i++) {
			if (foundANonDeadPath && m_possiblePaths[i].m_isDeadPath) {
				m_possiblePaths.RemoveAt(i);
				// Stepping i back balances RemoveAt shifting the next element into slot i.
				i--;
			}
		}
	  
		bool foundAMove = false; 
		for(int i = 0; !foundAMove && i < m_possiblePaths.Count; i++){
			foundAMove = !m_possiblePaths[i].m_move.m_isSkill;
		}
		
		for (int i = 0; i < m_possiblePaths.Count; i++) {
			if (foundAMove && m_possiblePaths[i].m_move.m_isSkill) {
				m_possiblePaths.RemoveAt(i);
				i--;
			}
		}
		
		// Next's upper bound is exclusive, so every remaining candidate can be picked; the list
		// must not be empty.
		return m_possiblePaths[m_random.Next(0, m_possiblePaths.Count)];
	}
	
	/// <summary>
	/// Converts the game's character grid into the root board. Obstacles and already fixed pieces
	/// become BLOCKED_TILE, and fixed pieces are counted into each side's score separately, because
	/// their cells no longer hold a player ID.
	/// </summary>
	public void bruteForce(){
		Path.ms_width = BOARD_SIZE;
		Path.ms_height = BOARD_SIZE;

		// Both arrays are indexed [y, x], the reverse of the (x, y) order used in calls.
		int[,] state = new int[BOARD_SIZE,BOARD_SIZE];
		int[,] specialTiles = new int[BOARD_SIZE,BOARD_SIZE];
		int p1Score = 0;
		int p2Score = 0;
		for(int y = 0; y < BOARD_SIZE; y++){
			for(int x = 0; x < BOARD_SIZE; x++){
				int buff = m_game.getCharacter(x, y);
				if(buff == EMPTY_TILE){
					if(m_board.getTile(x, y) == Tile.obstacle){
						//Block tile
						state[y, x] = BLOCKED_TILE;
					} else {
						//Normal neutral tile
						state[y, x] = EMPTY_TILE;
					}
				} else if(buff == FIXED_OFFSET + PLAYER_1){
					state[y, x] = BLOCKED_TILE;
					p1Score++;
				} else if(buff == FIXED_OFFSET + PLAYER_2){
					state[y, x] = BLOCKED_TILE;
					p2Score++;
				} else {
					state[y, x] = buff;
				}
				
				Tile buff2 = m_board.getTile(x, y);

				// Only player-owned fixing tiles are copied; every other cell keeps the default 0.
				if(buff2 == Tile.fixing_p1 || buff2 == Tile.fixing_p2){
					specialTiles[y, x] = (int)buff2;
				}
			}
		}
		
		m_root = new Path(state, specialTiles, m_tpExits, m_tpKnownExits);
		m_root.setSkillLoading(PLAYER_1, m_game.getPlayer(PLAYER_1).getSkillLoading());
		m_root.setSkillLoading(PLAYER_2, m_game.getPlayer(PLAYER_2).getSkillLoading());
		m_root.m_scores[PLAYER_1] += p1Score;
		m_root.m_scores[PLAYER_2] += p2Score;
		ms_pathCount = 0;
		
		if(!m_abort){
			// Order matters: PLAYER_2's moves must become root children first, so the second call
			// reaches them as leaves and adds PLAYER_1's replies one level deeper.
			generatePlayerTurn(PLAYER_2, m_root);
			generatePlayerTurn(PLAYER_1, m_root);
		}
	}
	
	/// <summary>
	/// Descends to the leaves and expands each one with player's moves, adding one more ply below
	/// every leaf.
	/// </summary>
	public void generatePlayerTurn(int player, Path path){
		
		if(path.m_paths.Count == 0){
			generateTurnForAPath(player, path);
		} else {
			for(int i = 0; !m_abort && i < path.m_paths.Count; i++){
				generatePlayerTurn(player, path.m_paths[i]);
			}
		}
	}
	
	/// <summary>
	/// For every piece of player, adds the plain moves and, if this path has the skill loaded, the
	/// moves of the player's skill. It then removes duplicate children.
	/// </summary>
	public void generateTurnForAPath(int player, Path path){
		for (int y = 0; y < BOARD_SIZE; y++)
		{
			for (int x = 0; x < BOARD_SIZE; x++)
			{
				if(m_abort){
					return;
				}
				if (path.m_board[y, x] == player)
				{
					generatePath(player, x, y, path);

					// Whether the skill is loaded is read from this path, while the skill type
					// comes from the game's player.
					if(path.isSkillLoaded(player)){
						Skill skill = m_game.getPlayer(player).m_skill;
						switch(skill){
							case Skill.ninja:
								generateNinjaPath(player, x, y, path);
							break;
							case Skill.priest:
								generatePriestPath(player, x, y, path);
							break;
							case Skill.warrior:
								generateWarriorPath(player, x, y, path);
							break;
							case Skill.robot:
								generateRobotPath(player, x, y, path);
							break;
						}
					}
				}
			}
		}
		
		// Two children with equal scores, equal skill loading for both sides and identical boards
		// count as the same outcome; the later one is removed and the first one kept.
		for(int i = 0; i < path.m_paths.Count - 1; i++){
			Path p1 = path.m_paths[i];
			for(int j = i + 1; j < path.m_paths.Count; j++){
				if(m_abort){
					return;
				}
				Path p2 = path.m_paths[j];
				if(p1.m_scores[0] == p2.m_scores[0] && p1.m_skillLoading[0] == p2.m_skillLoading[0] && p1.m_scores[1] == p2.m_scores[1] && p1.m_skillLoading[1] == p2.m_skillLoading[1]){
					bool same = true;

					for(int y = 0; same && y < BOARD_SIZE; y++){
						for(int x = 0; same && x < BOARD_SIZE; x++){
							if(p1.m_board[y, x] != p2.m_board[y, x]){
								same = false;
							}
						}
					}

					if(same){
						path.m_paths.Remove(p2);
						ms_pathCount--;
						// Stepping j back keeps the inner index on the element that slid into slot
						// j after Remove.
						j--;
					}
				}
			}
		}
	}

	private bool isOnFixingTile(Path path, int x, int y, int playerID){
		Tile t = (Tile)path.m_specialTiles[y, x];
		// fixing_p1 converts a PLAYER_2 piece and fixing_p2 a PLAYER_1 piece; callers then hand
		// the piece to the opponent.
		bool isOnFixingTile = (t == Tile.fixing_p1 && playerID == PLAYER_2) || (t == Tile.fixing_p2 && playerID == PLAYER_1);
		return isOnFixingTile;
	}
	
	/// <summary>
	/// Adds one child for each move action whose target cell is free and empty. A clone adds a
	/// piece, and a teleport also empties the source cell.
	/// </summary>
	public void generatePath(int player, int x, int y, Path path){
		Action[] actions = m_game.m_move.m_actions;
		for(int i = 0; i < actions.Length; i++){
			if(m_abort){
				break;
			}
			
			int bufX = x + actions[i].m_xOffset;
			int bufY = y + actions[i].m_yOffset;
			if(actions[i].isAMove() && path.isFreeTile(bufX, bufY) && path.m_board[bufY, bufX] == EMPTY_TILE){
				Path bufferPath = new Path(path);
				bufferPath.m_parent = path;
				
				switch(actions[i].m_type){
					case ActionType.clone:
						bufferPath.m_move = new Move(actions[i].m_type, false, x, y, bufX, bufY, -1, -1);
						bufferPath.addCharacter(bufX, bufY, player);
					break;
					
					case ActionType.teleport:
						bufferPath.m_move = new Move(actions[i].m_type, false, x, y, bufX, bufY, -1, -1);
						bufferPath.addCharacter(bufX, bufY, player);
						bufferPath.removeCharacter(x, y);
					break;
				}
				// Capture runs before the fixing-tile conversion, so the piece captures for its
				// owner and only then changes side.
				captureAdjacent(bufX, bufY, bufferPath);
				if(isOnFixingTile(bufferPath, bufX, bufY, player)){
					bufferPath.removeCharacter(bufX, bufY);
					bufferPath.addCharacter(bufX, bufY, (player + 1) % 2);
				}
				bool fixing = handleFixing(bufX, bufY, bufferPath);
				if(fixing){
					bufferPath.increaseScore(player, SCORE_MOVE_BONUS_FIX, 0);
				}
				
				// On a teleporter, the variants with the piece moved to each usable exit replace
				// bufferPath. When the list is empty, bufferPath itself is added.
				List<Path> teleported = handleTeleport(bufX, bufY, x, y, bufferPath);
				if(teleported.Count != 0){
					for(int j = 0; j < teleported.Count; j++){
						updateWorstScore(teleported[j]);
						path.addChildPath(teleported[j]);
						ms_pathCount++;
					}
				} else {
					updateWorstScore(bufferPath);
					path.addChildPath(bufferPath);
					ms_pathCount++;
				}
			}
		}
	}
	
	/// <summary>
	/// Like generatePath, but uses the ninja pattern, always relocates the piece and spends the
	/// skill. Its Move is built with the flag set to true where plain moves pass false.
	/// </summary>
	public void generateNinjaPath(int player, int x, int y, Path path){
		Action[] actions = m_game.m_ninja.m_actions;
		for(int i = 0; i < actions.Length; i++){
			if(m_abort){
				break;
			}
			
			int bufX = x + actions[i].m_xOffset;
			int bufY = y + actions[i].m_yOffset;
			if(actions[i].isAMove() && path.isFreeTile(bufX, bufY) && path.m_board[bufY, bufX] == EMPTY_TILE){
				Path bufferPath = new Path(path);
				bufferPath.m_parent = path;
				
				bufferPath.setSkillLoading(player, SKILL_TURN_OFF);
				bufferPath.m_move = new Move(ActionType.teleport, true, x, y, bufX, bufY, -1, -1);
				bufferPath.addCharacter(bufX, bufY, player);
				bufferPath.removeCharacter(x, y);
				
				captureAdjacent(bufX, bufY, bufferPath);
				if(isOnFixingTile(bufferPath, bufX, bufY, player)){
					bufferPath.removeCharacter(bufX, bufY);
					bufferPath.addCharacter(bufX, bufY, (player + 1) % 2);
				}
				bool fixing = handleFixing(bufX, bufY, bufferPath);
				if(fixing){
					bufferPath.increaseScore(player, SCORE_MOVE_BONUS_FIX, 0);
				}
				
				List<Path> teleported = handleTeleport(bufX, bufY, x, y, bufferPath);
				if(teleported.Count != 0){
					for(int j = 0; j < teleported.Count; j++){
						updateWorstScore(teleported[j]);
						path.addChildPath(teleported[j]);
						ms_pathCount++;
					}
				} else {
					updateWorstScore(bufferPath);
					path.addChildPath(bufferPath);
					ms_pathCount++;
				}
			}
		}
	}
	
	/// <summary>
	/// While the piece can still move, it may take over any enemy piece that can move and is not on
	/// a fixing tile, leaving its own cell empty. Captures around the target use
	/// m_game.m_priestCapture. No fixing or teleport step is applied.
	/// </summary>
	public void generatePriestPath(int player, int x, int y, Path path){
		if(canMove(x, y, path)){
			// Player IDs are 0 and 1, so (player + 1) % 2 gives the other side.
			int ennemy = (player + 1) % 2;
			for(int j = 0; j < BOARD_SIZE; j++){
				for(int i = 0; i < BOARD_SIZE; i++){
					if(m_abort){
						return;
					}
					
					if(path.m_board[j, i] == ennemy && canMove(i, j, path) && !path.isFixingTile(i, j)){
						Path bufferPath = new Path(path);
						bufferPath.m_parent = path;
						
						bufferPath.setSkillLoading(player, SKILL_TURN_OFF);
						bufferPath.m_move = new Move(ActionType.none, true, x, y, i, j, -1, -1);
						bufferPath.removeCharacter(i, j);
						bufferPath.addCharacter(i, j, player);
						bufferPath.removeCharacter(x, y);
						
						captureAdjacent(i, j, bufferPath, false, m_game.m_priestCapture);
						if(isOnFixingTile(bufferPath, i, j, player)){
							bufferPath.removeCharacter(i, j);
							bufferPath.addCharacter(i, j, (player + 1) % 2);
						}
						updateWorstScore(bufferPath);
						path.addChildPath(bufferPath);
						ms_pathCount++;
					}
				}
			}
		}
	}

	/// <summary>
	/// Uses the plain move pattern but asks captureAdjacent for the cells it took, then hands them
	/// to captureOneAround. Children enter the tree only through captureOneAround, one for each
	/// extra cell it can capture.
	/// </summary>
	public void generateWarriorPath(int player, int x, int y, Path path){
		Action[] actions = m_game.m_move.m_actions;
		for(int i = 0; i < actions.Length; i++){
			if(m_abort){
				break;
			}
			
			int bufX = x + actions[i].m_xOffset;
			int bufY = y + actions[i].m_yOffset;
			if(actions[i].isAMove() && path.isFreeTile(bufX, bufY) && path.m_board[bufY, bufX] == EMPTY_TILE){
				Path bufferPath = new Path(path);
				bufferPath.m_parent = path;
				
				switch(actions[i].m_type){
					case ActionType.clone:
						bufferPath.m_move = new Move(actions[i].m_type, true, x, y, bufX, bufY, -1, -1);
						bufferPath.addCharacter(bufX, bufY, player);
					break;
					
					case ActionType.teleport:
						bufferPath.m_move = new Move(actions[i].m_type, true, x, y, bufX, bufY, -1, -1);
						bufferPath.addCharacter(bufX, bufY, player);
						bufferPath.removeCharacter(x, y);
					break;
				}
				
				List<Position> captured = captureAdjacent(bufX, bufY, bufferPath, true);
				if(isOnFixingTile(bufferPath, bufX, bufY, player)){
					bufferPath.removeCharacter(bufX, bufY);
					bufferPath.addCharacter(bufX, bufY, (player + 1) % 2);
				}
				
				List<List<Position>> capturedLists = new List<List<Position>>();
				// handleTeleport appends one captured list per returned variant, in the same
				// order, so index j pairs each variant with its own captures; the captures made
				// before teleporting are added to each list.
				List<Path> teleported = handleTeleport(bufX, bufY, x, y, bufferPath, capturedLists);
				if(teleported.Count != 0){
					for(int j = 0; j < teleported.Count; j++){
						capturedLists[j].AddRange(captured);
						if(capturedLists[j] != null && capturedLists[j].Count > 0){
							captureOneAround(bufX, bufY, capturedLists[j], teleported[j]);
						}
					}
				} else {
					if(captured != null && captured.Count > 0){
						captureOneAround(bufX, bufY, captured, bufferPath);
					}
				}	
			}
		}
	}
	
	/// <summary>
	/// Spends the skill to clone into two different free cells at once. Starting m at i + 1
	/// generates each unordered pair of clone actions once, which is why i stops one short of the
	/// end.
	/// </summary>
	public void generateRobotPath(int player, int x, int y, Path path){
		Action[] actions = m_game.m_cloneOnly.m_actions;
		for(int i = 0; i < actions.Length - 1; i++){
			if(m_abort){
				break;
			}
			
			int bufX = x + actions[i].m_xOffset;
			int bufY = y + actions[i].m_yOffset;
			if(actions[i].isAMove() && path.isFreeTile(bufX, bufY) && path.m_board[bufY, bufX] == EMPTY_TILE){
				for(int m = i + 1; m < actions.Length; m++){
					int bufX2 = x + actions[m].m_xOffset;
					int bufY2 = y + actions[m].m_yOffset;
					if(actions[m].isAMove() && path.isFreeTile(bufX2, bufY2) && path.m_board[bufY2, bufX2] == EMPTY_TILE){
						Path bufferPath = new Path(path);
						bufferPath.m_parent = path;
						
						bufferPath.setSkillLoading(player, SKILL_TURN_OFF);
						bufferPath.m_move = new Move(ActionType.clone, true, x, y, bufX, bufY, bufX2, bufY2);
						bufferPath.addCharacter(bufX, bufY, player);
						bufferPath.addCharacter(bufX2, bufY2, player);
						// Each new piece captures and is checked for an enemy fixing tile in turn,
						// so the second piece sees the board the first one left.
						captureAdjacent(bufX, bufY, bufferPath);
						
						if(isOnFixingTile(bufferPath, bufX, bufY, player)){
							bufferPath.removeCharacter(bufX, bufY);
							bufferPath.addCharacter(bufX, bufY, (player + 1) % 2);
						}
						captureAdjacent(bufX2, bufY2, bufferPath);
						if(isOnFixingTile(bufferPath, bufX2, bufY2, player)){
							bufferPath.removeCharacter(bufX2, bufY2);
							bufferPath.addCharacter(bufX2, bufY2, (player + 1) % 2);
						}
						
						bool fixing = handleFixing(bufX, bufY, bufferPath);
						if(fixing){
							bufferPath.increaseScore(player, SCORE_MOVE_BONUS_FIX, 0);
						}
						fixing = handleFixing(bufX2, bufY2, bufferPath);
						if(fixing){
							bufferPath.increaseScore(player, SCORE_MOVE_BONUS_FIX, 0);
						}
						
						List<Path> teleported = handleTeleport(bufX, bufY, x, y, bufferPath);
						// Both sets of teleport variants are built from the same bufferPath, so
						// each variant moves only the piece on that teleporter.
						teleported.AddRange(handleTeleport(bufX2, bufY2, x, y, bufferPath));
						if(teleported.Count != 0){
							for(int j = 0; j < teleported.Count; j++){
								updateWorstScore(teleported[j]);
								path.addChildPath(teleported[j]);
								ms_pathCount++;
							}
						} else {
							updateWorstScore(bufferPath);
							path.addChildPath(bufferPath);
							ms_pathCount++;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// A piece standing on its own side's fixing tile counts as fixed, and captureAdjacent and
	/// captureOneAround skip it.
	/// </summary>
	private bool isFixedByTile(Path path, int x, int y){
		bool isFixed = false;
		Tile t = (Tile)path.m_specialTiles[y, x];
		int occupiedBy = path.m_board[y, x];
		
		isFixed = (t == Tile.fixing_p1 && occupiedBy == PLAYER_1) || (t == Tile.fixing_p2 && occupiedBy == PLAYER_2);
		
		return isFixed;
	}
	
	/// <summary>
	/// Turns each enemy or void cell reached by a capture action from (x, y) into the capturer's
	/// cell, unless the cell is fixed by its own fixing tile. The capturer is the code at (x, y)
	/// passed through Player.toPlayerID. Returns the captured positions when returnCaptured is
	/// true, otherwise null.
	/// </summary>
	public List<Position> captureAdjacent(int x, int y, Path path, bool returnCaptured = false, Pattern pattern = null){
		List<Position> captured = null;
		if(returnCaptured){
			captured = new List<Position>();
		}
		
		
		Action[] actions = m_game.m_capture.m_actions;
		if(pattern != null){
			actions = pattern.m_actions;
		}
		List<Position> toCaptureTiles = new List<Position>(8);
		int toCaptureCount = 0;
		int playerID = path.m_board[y, x];
		playerID = Player.toPlayerID(playerID);
		for(int i = 0; i < actions.Length; i++){
			Action act = actions[i];
			if(act.m_type == ActionType.capture){
				int bufX = x + act.m_xOffset;
				int bufY = y + act.m_yOffset;
				if(m_board.isInBoard(bufX, bufY)){
					if(path.m_board[bufY, bufX] == ((playerID + 1) % 2) || path.m_board[bufY, bufX] == VOID_TILE){
						
						if(!isFixedByTile(path, bufX, bufY)){
							toCaptureTiles.Add(new Position(bufX, bufY));
						}
					}
				}
			}
		}
		
		toCaptureCount = toCaptureTiles.Count;
		for(int i = 0; i < toCaptureCount; i++){
			Position pos = toCaptureTiles[i];
			int tileX = pos.x;
			int tileY = pos.y;
			
			// A void cell earns SCORE_CAPTURE_BONUS_VOID extra. decreaseScore gets the old cell
			// code, so it must run before the cell is overwritten.
			if(path.m_board[tileY, tileX] == VOID_TILE){
				path.increaseScore(playerID, SCORE_CAPTURE_BONUS_VOID, 0);
			}
			path.decreaseScore(path.m_board[tileY, tileX]);
			path.increaseScore(playerID);
		
			path.m_board[tileY, tileX] = playerID;
			if(returnCaptured){
				captured.Add(new Position(tileX, tileY));
			}
		}
		return captured;
	}

	/// <summary>
	/// Follow-up capture for the warrior. Collects the enemy or void cells that a capture action
	/// reaches from any cell just taken. For each distinct one it adds a sibling of path with the
	/// same parent and move, where that single cell is also captured. The capturer is read from
	/// captured[0], so captured must not be empty.
	/// </summary>
	public void captureOneAround(int x, int y, List<Position> captured, Path path){
		int playerID = path.m_board[captured[0].y, captured[0].x];
		playerID = Player.toPlayerID(playerID);
		List<Position> toCaptureTiles = new List<Position>();
		for(int j = 0; j < captured.Count; j++){
			for(int i = 0; i < m_game.m_capture.m_actions.Length; i++){
				Action act = m_game.m_capture.m_actions[i];
				if(act.m_type == ActionType.capture){
					int bufX = captured[j].x + act.m_xOffset;
					int bufY = captured[j].y + act.m_yOffset;
					if(m_board.isInBoard(bufX, bufY)){
						if(path.m_board[bufY, bufX] == ((playerID + 1) % 2) || path.m_board[bufY, bufX] == VOID_TILE){
							
							if(!isFixedByTile(path, bufX, bufY)){
								toCaptureTiles.Add(new Position(bufX, bufY));
							}
						}
					}
				}
			}
		}


		// Cells reachable from two captured cells are gathered twice; this removes the repeats so
		// each one yields a single sibling.
		if (toCaptureTiles.Count > 0) {
			for(int i = 0; i < toCaptureTiles.Count - 1; i++){
				for(int j = i + 1; j < toCaptureTiles.Count; j++){
					if(Position.equals(toCaptureTiles[i], toCaptureTiles[j])){
						toCaptureTiles.RemoveAt(j);
						j--;
					}
				}
			}
			
			for(int i = 0; i < toCaptureTiles.Count; i++){
				Path bufferPath = new Path(path);
				// Attaching to path's parent makes the new node a sibling of path, not its child.
				bufferPath.m_parent = path.m_parent;
				bufferPath.setSkillLoading(playerID, SKILL_TURN_OFF);
				bufferPath.m_move = path.m_move;
				Position pos = toCaptureTiles[i];
				int tileX = pos.x;
				int tileY = pos.y;
				bufferPath.decreaseScore(bufferPath.m_board[tileY, tileX]);
				bufferPath.increaseScore(playerID);
				
				bufferPath.m_board[tileY, tileX] = playerID;
				
				// Fixing is checked at the warrior's landing cell (x, y), not at the newly
				// captured cell.
				bool fixing = handleFixing(x, y, bufferPath);
				if(fixing){
					bufferPath.increaseScore(playerID, SCORE_MOVE_BONUS_FIX, 0);
				}
				
				//mettre à jour le score minimum
				updateWorstScore(bufferPath);
				
				bufferPath.m_parent.addChildPath(bufferPath);
				ms_pathCount++;
			}
		}
	}
	
	public bool canMove(int x, int y, Path path){
		//return false if the character at x, y can't move
		for(int i = 0; i < m_game.m_move.m_actions.Length; i++){
			Action act = m_game.m_move.m_actions[i];
			int bufX = x + act.m_xOffset;
			int bufY = y + act.m_yOffset;
			if(act.isAMove() && path.isFreeTile(bufX, bufY) && path.m_board[bufY, bufX] == EMPTY_TILE){
				return true;
			}
		}
		
		return false;
	}
	
	public bool canAnyCharacterMove(Path path, int playerID){
		//check whether any character owned by playerID can move in the corresponding path
		bool foundAMovableCharacter = false;
		
		for(int y = 0; !foundAMovableCharacter && y < BOARD_SIZE; y++){
			for(int x = 0; !foundAMovableCharacter && x < BOARD_SIZE; x++){
				if(path.m_board[y, x] == playerID){
					foundAMovableCharacter = canMove(x, y, path);
				}
			}
		}
		
		return foundAMovableCharacter;
	}
	
	/// <summary>
	/// On the board's neutral fixing tile, the piece becomes FIXED_OFFSET plus its owner code. Each
	/// cell the fixing pattern reaches that the board reports as fixing-free becomes that owner's
	/// fixing tile in m_specialTiles.
	/// </summary>
	private bool handleFixing(int x, int y, Path path){
		//return true if the player has move on a fixing tile
		bool isOnFixingTile = false;
		
		Tile currentTile = m_board.getTile(x, y);
		if(currentTile == Tile.fixing){
			isOnFixingTile = true;
		
			int playerID = path.m_board[y, x];
			path.m_board[y, x] = FIXED_OFFSET + playerID;

			Pattern fixingPattern = m_game.m_fixing;
			Action[] actions = fixingPattern.m_actions;
			foreach(Action act in actions){
				if(act.m_type == ActionType.fixing){
					int bufX = x + act.m_xOffset;
					int bufY = y + act.m_yOffset;
					if(m_board.isInBoard(bufX, bufY) && m_board.isFixingFreeTile(bufX, bufY)){
						path.m_specialTiles[bufY, bufX] = FIXING_TILE_OFFSET + playerID;
					}
				}
			}
			
			// If the fixed side has no piece left that can move, the path is marked dead, and
			// chooseBetweenPossiblePaths skips it whenever a live path exists.
			if(!canAnyCharacterMove(path, playerID)){
				path.m_isDeadPath = true;
			}
		}
		
		return isOnFixingTile;
	}

	private bool isTeleporter(Tile tile){
		return tile == Tile.tp_1 || tile == Tile.tp_2 || tile == Tile.tp_3 || tile == Tile.tp_4;
	}

	/// <summary>
	/// When (x, y) is a teleporter, returns one new Path for each usable exit with the piece moved
	/// there; otherwise, or when no exit is usable, returns an empty list. A teleporter already
	/// recorded in this path's m_specialTiles has a single exit. Otherwise every possible exit not
	/// itself marked as a teleporter is tried.
	/// </summary>
	private List<Path> handleTeleport(int x, int y, int fromX, int fromY, Path path, List<List<Position>> capturedLists = null){
		Tile currentTile = m_board.getTile(x, y);
		List<Path> teleported = new List<Path>();
		if(isTeleporter(currentTile)){
			List<Position> teleportExits = new List<Position>();
			if(path.m_specialTiles[y, x] != 0){
				teleportExits.Add(m_board.getTeleporterExit(x, y));
			} else {
				teleportExits = m_board.getTeleporterPossibleExits(x, y);
				for(int i = 0; i < teleportExits.Count; i++){
					if(isTeleporter((Tile)path.m_specialTiles[teleportExits[i].y, teleportExits[i].x])){
						teleportExits.RemoveAt(i);
						i--;
					}
				}
			}
			for(int i = 0; i < teleportExits.Count; i++){
				Path bufferPath = new Path(path);
				Position e = teleportExits[i];
				if(bufferPath.m_board[e.y, e.x] == EMPTY_TILE){
					// The piece keeps going in its approach direction. Example: arriving at (4,3)
					// from (2,3) gives direction (1,0), clamped from (2,0). Exit (6,1) then lands
					// on (7,1) if that cell is free and empty, otherwise on (6,1).
					int tpDirX = x - fromX;
					int tpDirY = y - fromY;
					tpDirX = UnityEngine.Mathf.Clamp(tpDirX, -1, 1);
					tpDirY = UnityEngine.Mathf.Clamp(tpDirY, -1, 1);
					
					int nextTileX = e.x + tpDirX;
					int nextTileY = e.y + tpDirY;
					
					Position teleportTile = e;
					if(m_board.isFreeTile(nextTileX, nextTileY) && bufferPath.m_board[nextTileY, nextTileX] == EMPTY_TILE){
						teleportTile.x = nextTileX;
						teleportTile.y = nextTileY;
					}
					if(bufferPath.m_board[teleportTile.y, teleportTile.x] == EMPTY_TILE){
						// The variant replaces path: it takes path's parent and move, so callers
						// add it under the same parent.
						bufferPath.m_parent = path.m_parent;
						bufferPath.m_move = path.m_move;
						bufferPath.m_board[teleportTile.y, teleportTile.x] = bufferPath.m_board[y, x];
						bufferPath.m_board[y, x] = EMPTY_TILE;

						// Records this teleporter pair until the path knows one exit for each
						// pair; for example, 4 teleporters allow 2 recorded pairs.
						if(bufferPath.m_tpKnownExits < m_board.m_teleporters.Count / 2){
							bufferPath.m_specialTiles[y, x] = (int)currentTile;
							bufferPath.m_specialTiles[e.y, e.x] = (int)currentTile;
							bufferPath.m_tpKnownExits++;
						}

						if(capturedLists != null){
							capturedLists.Add(captureAdjacent(teleportTile.x, teleportTile.y, bufferPath, true));
						} else {
							captureAdjacent(teleportTile.x, teleportTile.y, bufferPath);
						}
						
						bool fixing = handleFixing(teleportTile.x, teleportTile.y, bufferPath);
						
						// The owner is read after capture and fixing, because handleFixing may
						// have rewritten the cell to a fixed code.
						int playerID = Player.toPlayerID(bufferPath.m_board[teleportTile.y, teleportTile.x]);
						if(fixing){
							bufferPath.increaseScore(playerID, SCORE_MOVE_BONUS_FIX, 0);
						}

						if(isOnFixingTile(bufferPath, teleportTile.x, teleportTile.y, playerID)){
							bufferPath.removeCharacter(teleportTile.x, teleportTile.y);
							bufferPath.addCharacter(teleportTile.x, teleportTile.y, (playerID + 1) % 2);
						}
						teleported.Add(bufferPath);
					}
				}
			}
		}
		
		return teleported;
	}
	
	/// <summary>
	/// Lowers each player's worst-child score on the parent to this child's score where it is
	/// smaller; m_parent must be set.
	/// </summary>
	private void updateWorstScore(Path path){
		if(path.m_scores[PLAYER_1] < path.m_parent.m_childsWorstScore[PLAYER_1]){
			path.m_parent.m_childsWorstScore[PLAYER_1] = path.m_scores[PLAYER_1];
		}
		if(path.m_scores[PLAYER_2] < path.m_parent.m_childsWorstScore[PLAYER_2]){
			path.m_parent.m_childsWorstScore[PLAYER_2] = path.m_scores[PLAYER_2];
		}
	}
	
	/// <summary>
	/// Recursive x!, returning 1 for any x of 1 or less; 12! is the largest value that fits in an
	/// int.
	/// </summary>
	private int factorial(int x){
		int result = 1;
		
		if(x > 1){
			result = x * factorial(x - 1);
		}
		return result;
	}

	/// <summary>
	/// Depth-first: fills empty slots with 1, 2, ... in visiting order and copies the array once
	/// valueCount slots are filled, giving valueCount! arrays. For example, valueCount 2 yields
	/// [1,2] and then [2,1]. The first call sets depth 0, so values[0] stays 0 and is picked like
	/// any empty slot. Each call restores its slot and the depth on return.
	/// </summary>
	private void permutation(List<int[]> permutations, int[] values, int valueCount, int k)
	{
		ms_premutationLevel++;
		values[k] = ms_premutationLevel;
		
		if (ms_premutationLevel == valueCount)
		{
			int[] copy = new int[valueCount];
			values.CopyTo(copy, 0);
			permutations.Add(copy);
			
		}
		else
		{
			for (int i = 0; i < valueCount; i++)
			{
				if (values[i] == 0)
				{
					permutation(permutations, values, valueCount, i);
				}
			}
		}
		ms_premutationLevel--;
		values[k] = 0;
	}
	
	/// <summary>
	/// For each ordering of the child's cells holding NEUTRAL_MOVED_OFFSET + playerID, moves those
	/// pieces one at a time by each teleport action of the neutral pattern. A move needs a free,
	/// empty cell that is neither a fixing nor a special tile, and it captures around the landing.
	/// Each resulting board is added to parent; with no such pieces the child is added unchanged.
	/// </summary>
	private void addNeutralMoves(Path parent, Path child, int playerID){
		Action[] actions = m_game.m_neutralMove.m_actions;
		int addedPiece = NEUTRAL_MOVED_OFFSET + playerID;
		
		List<Position> neutralMovedTiles = new List<Position>();
		for(int y = 0; y < BOARD_SIZE; y++){
			for(int x = 0; x < BOARD_SIZE; x++){
				if(child.m_board[y, x] == addedPiece){
					neutralMovedTiles.Add(new Position(x, y));
				}
			}
		}
		
		int posCount = neutralMovedTiles.Count;
		
		if(posCount > 0){
			int permutationCount = factorial(posCount);
			int[] values = new int[posCount];
			
			List<int[]> permutations = new List<int[]>(permutationCount);
			ms_premutationLevel = -1;
			permutation(permutations, values, posCount, 0);
			
			for(int j = 0; j < permutations.Count; j++){
				Path bufferChild = new Path(child);
				bufferChild.m_move = child.m_move;
				bufferChild.m_parent = parent;
				
				List<Path> bufferPaths = new List<Path>();
				bufferPaths.Add(bufferChild);
				List<Path> bufferPaths2 = null;
				int[] permutatedPositions = permutations[j];
				for(int i = 0; i < posCount; i++){
					bufferPaths2 = new List<Path>();
					// Permutation values run from 1 to posCount, hence the -1.
					int index = permutatedPositions[i] - 1;
					Position pos = neutralMovedTiles[index];
					int posX = pos.x;
					int posY = pos.y;
					int pathCount = bufferPaths.Count;
					for(int k = 0; k < pathCount; k++){
						Path bufferPath = bufferPaths[k];
						for(int a = 0; a < actions.Length; a++){
							Action act = actions[a];
							if(act.m_type == ActionType.teleport){
								int bufX = posX + act.m_xOffset;
								int bufY = posY + act.m_yOffset;
								if(bufferPath.isFreeTile(bufX, bufY) && bufferPath.m_board[bufY, bufX] == EMPTY_TILE && !bufferPath.isFixingTile(bufX, bufY) && !m_board.isSpecialTile(bufX, bufY)){
									Path bufferChild2 = new Path(bufferPath);
									bufferChild2.m_move = child.m_move;
									bufferChild2.m_parent = parent;
									bufferChild2.removeCharacter(posX, posY);
									bufferChild2.addCharacter(bufX, bufY, addedPiece);
									captureAdjacent(bufX, bufY, bufferChild2);
									
									bufferPaths2.Add(bufferChild2);
								}
							}
						}
					}
					// Only boards where every piece found a move carry on; if some piece has none,
					// bufferPaths2 ends empty and this ordering adds nothing.
					bufferPaths = bufferPaths2;
				}
				
				for(int i = 0; i < bufferPaths2.Count; i++){
					ms_pathCount++;
					updateWorstScore(bufferPaths2[i]);
					parent.addChildPath(bufferPaths2[i]);
				}
			}
		} else {
			ms_pathCount++;
			updateWorstScore(child);
			parent.addChildPath(child);
		}
	}
}
