/*
 * Holds the last saved game's name as a string, empty until it is set.
 */
using System;

namespace Sudoku {
	public class Environment {
		private string lastSavedGame = String.Empty;

		public string LastSavedGame {
			get { return this.lastSavedGame; }
			set { this.lastSavedGame = value; }
		}
	}
}
