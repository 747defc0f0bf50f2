namespace Sudoku.GeneratorSolver {
	public class SudokuValidations {
		public static bool IsGridValid(int[,] grid) {
			for (int x = 0; x < 9; x++)
				for (int y = 0; y < 9; y++)
					if ((grid[x, y] != 0) && !IsValueAllowed(grid, x, y, grid[x, y]))
						return false;
			return true;
		}

		// True when no other cell of the row, column or 3x3 box of (x, y) holds value.
		public static bool IsValueAllowed(int[,] grid, int x, int y, int value) {
			for (int i = 0; i < 9; i++) {
				int boxX = x / 3 * 3 + i % 3;
				int boxY = y / 3 * 3 + i / 3;

				if (((i != x) && (grid[i, y] == value)) || ((i != y) && (grid[x, i] == value)) ||
					(((boxX != x) || (boxY != y)) && (grid[boxX, boxY] == value)))
					return false;
			}
			return true;
		}
	}
}
