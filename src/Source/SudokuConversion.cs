using System;
using System.Drawing;
using System.Text;

namespace Sudoku.Components {
	public class SudokuConversion {

		// One line of 81 cells, row by row, '.' for a blank cell.
		public string GetPuzzleAsString(int[,] grid) {
			StringBuilder sb = new StringBuilder();

			for (int y = 0; y < 9; y++)
				for (int x = 0; x < 9; x++)
					sb.Append(grid[x, y] == 0 ? '.' : (char)('0' + grid[x, y]));
			return sb.ToString();
		}

		// Reads 81 cells ('1'-'9', '.' or '0' for a blank), row by row; the lines, spaces and
		// '|', '-', '+' of a grid or a formatted grid are passed over, anything else is refused.
		public bool ConvertFromString(string text, ref int[,] grid) {
			int[,] result = new int[9, 9];
			int count = 0;

			foreach (char c in text) {
				if ("|-+ \t\r\n".IndexOf(c) >= 0)
					continue;
				int value = c == '.' ? 0 : "0123456789".IndexOf(c);
				if ((value < 0) || (count == 81))
					return false;
				result[count % 9, count / 9] = value;
				count++;
			}
			if (count != 81)
				return false;
			grid = result;
			return true;
		}

		public bool CanConvertFromString(string text) {
			int[,] grid = new int[9, 9];

			return this.ConvertFromString(text, ref grid);
		}

		public Bitmap GetPuzzleAsBitmap(SudokuGrid grid) {
			Bitmap bmp = new Bitmap(grid.Width, grid.Height);
			Graphics g = Graphics.FromImage(bmp);

			grid.DrawGrid(g);
			g.Dispose();
			return bmp;
		}
	}
}
