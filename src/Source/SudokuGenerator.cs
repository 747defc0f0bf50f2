using System;

namespace Sudoku.GeneratorSolver {
	public class SudokuGenerator {
		private static Random random = new Random();

		private int[,] generatedGrid = new int[9, 9];
		private int[,] solvedGrid = new int[9, 9];

		// A copy each time, so that the player's grid and the starting grid are not one array.
		public int[,] GeneratedGrid {
			get { return (int[,])this.generatedGrid.Clone(); }
		}

		public int[,] SolvedGrid {
			get { return this.solvedGrid; }
		}

		// Level 1, the only one the form asks for, blanks every cell that keeps the solution unique.
		public void GeneratePuzzle(int level) {
			SudokuSolver _SudokuSolver = new SudokuSolver();
			int[,] grid = new int[9, 9];
			int[] cells = Shuffle(81);

			// The three boxes on the diagonal share no row or column: fill them at random, solve the rest.
			for (int box = 0; box < 9; box += 4) {
				int[] values = Shuffle(9);
				for (int i = 0; i < 9; i++)
					grid[box % 3 * 3 + i % 3, box / 3 * 3 + i / 3] = values[i] + 1;
			}
			_SudokuSolver.SolvePuzzle(grid);
			this.solvedGrid = _SudokuSolver.Solution;
			this.generatedGrid = (int[,])this.solvedGrid.Clone();

			foreach (int cell in cells) {
				this.generatedGrid[cell % 9, cell / 9] = 0;
				if (_SudokuSolver.SolvePuzzle(this.generatedGrid) != SudokuSolver.SolvingStatusEnum.SolvedUnique)
					this.generatedGrid[cell % 9, cell / 9] = this.solvedGrid[cell % 9, cell / 9];
			}
		}

		private static int[] Shuffle(int count) {
			int[] values = new int[count];

			for (int i = 0; i < count; i++) {
				int j = random.Next(i + 1);
				values[i] = values[j];
				values[j] = i;
			}
			return values;
		}
	}
}
