/*
 * Drives SudokuForm only through its non-public members, reached by reflection: fields are read by
 * name, keys go through the protected ProcessCmdKey, and a modal dialog is answered from
 * Application.Idle while the menu click that opened it still waits. xUnit builds a new instance,
 * and so a new shown form, for each test, and disposes it afterwards. The assembly attribute runs
 * the tests one at a time, so only one test at once uses the clipboard, the current directory and
 * the temp files.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Sudoku;
using Sudoku.Components;
using Sudoku.Enums;
using Sudoku.GeneratorSolver;
using Sudoku.MessageStrip;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sudoku.Tests {
	// Each job that the form offers, run through SudokuForm as the program joins it: its menu items are clicked,
	// keys go to the grid, and the strip's buttons answer its messages.
	public class JobTests : IDisposable {
		/// <summary>
		/// Only non-public instance members match; a public or static name makes GetField return
		/// null, and GetValue then throws.
		/// </summary>
		private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
		/// <summary>
		/// Each test gets its own form, because xUnit makes a new class instance per test.
		/// </summary>
		private SudokuForm form = new SudokuForm();

		public JobTests() {
			this.form.Show();
		}

		public void Dispose() {
			this.form.Dispose();
		}

		/// <summary>
		/// The field is looked up on the target's runtime type, so a name must match the field as
		/// declared; calls nest, as in Get(Get(form, "sudokuMessage1"), "buttons"), to reach a
		/// control's own fields.
		/// </summary>
		internal static object Get(object target, string name) {
			return target.GetType().GetField(name, Private).GetValue(target);
		}

		private MenuItem Menu(string name) {
			return (MenuItem)Get(this.form, name);
		}

		/// <summary>
		/// Read again on each use rather than kept, so the value comes from the form as it is at
		/// that moment.
		/// </summary>
		private SudokuGrid Grid {
			get { return (SudokuGrid)Get(this.form, "sudokuGrid1"); }
		}

		private PuzzleStruct Puzzle {
			get { return (PuzzleStruct)Get(this.form, "puzzle"); }
		}

		private MessagesEnum Message {
			get { return ((SudokuMessage)Get(this.form, "sudokuMessage1")).Message; }
		}

		/// <summary>
		/// The strip's button array is indexed by the enum's number, so ButtonsEnum's order must
		/// match the order of that array.
		/// </summary>
		private void Answer(ButtonsEnum button) {
			((Button[])Get(Get(this.form, "sudokuMessage1"), "buttons"))[(int)button].PerformClick();
		}

		/// <summary>
		/// The default Message and the Keys value go in as ProcessCmdKey's two arguments, so a key
		/// reaches the control without focus or a real keystroke; modifiers combine, as in
		/// Keys.Control | Keys.V.
		/// </summary>
		internal static void Key(Control control, Keys key) {
			Message msg = new Message();
			control.GetType().GetMethod("ProcessCmdKey", Private).Invoke(control, new object[] { msg, key });
		}

		internal delegate void DialogStep(Form dialog);

		// Runs step on the next modal dialog once it shows, then clicks its accept button.
		private void AcceptDialog(DialogStep step) {
			// Declared null first so the handler can name itself and unhook from Idle.
			EventHandler accept = null;
			accept = delegate(object sender, EventArgs e) {
				// Any open form other than the game's own that has an AcceptButton counts as the
				// dialog; the open dialog sets btnOk as its AcceptButton.
				foreach (Form dialog in Application.OpenForms)
					if ((dialog != this.form) && (dialog.AcceptButton != null)) {
						// Unhooked before the step and the click, so a later Idle, in this dialog
						// or the next one, does not accept it a second time.
						Application.Idle -= accept;
						if (step != null)
							step(dialog);
						dialog.AcceptButton.PerformClick();
						return;
					}
			};
			// The hook must be in place before the menu click, since that click blocks in
			// ShowDialog and only the dialog's own message loop raises Idle.
			Application.Idle += accept;
		}

		/// <summary>
		/// Depth first, in Controls order, and the parent itself is never tested; the first match
		/// wins, so each dialog lookup assumes a single control of that type.
		/// </summary>
		internal static Control Find(Control parent, Type type) {
			foreach (Control child in parent.Controls) {
				Control found = type.IsInstanceOfType(child) ? child : Find(child, type);
				if (found != null)
					return found;
			}
			return null;
		}

		private void Paste(string text) {
			if (text == null)
				Clipboard.Clear();
			else
				Clipboard.SetText(text);
			// The popup handler is invoked by hand, since no menu opens in a test; that handler is
			// what sets mnuLoadFromClipboard's Enabled for the text just put on the clipboard.
			this.form.GetType().GetMethod("mnuLoad_Popup", Private).Invoke(this.form, new object[] { this.Menu("mnuLoad"), EventArgs.Empty });
			// A user can not click a disabled item.
			if (this.Menu("mnuLoadFromClipboard").Enabled)
				this.Menu("mnuLoadFromClipboard").PerformClick();
		}

		/// <summary>
		/// Before any puzzle exists, the four items that need one are disabled.
		/// </summary>
		[Fact]
		public void Start_ShowsTheIdleWindowWithItsMenusAndStartupMessage() {
			Assert.Equal("Sudoku For Sure", this.form.Text);
			Assert.NotNull(this.form.Icon);
			Assert.Equal(new string[] { "&Game", "G&rid", "&Help" }, new string[] { this.form.Menu.MenuItems[0].Text,
				this.form.Menu.MenuItems[1].Text, this.form.Menu.MenuItems[2].Text });
			Assert.Equal(MessagesEnum.Startup, this.Message);
			Assert.Equal(GridModes.Idle, this.Grid.GridMode);
			foreach (string name in new string[] { "mnuSave", "mnuCopy", "mnuHint", "mnuSolve" })
				Assert.False(this.Menu(name).Enabled, name);
		}

		[Fact]
		public void New_GivesADifferentPuzzleWithOneSolutionAndFixedStartingCells() {
			// Clicked twice so that the second puzzle can be compared with the first.
			this.Menu("mnuNew").PerformClick();
			PuzzleStruct first = this.Puzzle;
			this.Menu("mnuNew").PerformClick();

			Assert.Equal(GridModes.Edit, this.Grid.GridMode);
			Assert.True(this.Menu("mnuSolve").Enabled);
			Assert.NotEqual(new SudokuConversion().GetPuzzleAsString(first.StartingGrid),
				new SudokuConversion().GetPuzzleAsString(this.Puzzle.StartingGrid));
			Assert.Equal(SudokuSolver.SolvingStatusEnum.SolvedUnique, new SudokuSolver().SolvePuzzle(this.Puzzle.StartingGrid));
			// Grid and StartingGrid must be separate arrays, or a player's move would change the
			// givens too.
			Assert.NotSame(this.Puzzle.Grid, this.Puzzle.StartingGrid);
			// Each given cell is Blocked and each blank one is not.
			for (int x = 0; x < 9; x++)
				for (int y = 0; y < 9; y++)
					Assert.Equal(this.Puzzle.StartingGrid[x, y] != 0, this.Puzzle.StatusGrid[x, y] == CellStatus.Blocked);
		}

		[Fact]
		public void Play_KeysAndThePopupMenuFillTheGridAndAFullGridIsJudged() {
			this.Menu("mnuNew").PerformClick();
			int[,] solution = this.Puzzle.SolutionGrid;
			// last ends as the index (x + y * 9) of the bottom-right-most cell that is not a
			// given.
			int last = 80;

			while (this.Puzzle.StatusGrid[last % 9, last / 9] == CellStatus.Blocked)
				last--;
			// Each row takes nine Right presses and then Down, so the loop relies on the ninth
			// Right bringing the active cell back to column 0.
			for (int y = 0; y < 9; y++) {
				for (int x = 0; x < 9; x++) {
					// A wrong digit is solution % 9 + 1, always another digit from 1 to 9: 4 gives
					// 5, 9 gives 1. Keys.D0 + n is the key for digit n.
					bool wrong = (this.Puzzle.StatusGrid[x, y] == CellStatus.Blocked) || (x + y * 9 == last);
					Key(this.Grid, Keys.D0 + (wrong ? solution[x, y] % 9 + 1 : solution[x, y]));
					Key(this.Grid, Keys.Right);
				}
				Key(this.Grid, Keys.Down);
			}
			// The starting cells refused their wrong keys; the last blank took one.
			for (int cell = 0; cell < 81; cell++) {
				int value = solution[cell % 9, cell / 9];
				Assert.Equal(cell == last ? value % 9 + 1 : value, this.Puzzle.Grid[cell % 9, cell / 9]);
			}
			// A full grid that is not the solution is reported as SolvedIncoherently.
			Assert.Equal(MessagesEnum.SolvedIncoherently, this.Message);

			// Walks back from wherever the active cell is to the cell that was given the wrong
			// digit.
			while (this.Grid.GetActiveCell().Y != last / 9)
				Key(this.Grid, Keys.Up);
			while (this.Grid.GetActiveCell().X != last % 9)
				Key(this.Grid, Keys.Left);
			this.Menu("mnuClear").PerformClick();
			Assert.Equal(0, this.Puzzle.Grid[last % 9, last / 9]);
			// The popup's digit items are named mnuNum1 to mnuNum9, so the correct digit is picked
			// by name.
			this.Menu("mnuNum" + solution[last % 9, last / 9]).PerformClick();

			Assert.Equal(MessagesEnum.SolvedSuccessfully, this.Message);
			Assert.Equal(GridModes.Idle, this.Grid.GridMode);
		}

		[Fact]
		public void Hint_FillsTheActiveCellOfALoadedPuzzle_AndAPuzzleWithoutOneSolutionHasNone() {
			// After loading, two Right presses move the active cell from (0, 0) to (2, 0), which
			// is blank in this text.
			this.Paste("52...6.........7.13...........4..8..6......5...........418.........3..2...87.....");
			Key(this.Grid, Keys.Right);
			Key(this.Grid, Keys.Right);
			this.Menu("mnuHint").PerformClick();

			Assert.NotEqual(0, this.Puzzle.Grid[2, 0]);
			Assert.Equal(this.Puzzle.SolutionGrid[2, 0], this.Puzzle.Grid[2, 0]);
			Assert.Equal(CellStatus.Hint, this.Puzzle.StatusGrid[2, 0]);

			// Eighty-one blanks have many solutions, so no hint can be given and (0, 0) stays
			// blank.
			this.Paste(new string('.', 81));
			this.Menu("mnuHint").PerformClick();
			Assert.Equal(MessagesEnum.NoHintAvailable, this.Message);
			Assert.Equal(0, this.Puzzle.Grid[0, 0]);
		}

		[Fact]
		public void Solve_AsksAndShowsTheSolution_OrSaysItCanNot() {
			this.Menu("mnuNew").PerformClick();
			this.Menu("mnuSolve").PerformClick();
			Assert.Equal(MessagesEnum.SolveByComputer, this.Message);
			this.Answer(ButtonsEnum.Yes);

			Assert.Equal(GridModes.Solution, this.Grid.GridMode);
			// In Solution mode the grid draws the puzzle's own SolutionGrid array, not a copy.
			Assert.Same(this.Puzzle.SolutionGrid, Get(this.Grid, "grid"));
			Assert.False(this.Menu("mnuHint").Enabled);

			// Two 1s in row 0 still convert, so the paste loads, yet no solution exists.
			this.Paste("11" + new string('.', 79));
			this.Menu("mnuSolve").PerformClick();
			this.Answer(ButtonsEnum.Yes);
			Assert.Equal(MessagesEnum.UnableToSolvePuzzle, this.Message);
			Assert.Equal(GridModes.Edit, this.Grid.GridMode);
		}

		[Fact]
		public void Save_WritesTheGameAsItStandsAndRemembersTheName() {
			string file = Path.Combine(Path.GetTempPath(), "sudoku-save-job.sfs");
			// Deleted first so that the file read below can only come from this save.
			File.Delete(file);
			this.Menu("mnuNew").PerformClick();
			Key(this.Grid, Keys.D0 + this.Puzzle.SolutionGrid[0, 0]);
			((Sudoku.Environment)Get(this.form, "sudokuEnvironment")).LastSavedGame = file;
			this.AcceptDialog(null);
			this.Menu("mnuSave").PerformClick();

			PuzzleStruct saved = new FileOperations().ReadPuzzleFromFile(file);
			Assert.Equal(PuzzleModes.InitialPuzzle, saved.PuzzleMode);
			Assert.Equal(this.Puzzle.Grid, saved.Grid);
			Assert.Equal(this.Puzzle.StartingGrid, saved.StartingGrid);
			Assert.Equal(file, ((Sudoku.Environment)Get(this.form, "sudokuEnvironment")).LastSavedGame);
		}

		[Fact]
		public void LoadFromFile_ListsByFilterPreviewsAndLoadsTheChosenPuzzle_OrSaysItCanNot() {
			string line = "4.....8.5.3..........7......2.....6.....8.4......1.......6.3.7.5..2.....1.4......";
			string[] listed = null;
			string previewed = null;
			// The open dialog starts in the current directory, so the temp folder is made current
			// before the dialog is built.
			Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sudoku-load-job")).FullName);
			// a.sfs holds two lines and must not be listed under the second filter, which shows
			// that choosing a filter changes the list.
			File.WriteAllText("a.sfs", line + "\r\n" + line);
			File.WriteAllText("b.ss", line);
			File.WriteAllText("c.txt", "no puzzle here");
			File.WriteAllText("d.sdk", line);

			this.AcceptDialog(delegate(Form dialog) {
				ListBox list = (ListBox)Find(dialog, typeof(ListBox));
				((ComboBox)Find(dialog, typeof(ComboBox))).SelectedIndex = 1;
				listed = new string[list.Items.Count];
				list.Items.CopyTo(listed, 0);
				// Selecting b.ss raises SelectionChanged, and the form loads that file into the
				// preview whose grid is read here.
				list.SelectedItem = "b.ss";
				previewed = new SudokuConversion().GetPuzzleAsString((int[,])Get(Get(this.form, "sudokuPreview"), "grid"));
			});
			this.Menu("mnuLoadFromFile").PerformClick();
			// The list is sorted; ".." plus the separator comes first, and c.txt is listed by its
			// pattern even though it holds no puzzle.
			Assert.Equal(new string[] { ".." + Path.DirectorySeparatorChar, "b.ss", "c.txt", "d.sdk" }, listed);
			Assert.Equal(line, previewed);
			Assert.Equal(GridModes.Edit, this.Grid.GridMode);
			Assert.Equal(line, new SudokuConversion().GetPuzzleAsString(this.Puzzle.Grid));

			this.AcceptDialog(delegate(Form dialog) {
				// Typing the name into the box is enough, since OK combines the box's text with
				// the folder.
				Find(dialog, typeof(TextBox)).Text = "c.txt";
			});
			this.Menu("mnuLoadFromFile").PerformClick();
			Assert.Equal(MessagesEnum.UnableToOpenFile, this.Message);
			this.Answer(ButtonsEnum.Ok);
			Assert.Equal(MessagesEnum.None, this.Message);
		}

		[Fact]
		public void LoadFromClipboard_IsOfferedOnlyForAGrid() {
			// Ctrl+V is live until Game > Load first opens.
			Clipboard.SetText("not a grid");
			// Sent to the form itself, with text that is not a grid.
			Key(this.form, Keys.Control | Keys.V);
			Assert.Equal(MessagesEnum.CanNotPaste, this.Message);

			this.Paste(null);
			Assert.False(this.Menu("mnuLoadFromClipboard").Enabled);
			this.Paste("not a grid");
			Assert.False(this.Menu("mnuLoadFromClipboard").Enabled);
			Assert.Equal(GridModes.Idle, this.Grid.GridMode);

			// A 2 in the second cell makes (1, 0) a given, so it is Blocked after loading.
			this.Paste("12" + new string('.', 79));
			Assert.True(this.Menu("mnuLoadFromClipboard").Enabled);
			Assert.Equal(GridModes.Edit, this.Grid.GridMode);
			Assert.Equal(CellStatus.Blocked, this.Puzzle.StatusGrid[1, 0]);
			Assert.Equal(2, this.Puzzle.Grid[1, 0]);
		}

		[Fact]
		public void Copy_PutsTheGridAsTextAndBitmap_AndPastingItGivesTheSamePuzzle() {
			this.Menu("mnuNew").PerformClick();
			// Taken just after New, so Grid still equals the starting grid.
			string copied = new SudokuConversion().GetPuzzleAsString(this.Puzzle.Grid);
			this.Menu("mnuCopy").PerformClick();

			Assert.Equal(copied, Clipboard.GetText());
			Assert.True(Clipboard.ContainsImage());
			// The copied text becomes the starting grid when loaded, so any moves played would
			// come back as givens.
			this.Menu("mnuLoadFromClipboard").PerformClick();
			Assert.Equal(copied, new SudokuConversion().GetPuzzleAsString(this.Puzzle.StartingGrid));
		}

		[Fact]
		public void Help_TakesTheGridsPlaceAndIsLeftEachWay() {
			// The field's capital S is its declared name.
			Control help = (Control)Get(this.form, "SudokuHelp");

			this.Menu("mnuHowToPlay").PerformClick();
			Assert.True(help.Visible);
			Assert.False(this.Grid.Visible);
			this.Menu("mnuHowToPlay").PerformClick();
			Assert.False(help.Visible);

			this.Menu("mnuAbout").PerformClick();
			Assert.Equal(MessagesEnum.ExitHelp, this.Message);
			// Escape on the strip's ExitHelp message leaves help and brings the grid back.
			this.Answer(ButtonsEnum.Escape);
			Assert.False(help.Visible);
			Assert.True(this.Grid.Visible);

			this.Menu("mnuAbout").PerformClick();
			((Button)Get(help, "btnBack")).PerformClick();
			Assert.False(help.Visible);
		}

		[Fact]
		public void Exit_AsksAndClosesOnlyOnYes() {
			this.Menu("mnuExit").PerformClick();
			Assert.Equal(MessagesEnum.Quitting, this.Message);
			this.Answer(ButtonsEnum.No);
			// No leaves the form open; Yes hides it, and Dispose still runs after the test.
			Assert.True(this.form.Visible);

			this.Menu("mnuExit").PerformClick();
			this.Answer(ButtonsEnum.Yes);
			Assert.False(this.form.Visible);
		}
	}
}
