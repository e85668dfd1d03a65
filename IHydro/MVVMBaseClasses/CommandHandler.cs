using System;
using System.Windows.Input;

namespace IHydro.MVVMBaseClasses
{
    /// <summary>
    /// Command for a button in the view: runs the given action when it can execute.
    /// </summary>
    public class CommandHandler : ICommand
    {
        private readonly Action _action;
        /// <summary>
        /// Fixed at construction: CanExecute always answers this value, whatever parameter the view
        /// passes.
        /// </summary>
        private readonly bool _canExecute;

        public event EventHandler CanExecuteChanged;

        public CommandHandler(Action action, bool canExecute)
        {
            _action = action;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute;
        }

        public void Execute(object parameter)
        {
            // The command parameter is ignored; a null action throws only here, at the first
            // execute.
            _action();
        }
    }
}
