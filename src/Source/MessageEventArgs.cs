/*
 * Carries the strip button that was pressed and the message showing when it was pressed.
 */
using System;

namespace Sudoku.MessageStrip {
	public class MessageEventArgs : EventArgs {
		public ButtonsEnum Button;
		public MessagesEnum Message;

		public MessageEventArgs(ButtonsEnum button, MessagesEnum message) {
			this.Button = button;
			this.Message = message;
		}
	}
}
