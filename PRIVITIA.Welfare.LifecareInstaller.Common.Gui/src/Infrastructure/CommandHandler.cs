/*
 * Creates the commands of a view model. A named command is made once and handed out again on later
 * calls, so a property that creates its command on every get still binds one command.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure
{
    public class CommandHandler
    {
        private readonly Dictionary<string, ICommand> _commands = new Dictionary<string, ICommand>();

        public ICommand Create(Action<object> execute, Predicate<object> canExecute = null)
        {
            return new RelayCommand(execute, canExecute);
        }

        public ICommand Create(string name, Action<object> execute, Predicate<object> canExecute = null)
        {
            lock (_commands)
            {
                if (!_commands.TryGetValue(name, out var command))
                {
                    command = new RelayCommand(execute, canExecute);
                    _commands.Add(name, command);
                }
                return command;
            }
        }
    }
}
