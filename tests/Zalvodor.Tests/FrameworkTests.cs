/*
 * Checks that ReflectiveCommand takes its guard from the view model's CanSave property and raises
 * CanExecuteChanged when that property is changed. It also checks that it runs the IResult steps
 * Save returns one at a time. Step adds its name to a log shared with the model when executed and
 * raises Completed only when the test calls Finish, so the test controls when the command moves
 * on.
 */
using System;
using System.Collections.Generic;
using Xunit;
using Zalvodor.Framework;

namespace Zalvodor.Tests
{
    /// <summary>
    /// The console's command dispatch (runs under Mono: ICommand and INotifyPropertyChanged only).
    /// </summary>
    public class FrameworkTests
    {
        private class Step : IResult
        {
            private readonly List<string> _log;
            private readonly string _name;
            public Step(List<string> log, string name) { _log = log; _name = name; }
            public event EventHandler Completed;
            public void Execute() { _log.Add(_name); }
            /// <summary>
            /// Finish plays the part of a result that ends later; the next step is expected to
            /// start only after this event.
            /// </summary>
            public void Finish() { Completed(this, EventArgs.Empty); }
        }

        private class Model : ViewModelBase
        {
            public readonly List<string> Log = new List<string>();
            public Step First, Second;
            private bool _canSave;
            public bool CanSave { get { return _canSave; } set { _canSave = value; NotifyOfPropertyChange(() => CanSave); } }
            public IEnumerable<IResult> Save()
            {
                Log.Add("save");
                First = new Step(Log, "first");
                Second = new Step(Log, "second");
                return new IResult[] { First, Second };
            }
        }

        [Fact]
        public void A_command_follows_its_guard_and_runs_the_returned_results_one_after_another()
        {
            var model = new Model();
            var command = new ReflectiveCommand(model, typeof(Model).GetMethod("Save"), typeof(Model).GetProperty("CanSave"));
            int changes = 0;
            command.CanExecuteChanged += (s, e) => changes++;

            // _canSave starts as false, so the guard is closed before the property is set.
            Assert.False(command.CanExecute(null));
            model.CanSave = true;
            Assert.Equal(1, changes);
            Assert.True(command.CanExecute(null));

            command.Execute(null);
            // Only the first step has run; the second waits for the first step's Completed event,
            // which Finish raises below.
            Assert.Equal(new[] { "save", "first" }, model.Log);
            model.First.Finish();
            Assert.Equal(new[] { "save", "first", "second" }, model.Log);
        }
    }
}
