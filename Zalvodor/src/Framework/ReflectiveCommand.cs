/*
 * Adapts a view-model method, plus an optional boolean guard property, to WPF's ICommand. When the
 * model raises a change for the guard property, CanExecuteChanged is raised so that bound controls
 * query CanExecute again. Execute invokes the method with no arguments. If the method returns one
 * IResult or a sequence of them, ResultEnumerator runs them in order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Input;
using Zalvodor.Core;

namespace Zalvodor.Framework
{
    public class ReflectiveCommand : ICommand
    {
        private readonly PropertyInfo _canExecute;
        private readonly MethodInfo _execute;
        private readonly object _model;

        private EventHandler _canExecuteChanged = (s, e) => { };
        public event EventHandler CanExecuteChanged
        {
            add { _canExecuteChanged += value; }
            remove { _canExecuteChanged -= value; }
        }

        public ReflectiveCommand(object model, MethodInfo execute, PropertyInfo canExecute)
        {
            _model = model;
            _execute = execute;
            _canExecute = canExecute;

            var inpc = _model as INotifyPropertyChanged;
            if (inpc != null && _canExecute != null)
            {
                inpc.PropertyChanged += (s, e) =>
                {
                    // Only a change to the guard property's own name triggers a new query, and an
                    // empty all-properties notification does not.
                    if (e.PropertyName == _canExecute.Name)
                        _canExecuteChanged(this, EventArgs.Empty);
                };
            }
        }

        public bool CanExecute(object parameter)
        {
            // Without a guard property the command is always executable. Otherwise the property
            // must return bool, or the cast throws.
            return _canExecute == null || (bool)_canExecute.GetValue(_model, null);
        }

        public void Execute(object parameter)
        {
            LogHelper.Log(LogLevel.Info, ">>> Executing command: " + _execute);

            var returnValue = _execute.Invoke(_model, null);

            if (returnValue != null)
                HandleReturnValue(returnValue);
        }

        private static void HandleReturnValue(object returnValue)
        {
            // A single result is wrapped in a one-element array so both cases share the sequence
            // path. Any other return value is ignored.
            if (returnValue is IResult)
                returnValue = new[] { returnValue as IResult };

            if (returnValue is IEnumerable<IResult>)
                new ResultEnumerator(returnValue as IEnumerable<IResult>).Enumerate();
        }
    }
}
