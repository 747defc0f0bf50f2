/*
 * A control that paints a 9x9 grid of numbers from the grid and status arrays, which subclasses
 * fill. DrawGrid draws onto any Graphics, so the same code paints the screen and fills a bitmap.
 * GetCellRectangle sets the layout, and both drawing and hit-testing use it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Sudoku.Enums;

namespace Sudoku.Components {
	// Draws a 9x9 Sudoku grid with its numbers: the game's grid, the open dialog's preview and Copy's bitmap.
	public class SudokuDisplay : Control {
		/// <summary>
		/// Indexed [x, y], column then row; 0 leaves a cell empty.
		/// </summary>
		protected int[,] grid = new int[9, 9];
		protected CellStatus[,] status = new CellStatus[9, 9];
		private Color gridColor = Color.White;

		public SudokuDisplay() {
			this.SetStyle(ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);
		}

		public Color GridColor {
			get { return this.gridColor; }
			set {
				this.gridColor = value;
				this.Invalidate();
			}
		}

		// Starting cells in bold black, the player's entries in blue, hints in red.
		public void DrawGrid(Graphics g) {
			// Numbers are half a cell high, in pixels.
			Font font = new Font(this.Font.FontFamily, this.GetCellRectangle(0, 0).Height / 2, GraphicsUnit.Pixel);
			Font bold = new Font(font, FontStyle.Bold);
			Brush cellBrush = new SolidBrush(this.gridColor);
			Pen boxPen = new Pen(Color.Black, 2);
			StringFormat sf = new StringFormat();

			sf.Alignment = StringAlignment.Center;
			sf.LineAlignment = StringAlignment.Center;
			g.Clear(this.BackColor);
			for (int x = 0; x < 9; x++)
				for (int y = 0; y < 9; y++) {
					Rectangle cell = this.GetCellRectangle(x, y);
					g.FillRectangle(cellBrush, cell);
					g.DrawRectangle(Pens.Silver, cell);
					if (this.grid[x, y] != 0)
						g.DrawString(this.grid[x, y].ToString(), this.status[x, y] == CellStatus.Blocked ? bold : font,
							this.status[x, y] == CellStatus.Blocked ? Brushes.Black : this.status[x, y] == CellStatus.Hint ? Brushes.Red : Brushes.Blue,
							cell, sf);
				}
			// Each box spans the rectangles of its top-left and bottom-right cells; box 5 gives x
			// 6 and y 3, so it covers columns 6-8 and rows 3-5.
			for (int box = 0; box < 9; box++)
				g.DrawRectangle(boxPen, Rectangle.Union(this.GetCellRectangle(box % 3 * 3, box / 3 * 3),
					this.GetCellRectangle(box % 3 * 3 + 2, box / 3 * 3 + 2)));
			font.Dispose();
			bold.Dispose();
			cellBrush.Dispose();
			boxPen.Dispose();
		}

		protected Rectangle GetCellRectangle(int x, int y) {
			// The cell size comes from the shorter side, less 2 pixels so the borders fit, and the
			// grid is centred. A 164x164 control gives size (164 - 2) / 9 = 18 and a margin of
			// (164 - 162) / 2 = 1 on each side.
			int size = (Math.Min(this.Width, this.Height) - 2) / 9;

			return new Rectangle((this.Width - size * 9) / 2 + x * size, (this.Height - size * 9) / 2 + y * size, size, size);
		}

		protected override void OnPaint(PaintEventArgs e) {
			this.DrawGrid(e.Graphics);
		}
	}
}
