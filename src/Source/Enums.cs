/*
 * Named states the game shares: cell kinds, grid modes, grid events and whether a puzzle is
 * loaded.
 */
namespace Sudoku.Enums {
	public enum CellStatus {
		Clear,
		Blocked,
		Hint
	}

	public enum GridModes {
		Idle,
		Generating,
		Edit,
		Solution
	}

	public enum EventsEnum {
		CellValueChanged,
		Blank,
		ShowPopUp
	}

	public enum PuzzleModes {
		NoPuzzle,
		InitialPuzzle
	}
}
