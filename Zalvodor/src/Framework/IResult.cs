/*
 * One step a command returns; ResultEnumerator starts the next step when it raises Completed.
 */
using System;

namespace Zalvodor.Framework
{
    public interface IResult
    {
        void Execute();
        event EventHandler Completed;
    }
}
