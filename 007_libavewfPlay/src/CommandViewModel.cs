/*
 * Wraps an ICommand with a display name and comment for a view to show and invoke, refusing a null
 * command.
 */
using System;
using System.Windows.Input;

namespace libavewfPlay
{
	public class CommandViewModel : ViewModelBase
	{
		public CommandViewModel(string displayName, string displayComment,
			ICommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			base.DisplayName = displayName;
			base.DisplayComment = displayComment;
			Command = command;
		}

		public ICommand Command { get; private set; }
	}
}
