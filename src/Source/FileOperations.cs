using System;
using System.IO;
using System.Text;

using Sudoku.Enums;

namespace Sudoku.Components {
	public class FileOperations {

		// .sfs holds the starting grid and the grid as it stands, one line each; .txt the puzzle
		// on one line; .ss the puzzle as a grid; .sdk the puzzle as a grid with its boxes drawn.
		public void SavePuzzleToFile(string filename, PuzzleStruct puzzle, FileMode mode) {
			SudokuConversion _SudokuConversion = new SudokuConversion();
			string text = _SudokuConversion.GetPuzzleAsString(puzzle.StartingGrid);

			switch (Path.GetExtension(filename).ToLower()) {
				case ".sfs":
					text += "\r\n" + _SudokuConversion.GetPuzzleAsString(puzzle.Grid);
					break;
				case ".ss":
					text = this.GetPuzzleAsGrid(text, false);
					break;
				case ".sdk":
					text = this.GetPuzzleAsGrid(text, true);
					break;
			}
			StreamWriter sw = new StreamWriter(new FileStream(filename, mode));
			sw.Write(text);
			sw.Close();
		}

		public PuzzleStruct ReadPuzzleFromFile(string filename) {
			SudokuConversion _SudokuConversion = new SudokuConversion();
			PuzzleStruct puzzle = new PuzzleStruct();

			puzzle.Reset();
			try {
				string[] parts = new string[] { File.ReadAllText(filename) };
				if (Path.GetExtension(filename).ToLower() == ".sfs")
					parts = parts[0].Split('\n');
				if (_SudokuConversion.ConvertFromString(parts[0], ref puzzle.StartingGrid) &&
					_SudokuConversion.ConvertFromString(parts[parts.Length - 1], ref puzzle.Grid)) {
					puzzle.BlockCells();
					puzzle.PuzzleMode = PuzzleModes.InitialPuzzle;
				}
			} catch (Exception) {
				// A file that can not be read holds no puzzle: PuzzleMode says so.
			}
			return puzzle;
		}

		private string GetPuzzleAsGrid(string line, bool formatted) {
			StringBuilder sb = new StringBuilder();

			for (int i = 0; i < 81; i++) {
				sb.Append(line[i]);
				if (formatted && ((i % 9 == 2) || (i % 9 == 5)))
					sb.Append('|');
				if (i % 9 == 8)
					sb.Append("\r\n");
				if (formatted && ((i == 26) || (i == 53)))
					sb.Append("---+---+---\r\n");
			}
			return sb.ToString();
		}
	}
}
