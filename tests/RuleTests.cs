/*
 * Tests the components directly, without the form: solver, validations, generator, conversion,
 * file formats, grid keys and the message strip. Most fixtures are short given strings padded with
 * '.' to 81 cells and parsed by Grid, so a bad fixture fails where it is parsed.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Sudoku.Components;
using Sudoku.Enums;
using Sudoku.GeneratorSolver;
using Sudoku.MessageStrip;
using Xunit;

namespace Sudoku.Tests {
	// The rules, branches and error paths that the jobs rest on.
	public class RuleTests {
		/// <summary>
		/// Parses to 81 cells, and the solver test expects exactly one solution for it.
		/// </summary>
		private const string Puzzle = "4.....8.5.3..........7......2.....6.....8.4......1.......6.3.7.5..2.....1.4......";

		private static int[,] Grid(string text) {
			int[,] grid = new int[9, 9];
			Assert.True(new SudokuConversion().ConvertFromString(text, ref grid));
			return grid;
		}

		/// <summary>
		/// "" is all blanks; "1.......1" puts two 1s in row 0; in "12345678.........9" no givens
		/// clash, but (8, 0) can only be 9 while column 8 already holds 9 one row below.
		/// </summary>
		[Theory]
		[InlineData(Puzzle, SudokuSolver.SolvingStatusEnum.SolvedUnique)]
		[InlineData("", SudokuSolver.SolvingStatusEnum.SolvedMultiply)]
		[InlineData("1.......1", SudokuSolver.SolvingStatusEnum.UnableToSolve)]
		[InlineData("12345678.........9", SudokuSolver.SolvingStatusEnum.UnableToSolve)]
		public void Solver_TellsUniqueMultipleAndUnsolvable_AndLeavesTheGridAsItWas(string givens, SudokuSolver.SolvingStatusEnum expected) {
			int[,] grid = Grid(givens.PadRight(81, '.'));
			int[,] before = (int[,])grid.Clone();
			SudokuSolver solver = new SudokuSolver();

			Assert.Equal(expected, solver.SolvePuzzle(grid));
			// The solver must leave its input grid unchanged.
			Assert.Equal(before, grid);
			if (expected == SudokuSolver.SolvingStatusEnum.SolvedUnique) {
				Assert.True(SudokuValidations.IsGridValid(solver.Solution));
				for (int x = 0; x < 9; x++)
					for (int y = 0; y < 9; y++)
						Assert.True((grid[x, y] == 0) || (grid[x, y] == solver.Solution[x, y]));
			}
		}

		/// <summary>
		/// Indexes 8, 9 and 11 give (8, 0), same row; (0, 1), same column and box; (2, 1), same box
		/// only; index 12, (3, 1), shares nothing with (0, 0).
		/// </summary>
		[Theory]
		[InlineData("1.......1", false)]
		[InlineData("1........1", false)]
		[InlineData("1..........1", false)]
		[InlineData("1...........1", true)]
		public void Validations_RefuseAValueTwiceInARowColumnOrBox(string givens, bool valid) {
			Assert.Equal(valid, SudokuValidations.IsGridValid(Grid(givens.PadRight(81, '.'))));
		}

		[Fact]
		public void Generator_GivesTwoArraysOfAPuzzleWhoseOnlySolutionIsTheSolvedGrid() {
			SudokuGenerator generator = new SudokuGenerator();
			SudokuSolver solver = new SudokuSolver();
			generator.GeneratePuzzle(1);

			// Two reads give two arrays, since the getter clones each time.
			Assert.NotSame(generator.GeneratedGrid, generator.GeneratedGrid);
			Assert.Equal(SudokuSolver.SolvingStatusEnum.SolvedUnique, solver.SolvePuzzle(generator.GeneratedGrid));
			Assert.Equal(generator.SolvedGrid, solver.Solution);
		}

		[Fact]
		public void Conversion_ReadsOnlyTextOfExactly81Cells() {
			SudokuConversion conversion = new SudokuConversion();

			// '0' is read as a blank, just like '.'.
			Assert.True(conversion.CanConvertFromString(Puzzle.Replace('.', '0')));
			Assert.False(conversion.CanConvertFromString(Puzzle.Substring(1)));
			Assert.False(conversion.CanConvertFromString(Puzzle + "1"));
			Assert.False(conversion.CanConvertFromString("x" + Puzzle.Substring(1)));
		}

		/// <summary>
		/// Lines count '\n' plus one: .sfs writes two lines, .txt one, .ss nine rows each ended by
		/// "\r\n" (10), .sdk also two separator lines (12). Only .sfs stores the grid as played, so
		/// only it brings the 6 back.
		/// </summary>
		[Theory]
		[InlineData(".sfs", 2, 1)]
		[InlineData(".txt", 1, 0)]
		[InlineData(".ss", 10, 0)]
		[InlineData(".sdk", 12, 0)]
		public void Files_AreWrittenInTheFormatOfTheirExtensionAndReadBack(string extension, int lines, int entries) {
			string file = Path.Combine(Path.GetTempPath(), "sudoku-rules" + extension);
			PuzzleStruct puzzle = new PuzzleStruct();
			puzzle.Reset();
			puzzle.StartingGrid = Grid(Puzzle);
			puzzle.Grid = Grid(Puzzle);
			puzzle.Grid[1, 0] = 6;
			new FileOperations().SavePuzzleToFile(file, puzzle, FileMode.Create);
			string text = File.ReadAllText(file);
			PuzzleStruct read = new FileOperations().ReadPuzzleFromFile(file);

			Assert.Equal(lines, text.Split('\n').Length);
			Assert.Equal(extension == ".sdk", text.Contains("|"));
			Assert.Equal(PuzzleModes.InitialPuzzle, read.PuzzleMode);
			Assert.Equal(puzzle.StartingGrid, read.StartingGrid);
			Assert.Equal(entries == 1 ? 6 : 0, read.Grid[1, 0]);
			// (0, 0) holds a given 4 and (1, 0) is blank in Puzzle.
			Assert.Equal(CellStatus.Blocked, read.StatusGrid[0, 0]);
			Assert.Equal(CellStatus.Clear, read.StatusGrid[1, 0]);
		}

		[Fact]
		public void Files_ThatHoldNoPuzzleAreNotAnInitialPuzzle() {
			string file = Path.Combine(Path.GetTempPath(), "sudoku-rules-none.sfs");
			// The first line parses but the second does not, so the file is refused; a missing
			// file is refused too, since the read's exception is caught.
			File.WriteAllText(file, Puzzle + "\r\nno puzzle here");

			Assert.Equal(PuzzleModes.NoPuzzle, new FileOperations().ReadPuzzleFromFile(file).PuzzleMode);
			Assert.Equal(PuzzleModes.NoPuzzle, new FileOperations().ReadPuzzleFromFile(file + ".missing").PuzzleMode);
		}

		[Fact]
		public void Grid_ClearsByKeyRaisingBlank_AndChangesNothingOutsideEdit() {
			SudokuGrid grid = new SudokuGrid();
			PuzzleStruct puzzle = new PuzzleStruct();
			// Starts as an event the test never expects, so a stale value would fail the checks.
			EventsEnum raised = EventsEnum.ShowPopUp;
			puzzle.Reset();
			grid.SetGrid(puzzle.Grid, puzzle.StatusGrid);
			grid.GridEvent += delegate(object sender, SudokuGrid.GridEventArgs e) { raised = e.Event; };

			// Before the mode is set to Edit, a digit key changes nothing.
			JobTests.Key(grid, Keys.NumPad5);
			Assert.Equal(0, puzzle.Grid[0, 0]);
			grid.GridMode = GridModes.Edit;
			foreach (Keys clear in new Keys[] { Keys.Delete, Keys.Back, Keys.D0 }) {
				JobTests.Key(grid, Keys.NumPad5);
				// The grid writes into the same array passed to SetGrid, so the puzzle's Grid
				// shows the change.
				Assert.Equal(5, puzzle.Grid[0, 0]);
				Assert.Equal(EventsEnum.CellValueChanged, raised);
				JobTests.Key(grid, clear);
				Assert.Equal(0, puzzle.Grid[0, 0]);
				Assert.Equal(EventsEnum.Blank, raised);
			}
		}

		[Fact]
		public void MessageStrip_KeysClickOnlyTheButtonsOfItsMessage() {
			Form host = new Form();
			SudokuMessage strip = new SudokuMessage();
			MessageEventArgs clicked = null;
			host.Controls.Add(strip);
			host.Show();
			strip.MessageButtonClicked += delegate(object sender, MessageEventArgs e) { clicked = e; };

			strip.Message = MessagesEnum.ExitHelp;
			// Y is not one of ExitHelp's buttons, so no click is raised; Escape is.
			JobTests.Key(strip, Keys.Y);
			Assert.Null(clicked);
			JobTests.Key(strip, Keys.Escape);
			Assert.Equal(ButtonsEnum.Escape, clicked.Button);
			strip.Message = MessagesEnum.Quitting;
			JobTests.Key(strip, Keys.N);
			Assert.Equal(ButtonsEnum.No, clicked.Button);
			// The event carries the message that was showing as well as the button.
			Assert.Equal(MessagesEnum.Quitting, clicked.Message);
			host.Dispose();
		}
	}
}
