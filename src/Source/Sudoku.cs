/*
 * Runs the main window of a Sudoku game. It hosts a grid control, a message strip and a help
 * panel, and routes events from the menus, the grid and the strip's buttons through one shared
 * PuzzleStruct, which holds the current, starting, status and solution grids. New, load from file
 * and load from clipboard each fill the puzzle, then share a common tail that puts the grid in
 * Edit mode and pushes the puzzle into it. Hints and computer solving compute the solution only
 * when the puzzle has none yet. Quitting and solving are two-step: the first request only shows a
 * question on the message strip, and its Yes button carries out the action.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Runtime.CompilerServices;

using Sudoku.ComCtl;
using Sudoku.Enums;
using Sudoku.Components;
using Sudoku.MessageStrip;
using Sudoku.GeneratorSolver;

namespace Sudoku {
	public class SudokuForm : Form {

		#region Constants

		private const string APPLICATION_TITLE = "Sudoku For Sure";

		#endregion Constants

		#region Members

		private System.Windows.Forms.MainMenu mnuSudoku;

		private System.Windows.Forms.ContextMenu mnuNumeros;
		private System.Windows.Forms.MenuItem mnuNum1;
		private System.Windows.Forms.MenuItem mnuNum2;
		private System.Windows.Forms.MenuItem mnuNum3;
		private System.Windows.Forms.MenuItem mnuNum4;
		private System.Windows.Forms.MenuItem mnuNum5;
		private System.Windows.Forms.MenuItem mnuNum6;
		private System.Windows.Forms.MenuItem mnuNum7;
		private System.Windows.Forms.MenuItem mnuNum8;
		private System.Windows.Forms.MenuItem mnuNum9;
		private System.Windows.Forms.MenuItem mnuClear;

		private System.Windows.Forms.MenuItem mnuNew;
		private System.Windows.Forms.MenuItem mnuSave;
		private System.Windows.Forms.MenuItem mnuExit;

		private System.Windows.Forms.MenuItem mnuHint;
		private System.Windows.Forms.MenuItem mnuSolve;
		private System.Windows.Forms.MenuItem mnuCopy;

		private System.Windows.Forms.MenuItem mnuGame;
		private System.Windows.Forms.MenuItem mnuGrid;
		private System.Windows.Forms.MenuItem mnuGameSep1;
		private System.Windows.Forms.MenuItem mnuGridSep1;

		private SudokuMessage sudokuMessage1;
		private MenuItem mnuPopupSep1;
		/// <summary>
		/// Shared puzzle state read and written by every handler; created in Sudoku_Load and
		/// replaced wholesale when a file is loaded.
		/// </summary>
		private PuzzleStruct puzzle;
		private SudokuGrid sudokuGrid1;
		private MenuItem mnuHelp;
		private MenuItem mnuHelpSep1;
		private Sudoku.ComCtl.Help SudokuHelp;
		private MenuItem mnuHowToPlay;
		private MenuItem mnuAbout;
		private MenuItem mnuLoad;
		private MenuItem mnuLoadFromFile;
		private MenuItem mnuLoadFromClipboard;

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Holds a preview control only while the open dialog is being shown; DisplayFileOpenDlg
		/// creates and disposes it on each call.
		/// </summary>
		private SudokuDisplay sudokuPreview = null;

		private Environment sudokuEnvironment = new Environment();
		/// <summary>
		/// Last known form width, used by OnResize to grow the grid by the change in width. It
		/// stays zero until the constructor sets it, so resizes raised during InitializeComponent
		/// leave the grid alone.
		/// </summary>
		private int WidthReference = 0;

		#endregion Members

		public SudokuForm() {
			InitializeComponent();
			this.WidthReference = this.Width;
		}

		[STAThread]
		static void Main() {
			try {
				// Exceptions that escape the message loop are only written to the console.
				Application.Run(new SudokuForm());
			} catch (Exception ex) {
				Console.WriteLine(ex.Message);
				Console.WriteLine(ex.Source);
				Console.WriteLine(ex.StackTrace);
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SudokuForm));
			this.mnuSudoku = new System.Windows.Forms.MainMenu();
			this.mnuGame = new System.Windows.Forms.MenuItem();
			this.mnuNew = new System.Windows.Forms.MenuItem();
			this.mnuLoad = new System.Windows.Forms.MenuItem();
			this.mnuLoadFromFile = new System.Windows.Forms.MenuItem();
			this.mnuLoadFromClipboard = new System.Windows.Forms.MenuItem();
			this.mnuSave = new System.Windows.Forms.MenuItem();
			this.mnuGameSep1 = new System.Windows.Forms.MenuItem();
			this.mnuExit = new System.Windows.Forms.MenuItem();
			this.mnuGrid = new System.Windows.Forms.MenuItem();
			this.mnuCopy = new System.Windows.Forms.MenuItem();
			this.mnuGridSep1 = new System.Windows.Forms.MenuItem();
			this.mnuHint = new System.Windows.Forms.MenuItem();
			this.mnuSolve = new System.Windows.Forms.MenuItem();
			this.mnuHelp = new System.Windows.Forms.MenuItem();
			this.mnuHowToPlay = new System.Windows.Forms.MenuItem();
			this.mnuHelpSep1 = new System.Windows.Forms.MenuItem();
			this.mnuAbout = new System.Windows.Forms.MenuItem();
			this.mnuNumeros = new System.Windows.Forms.ContextMenu();
			this.mnuClear = new System.Windows.Forms.MenuItem();
			this.mnuPopupSep1 = new System.Windows.Forms.MenuItem();
			this.mnuNum1 = new System.Windows.Forms.MenuItem();
			this.mnuNum2 = new System.Windows.Forms.MenuItem();
			this.mnuNum3 = new System.Windows.Forms.MenuItem();
			this.mnuNum4 = new System.Windows.Forms.MenuItem();
			this.mnuNum5 = new System.Windows.Forms.MenuItem();
			this.mnuNum6 = new System.Windows.Forms.MenuItem();
			this.mnuNum7 = new System.Windows.Forms.MenuItem();
			this.mnuNum8 = new System.Windows.Forms.MenuItem();
			this.mnuNum9 = new System.Windows.Forms.MenuItem();
			this.sudokuMessage1 = new Sudoku.MessageStrip.SudokuMessage();
			this.sudokuGrid1 = new SudokuGrid();
			this.SudokuHelp = new Sudoku.ComCtl.Help();
			this.SuspendLayout();
			// 
			// mnuSudoku
			// 
			this.mnuSudoku.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.mnuGame,
																					   this.mnuGrid,
																					   this.mnuHelp});
			// 
			// mnuGame
			// 
			this.mnuGame.Index = 0;
			this.mnuGame.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.mnuNew,
																					this.mnuLoad,
																					this.mnuSave,
																					this.mnuGameSep1,
																					this.mnuExit});
			this.mnuGame.Text = "&Game";
			// 
			// mnuNew
			// 
			this.mnuNew.Index = 0;
			this.mnuNew.Shortcut = System.Windows.Forms.Shortcut.F2;
			this.mnuNew.Text = "&New";
			this.mnuNew.Click += new System.EventHandler(this.mnuGame_Select);
			// 
			// mnuLoad
			// 
			this.mnuLoad.Index = 1;
			this.mnuLoad.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.mnuLoadFromFile,
																					this.mnuLoadFromClipboard});
			this.mnuLoad.Text = "&Load";
			this.mnuLoad.Popup += new System.EventHandler(this.mnuLoad_Popup);
			// 
			// mnuLoadFromFile
			// 
			this.mnuLoadFromFile.Index = 0;
			this.mnuLoadFromFile.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.mnuLoadFromFile.Text = "From file...";
			this.mnuLoadFromFile.Click += new System.EventHandler(this.mnuGame_Select);
			// 
			// mnuLoadFromClipboard
			// 
			this.mnuLoadFromClipboard.Index = 1;
			this.mnuLoadFromClipboard.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
			this.mnuLoadFromClipboard.Text = "From grid in clipboard";
			this.mnuLoadFromClipboard.Click += new System.EventHandler(this.mnuGame_Select);
			// 
			// mnuSave
			// 
			this.mnuSave.Enabled = false;
			this.mnuSave.Index = 2;
			this.mnuSave.Text = "&Save...";
			this.mnuSave.Click += new System.EventHandler(this.mnuGame_Select);
			// 
			// mnuGameSep1
			// 
			this.mnuGameSep1.Index = 3;
			this.mnuGameSep1.Text = "-";
			// 
			// mnuExit
			// 
			this.mnuExit.Index = 4;
			this.mnuExit.Text = "E&xit";
			this.mnuExit.Click += new System.EventHandler(this.mnuGame_Select);
			// 
			// mnuGrid
			// 
			this.mnuGrid.Index = 1;
			this.mnuGrid.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.mnuCopy,
																					this.mnuGridSep1,
																					this.mnuHint,
																					this.mnuSolve});
			this.mnuGrid.Text = "G&rid";
			this.mnuGrid.Click += new System.EventHandler(this.mnuGrid_Select);
			// 
			// mnuCopy
			// 
			this.mnuCopy.Index = 0;
			this.mnuCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.mnuCopy.Text = "&Copy";
			this.mnuCopy.Click += new System.EventHandler(this.mnuGrid_Select);
			// 
			// mnuGridSep1
			// 
			this.mnuGridSep1.Index = 1;
			this.mnuGridSep1.Text = "-";
			// 
			// mnuHint
			// 
			this.mnuHint.Index = 2;
			this.mnuHint.Shortcut = System.Windows.Forms.Shortcut.CtrlH;
			this.mnuHint.Text = "Hint";
			this.mnuHint.Click += new System.EventHandler(this.mnuGrid_Select);
			// 
			// mnuSolve
			// 
			this.mnuSolve.Index = 3;
			this.mnuSolve.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftS;
			this.mnuSolve.Text = "Solve";
			this.mnuSolve.Click += new System.EventHandler(this.mnuGrid_Select);
			// 
			// mnuHelp
			// 
			this.mnuHelp.Index = 2;
			this.mnuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mnuHowToPlay,
																					  this.mnuHelpSep1,
																					  this.mnuAbout});
			this.mnuHelp.Text = "&Help";
			// 
			// mnuHowToPlay
			// 
			this.mnuHowToPlay.Index = 0;
			this.mnuHowToPlay.Shortcut = System.Windows.Forms.Shortcut.F1;
			this.mnuHowToPlay.Text = "How to play";
			this.mnuHowToPlay.Click += new System.EventHandler(this.mnuHelp_Select);
			// 
			// mnuHelpSep1
			// 
			this.mnuHelpSep1.Index = 1;
			this.mnuHelpSep1.Text = "-";
			// 
			// mnuAbout
			// 
			this.mnuAbout.Index = 2;
			this.mnuAbout.Text = "About";
			this.mnuAbout.Click += new System.EventHandler(this.mnuHelp_Select);
			// 
			// mnuNumeros
			// 
			this.mnuNumeros.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.mnuClear,
																					   this.mnuPopupSep1,
																					   this.mnuNum1,
																					   this.mnuNum2,
																					   this.mnuNum3,
																					   this.mnuNum4,
																					   this.mnuNum5,
																					   this.mnuNum6,
																					   this.mnuNum7,
																					   this.mnuNum8,
																					   this.mnuNum9});
			// 
			// mnuClear
			// 
			this.mnuClear.Index = 0;
			this.mnuClear.Text = "Clear";
			this.mnuClear.Click += new System.EventHandler(this.mnuNumeros_Select);
			// 
			// mnuPopupSep1
			// 
			this.mnuPopupSep1.Index = 1;
			this.mnuPopupSep1.Text = "-";
			// 
			// mnuNum1
			// 
			this.mnuNum1.Index = 2;
			this.mnuNum1.Text = "1";
			this.mnuNum1.Click += new System.EventHandler(this.mnuNumeros_Select);
			// 
			// mnuNum2
			// 
			this.mnuNum2.Index = 3;
			this.mnuNum2.Text = "2";
			this.mnuNum2.Click += new System.EventHandler(this.mnuNumeros_Select);
			// 
			// mnuNum3
			// 
			this.mnuNum3.Index = 4;
			this.mnuNum3.Text = "3";
			this.mnuNum3.Click += new System.EventHandler(this.mnuNumeros_Select);
			// 
			// mnuNum4
			// 
			this.mnuNum4.Index = 5;
			this.mnuNum4.Text = "4";
			this.mnuNum4.Click += new System.EventHandler(this.mnuNumeros_Select);
			// 
			// mnuNum5
			// 
			this.mnuNum5.Index = 6;
			this.mnuNum5.Text = "5";
			this.mnuNum5.Click += new System.EventHandler(this.mnuNumeros_Select);
			// 
			// mnuNum6
			// 
			this.mnuNum6.Index = 7;
			this.mnuNum6.Text = "6";
			this.mnuNum6.Click += new System.EventHandler(this.mnuNumeros_Select);
			// 
			// mnuNum7
			// 
			this.mnuNum7.Index = 8;
			this.mnuNum7.Text = "7";
			this.mnuNum7.Click += new System.EventHandler(this.mnuNumeros_Select);
			// 
			// mnuNum8
			// 
			this.mnuNum8.Index = 9;
			this.mnuNum8.Text = "8";
			this.mnuNum8.Click += new System.EventHandler(this.mnuNumeros_Select);
			// 
			// mnuNum9
			// 
			this.mnuNum9.Index = 10;
			this.mnuNum9.Text = "9";
			this.mnuNum9.Click += new System.EventHandler(this.mnuNumeros_Select);
			// 
			// sudokuMessage1
			// 
			this.sudokuMessage1.Location = new System.Drawing.Point(0, 0);
			this.sudokuMessage1.Message = Sudoku.MessageStrip.MessagesEnum.None;
			this.sudokuMessage1.Name = "sudokuMessage1";
			this.sudokuMessage1.Size = new System.Drawing.Size(520, 24);
			this.sudokuMessage1.TabIndex = 0;
			this.sudokuMessage1.TabStop = false;
			this.sudokuMessage1.MessageButtonClicked += new Sudoku.MessageStrip.SudokuMessage.MessageButtonClickedHandler(this.sudokuMessage1_MessageButtonClicked);
			// 
			// sudokuGrid1
			// 
			this.sudokuGrid1.ActiveCellState = Sudoku.Enums.CellStatus.Clear;
			this.sudokuGrid1.ActiveCellValue = 0;
			this.sudokuGrid1.GridColor = System.Drawing.Color.Azure;
			this.sudokuGrid1.GridMode = Sudoku.Enums.GridModes.Idle;
			this.sudokuGrid1.Location = new System.Drawing.Point(40, 48);
			this.sudokuGrid1.Name = "sudokuGrid1";
			this.sudokuGrid1.Size = new System.Drawing.Size(448, 296);
			this.sudokuGrid1.TabIndex = 1;
			this.sudokuGrid1.GridModeChanged += new SudokuGrid.GridModeChangedEventHandler(this.sudokuGrid1_GridModeChanged);
			this.sudokuGrid1.GridSolutionRequested += new SudokuGrid.GridSolutionRequestedEventHandler(this.sudokuGrid1_GridSolutionRequested);
			this.sudokuGrid1.GridEvent += new SudokuGrid.GridEventHandler(this.sudokuGrid1_GridEvent);
			// 
			// SudokuHelp
			// 
			this.SudokuHelp.BackColor = System.Drawing.Color.White;
			this.SudokuHelp.HelpContents = Sudoku.ComCtl.HelpContentsEnum.None;
			this.SudokuHelp.Location = new System.Drawing.Point(0, 0);
			this.SudokuHelp.Name = "SudokuHelp";
			this.SudokuHelp.Size = new System.Drawing.Size(280, 248);
			this.SudokuHelp.TabIndex = 2;
			this.SudokuHelp.HelpExitEvent += new Sudoku.ComCtl.Help.HelpExitEventHandler(this.SudokuHelp_HelpExitEvent);
			// 
			// SudokuForm
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(514, 363);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.sudokuGrid1,
																		  this.sudokuMessage1,
																		  this.SudokuHelp});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Menu = this.mnuSudoku;
			this.MinimumSize = new System.Drawing.Size(386, 307);
			this.Name = "SudokuForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Sudoku_Closing);
			this.Load += new System.EventHandler(this.Sudoku_Load);
			this.ResumeLayout(false);

		}
		#endregion Windows Form Designer generated code

		/// <summary>
		/// Resets a fresh puzzle, starts in Idle mode with the startup message, and stretches the
		/// help panel to fill the client area below the message strip, with no contents shown yet.
		/// </summary>
		private void Sudoku_Load(object sender, EventArgs e) {
			this.puzzle = new PuzzleStruct();
			puzzle.Reset();
			this.Text = APPLICATION_TITLE;
			this.sudokuGrid1.GridMode = GridModes.Idle;
			this.sudokuMessage1.Message = MessagesEnum.Startup;
			this.SudokuHelp.Location = new Point(0, this.sudokuMessage1.Bottom);
			this.SudokuHelp.Size = new Size(this.ClientSize.Width,
				this.ClientSize.Height - this.sudokuMessage1.Bottom);
			this.SudokuHelp.HelpContents = HelpContentsEnum.None;
		}

		protected override void OnResize(EventArgs e) {
			base.OnResize(e);

			if (this.WidthReference != 0) {
				// Only the width follows the form, by the change since the last resize: if the
				// form goes from 530 to 560 pixels, the grid gets 30 pixels wider. The message
				// strip is simply set to the form width.
				this.sudokuGrid1.Width += this.Width - this.WidthReference;
				this.sudokuGrid1.Refresh();
			}
			this.sudokuMessage1.Width = this.Width;
			this.WidthReference = this.Width;
		}

		protected override bool ProcessCmdKey(ref Message m, Keys keyData) {
			// Returns true for the four arrow keys, marking them handled so that base command-key
			// processing never sees them.
			if ((keyData == Keys.Right) || (keyData == Keys.Down) ||
				(keyData == Keys.Left) || (keyData == Keys.Up))
				return true;

			return base.ProcessCmdKey (ref m, keyData);
		}

		/// <summary>
		/// Sets the active cell from the context menu. Clear leaves the value as '0', and a digit
		/// item converts its one-character text, so "7" becomes '7' and then 7. The value reaches
		/// the grid only through the ActiveCellValue setter.
		/// </summary>
		private void mnuNumeros_Select(object sender, EventArgs e) {
			MenuItem itm = (MenuItem)sender;
			char val = '0';

			this.sudokuGrid1.GetActiveCell();
			if (!itm.Equals(mnuClear))
				val = Convert.ToChar (itm.Text);
			this.sudokuGrid1.ActiveCellValue = int.Parse (val.ToString ());
		}

		/// <summary>
		/// Shared handler for New, both Load items, Save and Exit. Any open help is closed first.
		/// AllOk turns false on a failed load, and that skips the shared tail at the end.
		/// </summary>
		private void mnuGame_Select(object sender, EventArgs e) {
			MenuItem itm = (MenuItem)sender;
			string filename = String.Empty;
			string grid = String.Empty;
			bool AllOk = true;

			SetHelpMode (null);
			if (itm.Equals(mnuExit))
				this.Close();
			else if (itm.Equals(mnuNew)) {
				// The generator's exceptions are only logged; its grids are read afterwards
				// whether or not generation succeeded.
				this.sudokuGrid1.GridMode = GridModes.Generating;
				this.sudokuMessage1.Message = MessagesEnum.GeneratingPuzzle;
				this.puzzle.Reset();
				SudokuGenerator _SudokuGenerator = new SudokuGenerator();
				try {
					_SudokuGenerator.GeneratePuzzle (1);
				} catch (Exception ex) {
					Console.WriteLine(ex.Message);
					Console.WriteLine(ex.Source);
					Console.WriteLine(ex.StackTrace);
				}
				this.puzzle.Grid = _SudokuGenerator.GeneratedGrid;
				this.puzzle.StartingGrid = _SudokuGenerator.GeneratedGrid;
				this.puzzle.SolutionGrid = _SudokuGenerator.SolvedGrid;
				this.puzzle.BlockCells();
				this.sudokuMessage1.Message = MessagesEnum.None;
			}
			else if (itm.Equals(mnuLoadFromFile)) {
				this.sudokuMessage1.Message = MessagesEnum.None;
				filename = DisplayFileOpenDlg();
				if (!filename.Equals(String.Empty)) {
					FileOperations _FileOperations = new FileOperations();
					PuzzleStruct tmppuzzle = _FileOperations.ReadPuzzleFromFile (filename);
					// A loaded file replaces the puzzle only when its mode is InitialPuzzle.
					// Otherwise the current puzzle stays and an error message is shown.
					if (tmppuzzle.PuzzleMode == PuzzleModes.InitialPuzzle) {
						this.puzzle = tmppuzzle;
						// The remembered path becomes the default file name in the save dialog.
						this.sudokuEnvironment.LastSavedGame = filename;
					} else {
						AllOk = false;
						this.sudokuMessage1.Message = MessagesEnum.UnableToOpenFile;
						this.sudokuMessage1.Focus();
					}
				}
			}
			else if (itm.Equals(mnuLoadFromClipboard)) {
				// Without text on the clipboard nothing is loaded, but AllOk stays true, so the
				// tail below still redisplays the current puzzle.
				if (Clipboard.ContainsText()) {
					grid = Clipboard.GetDataObject().GetData (DataFormats.Text).ToString();
					int[,] tmpgrid = new int[9,9];
					SudokuConversion _SudokuConversion = new SudokuConversion();
					if (_SudokuConversion.ConvertFromString (grid, ref tmpgrid)) {
						this.puzzle.Reset();
						// Array.Copy walks the 9x9 array flat, so tmpgrid.Length is 81 elements
						// for each of Grid and StartingGrid.
						Array.Copy (tmpgrid, this.puzzle.Grid, tmpgrid.Length);
						Array.Copy (tmpgrid, this.puzzle.StartingGrid, tmpgrid.Length);
						this.puzzle.BlockCells();
					} else {
						AllOk = false;
						this.sudokuMessage1.Message = MessagesEnum.CanNotPaste;
						this.sudokuMessage1.Focus();
					}
				}
			}
			else if (itm.Equals(mnuSave)) {
				this.sudokuMessage1.Message = MessagesEnum.None;
				filename = DisplayFileSaveDlg();
				if (!filename.Equals(String.Empty)) {
					FileInfo fi = new FileInfo(filename);
					FileOperations _FileOperations = new FileOperations();
					// An existing file is truncated and rewritten. The save dialog's overwrite
					// prompt is off, so no confirmation is asked.
					if (fi.Exists) {
						_FileOperations.SavePuzzleToFile(filename, this.puzzle, FileMode.Truncate);
					} else {
						_FileOperations.SavePuzzleToFile(filename, this.puzzle, FileMode.CreateNew);
					}
					this.sudokuEnvironment.LastSavedGame = filename;
				}
			}

			// The tail runs for New, for clipboard loads and for a file load with a chosen name.
			// The mode is set to Edit before SetGrid pushes the values and statuses into the
			// control.
			if (AllOk) {
				if ( ((itm.Equals(mnuLoadFromFile)) && (!filename.Equals(String.Empty))) ||
					(itm.Equals(mnuNew)) || (itm.Equals(mnuLoadFromClipboard)) ) {
					this.sudokuMessage1.Message = MessagesEnum.None;
					this.sudokuGrid1.GridMode = GridModes.Edit;
					this.sudokuGrid1.SetGrid(this.puzzle.Grid, this.puzzle.StatusGrid);
					this.sudokuGrid1.Focus();
					this.sudokuGrid1.SetActiveCell();
					this.sudokuGrid1.UpdateCells(new Point(0, 0));
					this.Refresh();
				}
			}
		}

		/// <summary>
		/// Checked each time the Load submenu opens: the clipboard item is enabled only when the
		/// clipboard text converts to a grid.
		/// </summary>
		private void mnuLoad_Popup(object sender, EventArgs e) {
			string strgrid = String.Empty;

			if (Clipboard.ContainsText()) {
				strgrid = Clipboard.GetDataObject().GetData (DataFormats.Text).ToString();
				mnuLoadFromClipboard.Enabled = new SudokuConversion().CanConvertFromString (strgrid);
			} else
				mnuLoadFromClipboard.Enabled = false;
		}

		private void mnuGrid_Select(object sender, EventArgs e) {
			MenuItem itm = (MenuItem)sender;

			SetHelpMode (null);
			if (itm.Equals(mnuCopy)) {
				IDataObject ido = new DataObject();
				// Refresh comes first so the bitmap taken from the grid control shows what is on
				// screen. The clipboard then receives that image and the text form of the puzzle
				// grid together.
				this.Refresh();
				Bitmap bmp = new SudokuConversion().GetPuzzleAsBitmap (this.sudokuGrid1);
				ido.SetData (DataFormats.Bitmap, bmp);
				ido.SetData (DataFormats.Text, false, new SudokuConversion().GetPuzzleAsString (this.puzzle.Grid));
				Clipboard.SetDataObject (ido);
			}
			else if (itm.Equals(mnuHint)) {
				// The solution is computed on the first hint only; later hints reuse the cached
				// grid.
				if (!this.puzzle.HasSolution()) {
					this.sudokuMessage1.Message = MessagesEnum.GettingHint;
					this.Refresh();
					this.GetPuzzleSolution();
					this.sudokuMessage1.Message = MessagesEnum.None;
				}
				// A zero in the solution grid means no unique solution was stored, because
				// GetPuzzleSolution zeroes the whole grid in that case. That shows NoHintAvailable
				// instead of a hint.
				if (this.puzzle.SolutionGrid[this.sudokuGrid1.GetActiveCell().X, this.sudokuGrid1.GetActiveCell().Y] != 0) {
					if (this.sudokuGrid1.UserCanChangeCell(this.sudokuGrid1.GetActiveCell())) {
						this.puzzle.StatusGrid[this.sudokuGrid1.GetActiveCell().X, this.sudokuGrid1.GetActiveCell().Y] = CellStatus.Hint;
						this.puzzle.Grid[this.sudokuGrid1.GetActiveCell().X, this.sudokuGrid1.GetActiveCell().Y] = this.puzzle.SolutionGrid[this.sudokuGrid1.GetActiveCell().X, this.sudokuGrid1.GetActiveCell().Y];
						this.sudokuGrid1.MarkCellAsHinted (this.puzzle.SolutionGrid[this.sudokuGrid1.GetActiveCell().X, this.sudokuGrid1.GetActiveCell().Y]);
					}
				} else
					this.sudokuMessage1.Message = MessagesEnum.NoHintAvailable;
			}
			else if (itm.Equals(mnuSolve)) {
				// Solve only asks the question. ShowPuzzleSolution runs when the Yes button is
				// pressed.
				if (this.sudokuMessage1.Message != MessagesEnum.SolveByComputer)
					this.sudokuMessage1.Message = MessagesEnum.SolveByComputer;
			}
		}

		private void mnuHelp_Select(object sender, EventArgs e) {
			MenuItem itm = (MenuItem)sender;

			this.SetHelpMode (itm);
		}

		/// <summary>
		/// The first close attempt is cancelled and replaced by the Quitting question. Yes calls
		/// Close again, and because the message is now Quitting, this second close is allowed
		/// through.
		/// </summary>
		private void Sudoku_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			if (this.sudokuMessage1.Message != MessagesEnum.Quitting) {
				e.Cancel = true;
				this.sudokuMessage1.Message = MessagesEnum.Quitting;
			}
		}

		/// <summary>
		/// Passing null closes all help and shows the grid again. A menu item toggles its own check
		/// mark and its content. For example, choosing About while How to play is shown switches
		/// the content to About and unchecks How to play. The grid is hidden whenever any help
		/// content is showing.
		/// </summary>
		private void SetHelpMode(MenuItem mnu) {
			if (mnu != null) {
				mnu.Checked = !mnu.Checked;
				if (mnu.Equals(mnuHowToPlay)) {
					this.SudokuHelp.HelpContents = this.SudokuHelp.HelpContents == HelpContentsEnum.Help ?
						HelpContentsEnum.None : HelpContentsEnum.Help;
					mnuAbout.Checked = false;
				} else if (mnu.Equals(mnuAbout)) {
					this.SudokuHelp.HelpContents = this.SudokuHelp.HelpContents == HelpContentsEnum.About ?
						HelpContentsEnum.None : HelpContentsEnum.About;
					mnuHowToPlay.Checked = false;
				}
				if (this.SudokuHelp.HelpContents != HelpContentsEnum.None) {
					this.sudokuMessage1.Message = MessagesEnum.ExitHelp;
					this.sudokuGrid1.Visible = false;
				} else {
					this.sudokuMessage1.Message = MessagesEnum.None;
					this.sudokuGrid1.Visible = true;
				}
			} else {
				this.SudokuHelp.HelpContents = HelpContentsEnum.None;
				mnuAbout.Checked = false;
				mnuHowToPlay.Checked = false;
				this.sudokuGrid1.Visible = true;
				this.sudokuMessage1.Message = MessagesEnum.None;
			}
		}

		/// <summary>
		/// Fills a custom open dialog with a panel that previews the selected puzzle. The filter
		/// uses the Win32 form: pairs separated by null characters and ending in a double null.
		/// Returns an empty string when no file is chosen.
		/// </summary>
		private string DisplayFileOpenDlg() {
			Sudoku.ComCtl.OpenFileDialog ofd = null;
			string filter = "Sudoku For Sure Files (*.sfs)" + "\0" + "*.sfs;" + "\0" +
				"Predefined puzzles (.txt, .ss or .sdk files)" + "\0" + "*.txt;" + "*.ss;" + "*.sdk" + "\0" +
				"All files (*.*)" + "\0" + "*.*" + "\0\0";
			string selectedfile = null;
			Panel pnl = new Panel();

			pnl.BorderStyle = BorderStyle.Fixed3D;
			this.sudokuPreview = new SudokuPreview();
			pnl.Controls.Add (sudokuPreview);
			pnl.Resize += new EventHandler(this.ofd_PanelResized);

			ofd = new Sudoku.ComCtl.OpenFileDialog("sfs", "", filter, pnl, this.Handle);
			ofd.SelectionChanged += new Sudoku.ComCtl.OpenFileDialog.SelectionChangedHandler(this.ofd_SelectionChanged);
			ofd.Show();
			selectedfile = ofd.ChosenFile;
			// The preview, panel and dialog are disposed once ChosenFile has been read.
			this.sudokuPreview.Dispose();
			pnl.Dispose();
			ofd.Dispose();

			if (selectedfile != null)
				return selectedfile;
			else
				return String.Empty;
		}

		private string DisplayFileSaveDlg() {
			SaveFileDialog sfd = new SaveFileDialog ();

			sfd.Filter = "Sudoku For Sure files (*.sfs)|*.sfs|One line text file (*.txt)|*.txt|Grid (*.ss)|*.ss|Formatted grid (*.sdk)|*.sdk";
			sfd.OverwritePrompt = false;
			sfd.Title = "Save Sudoku puzzle";
			sfd.FileName = this.sudokuEnvironment.LastSavedGame;
			if (sfd.ShowDialog () != DialogResult.OK)
				return String.Empty;

			return sfd.FileName;
		}

		/// <summary>
		/// Solves from StartingGrid, so values the player has entered never affect the solution.
		/// The result starts as ErrorOnSolving, and that is also what is returned if the solver
		/// throws.
		/// </summary>
		private GeneratorSolver.SudokuSolver.SolvingStatusEnum GetPuzzleSolution() {
			GeneratorSolver.SudokuSolver.SolvingStatusEnum result = GeneratorSolver.SudokuSolver.SolvingStatusEnum.ErrorOnSolving;

			if (!puzzle.HasSolution()) {
				SudokuSolver ss = new GeneratorSolver.SudokuSolver();

				try {
					result = ss.SolvePuzzle(this.puzzle.StartingGrid);
				} catch (Exception ex) {
					Console.WriteLine(ex.Message);
					Console.WriteLine(ex.Source);
					Console.WriteLine(ex.StackTrace);
				}

				if (result == GeneratorSolver.SudokuSolver.SolvingStatusEnum.SolvedUnique) {
					// Only a unique solution is kept. Any other result clears the solution grid to
					// zeros, which the hint check relies on.
					Array.Copy(ss.Solution, this.puzzle.SolutionGrid, ss.Solution.Length);
				} else {
					Array.Clear(this.puzzle.SolutionGrid, 0, this.puzzle.SolutionGrid.Length);
				}
			}
			return result;
		}

		private void ShowPuzzleSolution() {
			// Starts as SolvedUnique so that an already cached solution goes straight to Solution
			// mode.
			GeneratorSolver.SudokuSolver.SolvingStatusEnum result = GeneratorSolver.SudokuSolver.SolvingStatusEnum.SolvedUnique;

			if (!this.puzzle.HasSolution()) {
				this.sudokuMessage1.Message = MessagesEnum.GettingSolution;
				this.Refresh();
				result = GetPuzzleSolution();

				if (result == GeneratorSolver.SudokuSolver.SolvingStatusEnum.UnableToSolve) {
					this.sudokuMessage1.Message = MessagesEnum.UnableToSolvePuzzle;
				} else if (result == GeneratorSolver.SudokuSolver.SolvingStatusEnum.SolvedMultiply) {
					// Multiple solutions are only logged; the grid mode is left unchanged.
					Console.WriteLine("Puzzle has more than 1 solution.");
				}
			}

			if (result == GeneratorSolver.SudokuSolver.SolvingStatusEnum.SolvedUnique) {
				this.sudokuMessage1.Message = MessagesEnum.None;
				this.sudokuGrid1.GridMode = GridModes.Solution;
				this.Refresh();
			}
		}

		/// <summary>
		/// The preview follows the dialog's selection. A path that is not an existing file clears
		/// the preview.
		/// </summary>
		private void ofd_SelectionChanged(string path, Panel pnl) {
			SudokuPreview sp = (SudokuPreview)pnl.Controls[0];

			if (!File.Exists(path))
				sp.UnderlyingFile = String.Empty;
			else
				sp.UnderlyingFile = path;

			sp.Refresh();
		}

		private void ofd_PanelResized(object sender, EventArgs e) {
			Panel pnl = (Panel)sender;

			// Centres the preview in the panel: a 300-pixel-wide panel with a 200-pixel-wide
			// preview gives x = 50.
			int x = (pnl.Width - pnl.Controls[0].Width) / 2;
			int y = (pnl.Height - pnl.Controls[0].Height) / 2;
			pnl.Controls[0].Location = new Point (x, y);
			pnl.Controls[0].Refresh();
		}

		/// <summary>
		/// X closes help. Escape closes help if ExitHelp is showing, otherwise it dismisses the
		/// message. Yes confirms quitting or solving. Ok dismisses only the listed informational
		/// messages. No answers either question and brings back ExitHelp if help is still open.
		/// </summary>
		private void sudokuMessage1_MessageButtonClicked(object sender, MessageEventArgs e) {
			switch (e.Button) {
				case ButtonsEnum.X: {
					this.SetHelpMode (null);
					this.sudokuGrid1.Focus();
					break;
				}
				case ButtonsEnum.Escape: {
					if (e.Message == MessagesEnum.ExitHelp)
						this.SetHelpMode (null);
					else 
						this.sudokuMessage1.Message = MessagesEnum.None;
					this.sudokuGrid1.Focus();
					break;
				}
				case ButtonsEnum.Yes: {
					if (e.Message == MessagesEnum.Quitting) {
						this.Close();
					} else if (e.Message == MessagesEnum.SolveByComputer) {
						this.ShowPuzzleSolution();
					}
					break;
				}
				case ButtonsEnum.Ok: {
					if ( (e.Message == MessagesEnum.UnableToSolvePuzzle) ||
						(e.Message == MessagesEnum.CanNotPaste) ||
						(e.Message == MessagesEnum.SolvedSuccessfully) ||
						(e.Message == MessagesEnum.NoHintAvailable) ||
						(e.Message == MessagesEnum.UnableToOpenFile) ) {
						this.sudokuMessage1.Message = MessagesEnum.None;
						this.sudokuGrid1.Focus();
					}
					break;
				}
				case ButtonsEnum.No: {
					if ((e.Message == MessagesEnum.Quitting) ||
						(e.Message == MessagesEnum.SolveByComputer) ) {
						if (this.SudokuHelp.HelpContents != HelpContentsEnum.None)
							this.sudokuMessage1.Message = MessagesEnum.ExitHelp;
						else {
							this.sudokuMessage1.Message = MessagesEnum.None;
							this.sudokuGrid1.Focus();
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// CellValueChanged only refreshes the cells. Other events act only on cells the player may
		/// change: Blank copies the event's value into the puzzle, and ShowPopUp opens the digit
		/// menu. That menu shows Clear only for a filled cell and disables the digit the cell
		/// already holds.
		/// </summary>
		private void sudokuGrid1_GridEvent(object sender, SudokuGrid.GridEventArgs e) {
			if (e.Event == EventsEnum.CellValueChanged) {
				this.sudokuGrid1.UpdateCells (new Point (e.CellX, e.CellY));
			} else if (this.sudokuGrid1.UserCanChangeCell (e.CellX, e.CellY)) {
				if (this.sudokuMessage1.Message != MessagesEnum.None)
					this.sudokuMessage1.Message = MessagesEnum.None;
				switch (e.Event) {
					case EventsEnum.Blank: {
						this.puzzle.Grid[e.CellX, e.CellY] = e.CurrentValue;
						this.sudokuGrid1.UpdateCells (new Point (e.CellX, e.CellY));
						break;
					}
					case EventsEnum.ShowPopUp: {
						this.sudokuGrid1.GetActiveCell();
						this.mnuClear.Visible = this.sudokuGrid1.ActiveCellValue != 0;
						this.mnuPopupSep1.Visible = this.sudokuGrid1.ActiveCellValue != 0;
						this.mnuNum1.Enabled = this.sudokuGrid1.ActiveCellValue != 1;
						this.mnuNum2.Enabled = this.sudokuGrid1.ActiveCellValue != 2;
						this.mnuNum3.Enabled = this.sudokuGrid1.ActiveCellValue != 3;
						this.mnuNum4.Enabled = this.sudokuGrid1.ActiveCellValue != 4;
						this.mnuNum5.Enabled = this.sudokuGrid1.ActiveCellValue != 5;
						this.mnuNum6.Enabled = this.sudokuGrid1.ActiveCellValue != 6;
						this.mnuNum7.Enabled = this.sudokuGrid1.ActiveCellValue != 7;
						this.mnuNum8.Enabled = this.sudokuGrid1.ActiveCellValue != 8;
						this.mnuNum9.Enabled = this.sudokuGrid1.ActiveCellValue != 9;
						this.mnuNumeros.Show (this, new Point (e.MouseX, e.MouseY));
						break;
					}
				}
			}
			// Checked after every grid event: once no blank cells remain in Edit mode, a valid
			// grid ends the game in Idle mode, while an invalid one only shows a message.
			if ((this.sudokuGrid1.GridMode == GridModes.Edit) && (this.puzzle.GetBlankCellsCount() == 0)) {
				if (!SudokuValidations.IsGridValid (this.puzzle.Grid)) {
					this.sudokuMessage1.Message = MessagesEnum.SolvedIncoherently;
				} else {
					this.sudokuMessage1.Message = MessagesEnum.SolvedSuccessfully;
					this.sudokuGrid1.GridMode = GridModes.Idle;
				}
			}
		}

		/// <summary>
		/// Save, Copy, Hint and Solve are enabled only while the grid is moving into Edit mode.
		/// </summary>
		private void sudokuGrid1_GridModeChanged(object sender, SudokuGrid.GridModeChangedEventArgs gmce) {
			this.mnuSave.Enabled = (gmce.ChangingTo == GridModes.Edit);
			this.mnuCopy.Enabled = (gmce.ChangingTo == GridModes.Edit);
			this.mnuHint.Enabled = (gmce.ChangingTo == GridModes.Edit);
			this.mnuSolve.Enabled = (gmce.ChangingTo == GridModes.Edit);
		}

		/// <summary>
		/// Hands the grid the stored solution grid and disables the editing commands while the
		/// solution is shown.
		/// </summary>
		private int[,] sudokuGrid1_GridSolutionRequested(object sender) {
			this.mnuSave.Enabled = false;
			this.mnuCopy.Enabled = false;
			this.mnuHint.Enabled = false;
			this.mnuSolve.Enabled = false;
			return this.puzzle.SolutionGrid;
		}

		private void SudokuHelp_HelpExitEvent(object sender) {
			this.SetHelpMode (null);
			this.sudokuGrid1.Focus();
		}
	}
}
