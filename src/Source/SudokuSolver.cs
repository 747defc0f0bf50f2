/*
 * Counts a grid's solutions by backtracking, stopping at two, and keeps the first one found.
 * SolvePuzzle resets the count, checks the given cells, then searches a copy of the grid. Solution
 * holds a result once a call has found one.
 */
namespace Sudoku.GeneratorSolver {
	public class SudokuSolver {

		public enum SolvingStatusEnum {
			SolvedUnique,
			SolvedMultiply,
			UnableToSolve,
			ErrorOnSolving
		}

		private int[,] solution = new int[9, 9];
		private int solutionsFound = 0;

		public int[,] Solution {
			get { return this.solution; }
		}

		public SolvingStatusEnum SolvePuzzle(int[,] grid) {
			this.solutionsFound = 0;
			// A grid whose given cells clash is reported as UnableToSolve without any search.
			if (SudokuValidations.IsGridValid(grid))
				this.Search((int[,])grid.Clone());

			if (this.solutionsFound == 0)
				return SolvingStatusEnum.UnableToSolve;
			return this.solutionsFound == 1 ? SolvingStatusEnum.SolvedUnique : SolvingStatusEnum.SolvedMultiply;
		}

		// Backtracking on the blank cell with the fewest candidates; stops at the second solution.
		private void Search(int[,] grid) {
			int bestX = -1;
			int bestY = 0;
			// 10 is more than any candidate count, so the first blank cell is always taken.
			int bestCount = 10;

			for (int x = 0; x < 9; x++)
				for (int y = 0; y < 9; y++)
					if (grid[x, y] == 0) {
						int count = 0;
						for (int value = 1; value <= 9; value++)
							if (SudokuValidations.IsValueAllowed(grid, x, y, value))
								count++;
						// A blank cell with no candidate gets a count of 0 and is picked; the loop
						// below then tries nothing, which ends that branch.
						if (count < bestCount) {
							bestX = x;
							bestY = y;
							bestCount = count;
						}
					}

			if (bestX < 0) {
				if (++this.solutionsFound == 1)
					this.solution = (int[,])grid.Clone();
				return;
			}
			for (int value = 1; (value <= 9) && (this.solutionsFound < 2); value++) {
				if (SudokuValidations.IsValueAllowed(grid, bestX, bestY, value)) {
					grid[bestX, bestY] = value;
					this.Search(grid);
				}
			}
			// Puts the blank back, so each caller up the recursion finds the grid as it left it.
			grid[bestX, bestY] = 0;
		}
	}
}
