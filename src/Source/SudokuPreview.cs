using System;
using System.Drawing;

namespace Sudoku.Components {
	public class SudokuPreview : SudokuDisplay {
		private string underlyingFile = String.Empty;

		public SudokuPreview() {
			this.Size = new Size(164, 164);
		}

		// The puzzle that the file holds; an empty grid when it holds none.
		public string UnderlyingFile {
			get { return this.underlyingFile; }
			set {
				PuzzleStruct puzzle = new FileOperations().ReadPuzzleFromFile(value);

				this.underlyingFile = value;
				this.grid = puzzle.Grid;
				this.status = puzzle.StatusGrid;
				this.Invalidate();
			}
		}
	}
}
