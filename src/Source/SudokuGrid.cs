/*
 * The game's grid control, built on the display: it keeps the selected cell, changes it by keys
 * and clicks, and reports changes through GridEvent. GridMode decides what the player may do. Only
 * Edit allows changes and draws the selection frame. Solution swaps the shown grid for the array
 * that GridSolutionRequested returns.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Sudoku.Enums;

namespace Sudoku.Components {
	// The game's grid: writes the player's entries into the arrays that SetGrid hands it.
	public class SudokuGrid : SudokuDisplay {

		#region Events

		public delegate void GridModeChangedEventHandler(object sender, GridModeChangedEventArgs gmce);
		public delegate int[,] GridSolutionRequestedEventHandler(object sender);
		public delegate void GridEventHandler(object sender, GridEventArgs e);

		public event GridModeChangedEventHandler GridModeChanged;
		public event GridSolutionRequestedEventHandler GridSolutionRequested;
		public event GridEventHandler GridEvent;

		public class GridModeChangedEventArgs : EventArgs {
			public GridModes ChangingTo;

			public GridModeChangedEventArgs(GridModes changingTo) {
				this.ChangingTo = changingTo;
			}
		}

		public class GridEventArgs : EventArgs {
			public EventsEnum Event;
			public int CellX;
			public int CellY;
			/// <summary>
			/// CurrentValue is the active cell's value when the event is raised; MouseX and MouseY
			/// are set only for ShowPopUp, in the parent's coordinates, and are 0 otherwise.
			/// </summary>
			public int CurrentValue;
			public int MouseX;
			public int MouseY;

			public GridEventArgs(EventsEnum gridEvent, int cellX, int cellY, int currentValue, int mouseX, int mouseY) {
				this.Event = gridEvent;
				this.CellX = cellX;
				this.CellY = cellY;
				this.CurrentValue = currentValue;
				this.MouseX = mouseX;
				this.MouseY = mouseY;
			}
		}

		#endregion Events

		private GridModes gridMode = GridModes.Idle;
		/// <summary>
		/// Column and row of the selected cell, each 0-8.
		/// </summary>
		private Point activeCell = new Point(0, 0);

		#region Properties

		// Solution shows the grid that GridSolutionRequested returns.
		public GridModes GridMode {
			get { return this.gridMode; }
			set {
				// Listeners hear of the change before gridMode holds it, so they can still read
				// the old mode.
				if (this.GridModeChanged != null)
					this.GridModeChanged(this, new GridModeChangedEventArgs(value));
				this.gridMode = value;
				if ((value == GridModes.Solution) && (this.GridSolutionRequested != null))
					this.grid = this.GridSolutionRequested(this);
				this.Invalidate();
			}
		}

		public int ActiveCellValue {
			get { return this.grid[this.activeCell.X, this.activeCell.Y]; }
			set {
				// Outside Edit, or on a blocked or hinted cell, the set is ignored and no event is
				// raised.
				if (this.UserCanChangeCell(this.activeCell)) {
					this.grid[this.activeCell.X, this.activeCell.Y] = value;
					// Setting 0 reports Blank; any other value reports CellValueChanged.
					this.OnGridEvent(value == 0 ? EventsEnum.Blank : EventsEnum.CellValueChanged, 0, 0);
				}
			}
		}

		public CellStatus ActiveCellState {
			get { return this.status[this.activeCell.X, this.activeCell.Y]; }
			set { this.status[this.activeCell.X, this.activeCell.Y] = value; }
		}

		#endregion Properties

		/// <summary>
		/// Both arrays are kept by reference and must be 9x9.
		/// </summary>
		public void SetGrid(int[,] grid, CellStatus[,] status) {
			this.grid = grid;
			this.status = status;
			this.Invalidate();
		}

		public Point GetActiveCell() {
			return this.activeCell;
		}

		/// <summary>
		/// Moves the selection back to the top-left cell.
		/// </summary>
		public void SetActiveCell() {
			this.activeCell = new Point(0, 0);
			this.Invalidate();
		}

		public void UpdateCells(Point cell) {
			// Repaints only that cell's rectangle.
			this.Invalidate(this.GetCellRectangle(cell.X, cell.Y));
		}

		public bool UserCanChangeCell(Point cell) {
			return this.UserCanChangeCell(cell.X, cell.Y);
		}

		// Only in Edit, and never a starting cell or a hint.
		public bool UserCanChangeCell(int x, int y) {
			return (this.gridMode == GridModes.Edit) && (this.status[x, y] == CellStatus.Clear);
		}

		/// <summary>
		/// Unlike ActiveCellValue, this writes in any mode and into any cell. The cell then becomes
		/// Hint, which UserCanChangeCell refuses from then on.
		/// </summary>
		public void MarkCellAsHinted(int value) {
			this.grid[this.activeCell.X, this.activeCell.Y] = value;
			this.ActiveCellState = CellStatus.Hint;
			this.OnGridEvent(EventsEnum.CellValueChanged, 0, 0);
		}

		#region Input

		// Taken here, before the form swallows the arrows.
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			Point cell = this.activeCell;

			// Arrows wrap around the grid: Left from column 0 goes to (0 + 8) % 9 = 8.
			if (keyData == Keys.Left)
				cell.X = (cell.X + 8) % 9;
			else if (keyData == Keys.Right)
				cell.X = (cell.X + 1) % 9;
			else if (keyData == Keys.Up)
				cell.Y = (cell.Y + 8) % 9;
			else if (keyData == Keys.Down)
				cell.Y = (cell.Y + 1) % 9;
			else if ((keyData >= Keys.D0) && (keyData <= Keys.D9))
				this.ActiveCellValue = keyData - Keys.D0;
			else if ((keyData >= Keys.NumPad0) && (keyData <= Keys.NumPad9))
				this.ActiveCellValue = keyData - Keys.NumPad0;
			else if ((keyData == Keys.Delete) || (keyData == Keys.Back))
				this.ActiveCellValue = 0;
			else
				return base.ProcessCmdKey(ref msg, keyData);
			// Digit and delete keys reach here with cell unchanged, so the repaint shows the new
			// value.
			this.activeCell = cell;
			this.Invalidate();
			return true;
		}

		// A click selects the cell; a right click asks the form for its popup menu, at that point of the form.
		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			this.Focus();
			// A click in the margin, outside every cell, changes nothing.
			for (int x = 0; x < 9; x++)
				for (int y = 0; y < 9; y++)
					if (this.GetCellRectangle(x, y).Contains(e.X, e.Y)) {
						this.activeCell = new Point(x, y);
						this.Invalidate();
						// The point is shifted by the control's position so that the form can
						// place its menu.
						if (e.Button == MouseButtons.Right)
							this.OnGridEvent(EventsEnum.ShowPopUp, this.Left + e.X, this.Top + e.Y);
					}
		}

		#endregion Input

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			// The frame, inset 2 pixels, shows only in Edit.
			if (this.gridMode == GridModes.Edit) {
				Pen pen = new Pen(Color.DarkOrange, 3);
				Rectangle cell = this.GetCellRectangle(this.activeCell.X, this.activeCell.Y);

				cell.Inflate(-2, -2);
				e.Graphics.DrawRectangle(pen, cell);
				pen.Dispose();
			}
		}

		/// <summary>
		/// Every event carries activeCell, so handlers learn which cell it concerns.
		/// </summary>
		private void OnGridEvent(EventsEnum gridEvent, int mouseX, int mouseY) {
			if (this.GridEvent != null)
				this.GridEvent(this, new GridEventArgs(gridEvent, this.activeCell.X, this.activeCell.Y,
					this.ActiveCellValue, mouseX, mouseY));
		}
	}
}
