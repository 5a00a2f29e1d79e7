/*
 * Runs a sequence of results one after another, starting each only when the previous one raises
 * Completed. Enumerate starts the chain with a null sender, and the handler is detached from each
 * finished result before the next one starts.
 */
using System;
using System.Collections.Generic;

namespace Zalvodor.Framework
{
    public class ResultEnumerator
    {
        private readonly IEnumerator<IResult> _enumerator;

        public ResultEnumerator(IEnumerable<IResult> children)
        {
            _enumerator = children.GetEnumerator();
        }

        public void Enumerate()
        {
            ChildCompleted(null, EventArgs.Empty);
        }

        void ChildCompleted(object sender, EventArgs args)
        {
            var child = sender as IResult;
            if (child != null)
                child.Completed -= ChildCompleted;

            // Once the sequence is exhausted the chain ends, and a result that never completes
            // stops it for good.
            if (!_enumerator.MoveNext()) return;
            var current = _enumerator.Current;
            current.Completed += ChildCompleted;
            current.Execute();
        }
    }
}
