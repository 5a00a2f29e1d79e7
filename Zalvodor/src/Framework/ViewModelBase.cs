/*
 * Base for view models that raises property-change notifications, always dispatched through
 * Execute so that handlers run on the UI thread once it is initialized. Subscribers are kept in
 * one delegate field that is replaced with compare-and-swap, so handlers added or removed from
 * several threads at once are not lost. Derived types call one of the notify methods after they
 * change state.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;

namespace Zalvodor.Framework
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Starts as an empty lambda, so raising the event never needs a null check.
        /// </summary>
        private PropertyChangedEventHandler _Handler = (s, e) => { };
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Retries until no other thread has replaced the handler between the read and the
                // swap.
                PropertyChangedEventHandler _Temp;
                do
                {
                    _Temp = _Handler;
                }
                while (Interlocked.CompareExchange(ref _Handler, (PropertyChangedEventHandler)Delegate.Combine(_Temp, value), _Temp) != _Temp);
            }
            remove
            {
                PropertyChangedEventHandler _Temp;
                do
                {
                    _Temp = _Handler;
                }
                while (Interlocked.CompareExchange(ref _Handler, (PropertyChangedEventHandler)Delegate.Remove(_Temp, value), _Temp) != _Temp);
            }
        }

        #endregion

        public void NotifyOfPropertyChange(string propertyName)
        {
            Execute.OnUIThread(() => _Handler(this, new PropertyChangedEventArgs(propertyName)));
        }

        /// <summary>
        /// Takes a lambda such as () =&gt; Name and notifies with the member's name, with no string
        /// typed by hand.
        /// </summary>
        public void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
        {
            var lambda = (LambdaExpression)property;

            MemberExpression memberExpression;
            // A value-type property read through Func<object> arrives wrapped in a conversion
            // node, so the member is taken from its operand.
            if (lambda.Body is UnaryExpression)
            {
                var unaryExpression = (UnaryExpression)lambda.Body;
                memberExpression = (MemberExpression)unaryExpression.Operand;
            }
            else
            {
                memberExpression = (MemberExpression)lambda.Body;
            }

            NotifyOfPropertyChange(memberExpression.Member.Name);
        }

        /// <summary>
        /// An empty property name tells WPF bindings that every property changed.
        /// </summary>
        public void NotifyAllPropertiesChange()
        {
            NotifyOfPropertyChange(string.Empty);
        }
    }
}
