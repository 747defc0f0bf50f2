/*
 * A puzzle's grids and per-cell status, indexed [x, y] with 0 for a blank cell. Reset must run
 * before the other methods, because a new struct holds null arrays.
 */
using Sudoku.Enums;

namespace Sudoku.Components {
	public struct PuzzleStruct {
		public int[,] Grid;
		public int[,] StartingGrid;
		public int[,] SolutionGrid;
		public CellStatus[,] StatusGrid;
		public PuzzleModes PuzzleMode;

		public void Reset() {
			this.Grid = new int[9, 9];
			this.StartingGrid = new int[9, 9];
			this.SolutionGrid = new int[9, 9];
			this.StatusGrid = new CellStatus[9, 9];
			this.PuzzleMode = PuzzleModes.NoPuzzle;
		}

		/// <summary>
		/// Cells with a starting value become Blocked and all others Clear, which drops any Hint
		/// marks.
		/// </summary>
		public void BlockCells() {
			for (int x = 0; x < 9; x++)
				for (int y = 0; y < 9; y++)
					this.StatusGrid[x, y] = this.StartingGrid[x, y] != 0 ? CellStatus.Blocked : CellStatus.Clear;
		}

		public bool HasSolution() {
			return CountBlanks(this.SolutionGrid) == 0;
		}

		public int GetBlankCellsCount() {
			return CountBlanks(this.Grid);
		}

		private static int CountBlanks(int[,] grid) {
			int count = 0;

			foreach (int value in grid)
				if (value == 0)
					count++;
			return count;
		}
	}
}
